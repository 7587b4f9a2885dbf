/*
 * Drives the sign-in screen: password login, third-party logins picked by provider code, a
 * reset-password panel, and a blocked state when the app version is too old. ViewCreated runs
 * first, skipping straight to the dashboard when a stored token is valid and otherwise checking
 * the minimum supported version before enabling login. Button presses arrive as string codes in
 * MainMenuButtonPressed, and both login paths end in UserLoggedIn, which maps the account status
 * to a screen state. GenerateLoginViewState sets the message lines, error lines, button
 * availability and AuthStatus together for each state, so most callers just switch states.
 */
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class LoginViewModel : BaseViewModel, IBaseViewModel
    {
        private string _username;
        private string _password;
        private string _messageLine1;
        private string _messageLine2;
        private string _errorMessageLine1;
        private string _errorMessageLine2;
        private string _errorMessageLine3;
        private string _resetEmail;
        private string _resetEmailError;
        /// <summary>
        /// Success or Failed as chosen by the current state; LoggingIn also counts as Success.
        /// </summary>
        private AuthLoginStatus _authStatus;
        /// <summary>
        /// Starts false and is only enabled once ViewCreated has passed the version check.
        /// </summary>
        private bool _isLoginButtonEnabled;
        private bool _showResetPassword;
        /// <summary>
        /// While true, GoToLoginPage will not start a password login.
        /// </summary>
        private bool _showUpdateAppLabel;

        protected override string VmName => "LoginViewModel";

        public LoginViewModel()
        {
            // Messages are cleared and the button disabled until ViewCreated has finished its
            // checks.
            SetMessages(null, null);
            IsLoginButtonEnabled = false;
        }

        protected override void LanguageChanged(string vmName)
        {
            // The login screen shows no header title in any language.
            HeaderTitle = "";
        }

        private void GenerateLoginViewState(LoginStateEnum state)
        {
            // Every state first hides the update label; only OutdatedVersion shows it again, so
            // moving to any other state lifts the block in GoToLoginPage.
            ShowUpdateAppLabel = false;

            switch (state)
            {
                case LoginStateEnum.Successful:

                    IsLoginButtonEnabled = false;
                    AuthStatus = AuthLoginStatus.Success;

                    SetMessages(AppResource.WelcomeBack, AppResource.JustSettingThingsUp);
                    SetErrorMessages(null, null, null);

                    break;

                case LoginStateEnum.NotRegistered:

                    // NotRegistered, Restricted and Failed reset the stored credentials before
                    // re-enabling the button; ReLogin leaves them as they are.
                    UserService.ResetCredentials();

                    IsLoginButtonEnabled = true;
                    AuthStatus = AuthLoginStatus.Failed;

                    SetMessages(null, null);
                    SetErrorMessages(AppResource.Login_Failed, AppResource.YourThirdPartyLoginIsNotRegistered, AppResource.GoToMyBC);

                    break;

                case LoginStateEnum.Restricted:

                    UserService.ResetCredentials();

                    IsLoginButtonEnabled = true;
                    AuthStatus = AuthLoginStatus.Failed;

                    SetMessages(null, null);
                    SetErrorMessages(AppResource.Login_Failed, AppResource.YourAccountHasBeenRestricted, AppResource.PleaseContactYourLocalOffice);

                    break;

                case LoginStateEnum.Failed:

                    UserService.ResetCredentials();

                    IsLoginButtonEnabled = true;
                    AuthStatus = AuthLoginStatus.Failed;

                    SetMessages(null, null);
                    SetErrorMessages(AppResource.Login_Failed, AppResource.PleaseTryAgain, AppResource.NeedHelp);

                    break;

                case LoginStateEnum.LoggingIn:

                    IsLoginButtonEnabled = false;
                    // While the request runs, AuthStatus reads Success and errors are cleared; the
                    // final state replaces these.
                    AuthStatus = AuthLoginStatus.Success;

                    SetMessages(AppResource.Common_LoggingIn, null);
                    SetErrorMessages(null, null, null);

                    break;

                case LoginStateEnum.OutdatedVersion:

                    ShowUpdateAppLabel = true;
                    // The button stays disabled and the second error line empty; updateApp is the
                    // remaining action.
                    IsLoginButtonEnabled = false;

                    AuthStatus = AuthLoginStatus.Failed;

                    SetMessages(null, null);
                    SetErrorMessages(AppResource.Error_VersionNotSupported_Title, null,
                                        AppResource.PleaseGoToAppStoreAndUpdate);

                    break;

                case LoginStateEnum.ReLogin:

                    IsLoginButtonEnabled = true;
                    AuthStatus = AuthLoginStatus.Failed;

                    SetMessages(null, null);
                    SetErrorMessages(AppResource.YourLoginTimedOut, AppResource.PleaseLoginAgain, null);

                    break;

                default:

                    IsLoginButtonEnabled = false;
                    AuthStatus = AuthLoginStatus.Success;

                    SetMessages(null, null);
                    SetErrorMessages(null, null, null);

                    break;
            }
        }

        private void SetErrorMessages(string errorLine1, string errorLine2, string errorLine3)
        {
            ErrorMessageLine1 = errorLine1;
            ErrorMessageLine2 = errorLine2;
            ErrorMessageLine3 = errorLine3;
        }

        private void SetMessages(string messageLine1, string messageLine2)
        {
            MessageLine1 = messageLine1;
            MessageLine2 = messageLine2;
        }

        /// <summary>
        /// Being async void, this cannot be awaited by callers, so the try block catches every
        /// failure, including in the version fetch, and treats it as an outdated version.
        /// </summary>
        public override async void ViewCreated()
        {
            base.ViewCreated();

            try
            {
                if (UserService.IsTokenValid())
                {
                    // The dashboard opens before this view model closes, and the return skips the
                    // version check entirely.
                    await NavigationService.Navigate<DashboardViewModel>();
                    await NavigationService.Close(this);
                    return;
                }

                // Fetches the minimum version that IsVersionSupported then compares against.
                await AppVersionService.GetMinimumVersion();

                if (!AppVersionService.IsVersionSupported())
                {
                    GenerateLoginViewState(LoginStateEnum.OutdatedVersion);
                    return;
                }

                IsLoginButtonEnabled = true;

                if (UserService.NeedUserRelogin)
                {
                    // The re-login flag is consumed once, cleared before the timed-out messages
                    // show, so the next visit starts normally.
                    UserService.NeedUserRelogin = false;
                    GenerateLoginViewState(LoginStateEnum.ReLogin);
                }
            }
            catch (Exception minimumVersionException)
            {
                Debug.WriteLine(minimumVersionException.Message);
                GenerateLoginViewState(LoginStateEnum.OutdatedVersion);
            }
        }

        private async Task GoToLoginPage()
        {
            try
            {
                // Does nothing, with no message, while the update label shows or when either field
                // is blank or whitespace.
                if (!ShowUpdateAppLabel && !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password))
                {
                    IsLoginButtonEnabled = false;

                    SetMessages(AppResource.Common_LoggingIn, null);
                    GenerateLoginViewState(LoginStateEnum.LoggingIn);

                    AuthLoginStatus loginStatus = await UserService.Login(Username, Password);

                    // UserLoggedIn handles the result; an exception thrown by Login lands in the
                    // catch and becomes Failed.
                    await UserLoggedIn(loginStatus);
                }
            }
            catch (Exception loginException)
            {
                Debug.WriteLine("GoToLoginPage exception: " + loginException.Message);
                IsLoginButtonEnabled = true;

                GenerateLoginViewState(LoginStateEnum.Failed);
            }
        }

        private void ShowResetPasswordView()
        {
            // Toggles the panel; closing it also clears the typed email and its error.
            ShowResetPassword = !ShowResetPassword;
            if (!ShowResetPassword)
                ClearResetEmailView();
        }

        private void CallResetPasswordApi()
        {
            // A blank or invalid email shows the error and keeps the panel open, with no request
            // made.
            if (string.IsNullOrWhiteSpace(ResetEmail) ||
                !ValidateEmail(ResetEmail).IsValid)
            {
                ResetEmailError = AppResource.Error_Email_NotValid;
                return;
            }

            ResetEmailError = "";
            UserService.ResetPassword(ResetEmail);
            // The panel is cleared and closed right after ResetPassword is called.
            ClearResetEmailView();
        }

        private void ClearResetEmailView()
        {
            ResetEmail = "";
            ResetEmailError = "";
            ShowResetPassword = false;
        }

        /// <summary>
        /// The provider code from MainMenuButtonPressed is passed to UserService.Login; unlike
        /// password login, there is no update-label or field check here.
        /// </summary>
        private async Task GoToOtherLoginOptions(string connectionString)
        {
            try
            {
                IsLoginButtonEnabled = false;

                SetMessages(AppResource.Common_LoggingIn, null);
                GenerateLoginViewState(LoginStateEnum.LoggingIn);

                AuthLoginStatus loginStatus = await UserService.Login(connectionString);

                await UserLoggedIn(loginStatus);
            }
            catch (Exception loginException)
            {
                Debug.WriteLine("GoToOtherLoginOptions exception: " + loginException.Message);
                IsLoginButtonEnabled = true;

                GenerateLoginViewState(LoginStateEnum.Failed);
            }
        }

        /// <summary>
        /// Maps the login result to a state: a non-success status or a missing account gives
        /// Failed; otherwise the account status picks the state.
        /// </summary>
        private async Task UserLoggedIn(AuthLoginStatus status)
        {
            try
            {
                if (status == AuthLoginStatus.Success)
                {
                    var account = AccountDetails;

                    if (account == null)
                    {
                        GenerateLoginViewState(LoginStateEnum.Failed);
                        return;
                    }

                    switch (account.AccountStatus)
                    {
                        // A null status is treated like Restricted; any other string apart from
                        // "NotRegistered" reaches the default branch.
                        case null:
                        case "Restricted":
                            GenerateLoginViewState(LoginStateEnum.Restricted);
                            break;

                        case "NotRegistered":
                            GenerateLoginViewState(LoginStateEnum.NotRegistered);
                            break;

                        default:

                            // The account's language is saved and applied before the Successful
                            // state reads its resource strings.
                            UserSettingsService.SetSetting(SettingsTypeEnum.MyBCLanguage, AccountDetails.SelectedLanguageCode);
                            ResourceProvider.SetAppLanguage();

                            GenerateLoginViewState(LoginStateEnum.Successful);
                            MerchantCreditService.CheckMarketplaceIsLive();
                            // Mobile links are requested and awaited before the dashboard opens
                            // and this screen closes.
                            await LinkService.RequestMobileLinks();

                            await NavigationService.Navigate<DashboardViewModel>();
                            await NavigationService.Close(this);
                            break;
                    }
                }
                else
                    GenerateLoginViewState(LoginStateEnum.Failed);

            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                GenerateLoginViewState(LoginStateEnum.Failed);
            }
        }

        /// <summary>
        /// The awaited login helpers catch their own exceptions; codes not listed fall through to
        /// the base handler.
        /// </summary>
        public override async void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "login":
                    await GoToLoginPage();
                    break;
                // These provider codes are passed unchanged to the third-party login.
                case "apple":
                case "windowslive":
                case "google-oauth2":
                case "facebook":
                    await GoToOtherLoginOptions(code);
                    break;

                case "showResetPassword":
                    ShowResetPasswordView();
                    break;

                case "resetPassword":
                    CallResetPasswordApi();
                    break;

                case "updateApp":
                    // IsAndroid picks the store page to open for the current platform.
                    ViewHelper.RaiseShowUrl(IsAndroid ? 
                        "https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID" : 
                        "https://itunes.apple.com/us/app/apple-store/idYOUR_IOS_APP_ID?mt=8", false);
                    break;

                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string MessageLine1
        {
            get => _messageLine1;
            set => SetProperty(ref _messageLine1, value);
        }

        public string MessageLine2
        {
            get => _messageLine2;
            set => SetProperty(ref _messageLine2, value);
        }

        public string ErrorMessageLine1
        {
            get => _errorMessageLine1;
            set => SetProperty(ref _errorMessageLine1, value);
        }

        public string ErrorMessageLine2
        {
            get => _errorMessageLine2;
            set => SetProperty(ref _errorMessageLine2, value);
        }

        public string ErrorMessageLine3
        {
            get => _errorMessageLine3;
            set => SetProperty(ref _errorMessageLine3, value);
        }
        
        public string ResetEmail
        {
            get => _resetEmail;
            set => SetProperty(ref _resetEmail, value);
        }

        public string ResetEmailError
        {
            get => _resetEmailError;
            set => SetProperty(ref _resetEmailError, value);
        }
        
        public AuthLoginStatus AuthStatus
        {
            get => _authStatus;
            set => SetProperty(ref _authStatus, value);
        }

        /// <summary>
        /// Set both directly by the login paths and through GenerateLoginViewState.
        /// </summary>
        public bool IsLoginButtonEnabled
        {
            get => _isLoginButtonEnabled;
            set => SetProperty(ref _isLoginButtonEnabled, value);
        }

        public bool ShowResetPassword
        {
            get => _showResetPassword;
            set => SetProperty(ref _showResetPassword, value);
        }

        /// <summary>
        /// Read by GoToLoginPage to block password login while the version is unsupported.
        /// </summary>
        public bool ShowUpdateAppLabel
        {
            get => _showUpdateAppLabel;
            set => SetProperty(ref _showUpdateAppLabel, value);
        }
    }
}
