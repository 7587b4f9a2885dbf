using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.ViewPresentationsHints;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    /// <summary>
    /// The base of every screen's view model: the header and bottom buttons its templates show,
    /// the app's services, closing and the checks the entry forms share.
    /// </summary>
    public abstract class BaseViewModel : MvxViewModel, IBaseViewModel
    {
        private string _headerTitle;
        private string _leftImageHeader;
        private string _rightButtonText;
        private string _rightButtonParameter;
        private bool _rightMenuEnabled = true;
        private string _centerButtonText;
        private string _centerButtonParameter;
        private bool _centerMenuEnabled = true;
        private string _errorMessage;
        private ICommand _mainMenuButtonCommand;

        protected MvxSubscriptionToken _authExpiredToken;

        protected BaseViewModel()
        {
            // Runs before Prepare, so every screen has its captions from the start.
            LanguageChanged(VmName);
        }

        protected abstract string VmName { get; }

        /// <summary>
        /// Sets the captions of the screen in the current language.
        /// </summary>
        protected abstract void LanguageChanged(string vmName);

        public IMvxNavigationService NavigationService => Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        public IMvxMessenger Messenger => Mvx.IoCProvider.Resolve<IMvxMessenger>();

        public IUserService UserService => Mvx.IoCProvider.Resolve<IUserService>();
        public IAlertService AlertService => Mvx.IoCProvider.Resolve<IAlertService>();
        public ILanguageService LanguageService => Mvx.IoCProvider.Resolve<ILanguageService>();
        public IUserSettingsService UserSettingsService => Mvx.IoCProvider.Resolve<IUserSettingsService>();
        public IResourceProviderService ResourceProvider => Mvx.IoCProvider.Resolve<IResourceProviderService>();
        public IDeviceLocale DeviceLocale => Mvx.IoCProvider.Resolve<IDeviceLocale>();
        public IDirectoryService DirectoryService => Mvx.IoCProvider.Resolve<IDirectoryService>();
        public IMerchantCreditService MerchantCreditService => Mvx.IoCProvider.Resolve<IMerchantCreditService>();
        public ITransactionService TransactionService => Mvx.IoCProvider.Resolve<ITransactionService>();
        public IAddressBookService AddressBookService => Mvx.IoCProvider.Resolve<IAddressBookService>();
        public IEmailService EmailService => Mvx.IoCProvider.Resolve<IEmailService>();
        public ILinkService LinkService => Mvx.IoCProvider.Resolve<ILinkService>();
        public IAppVersionService AppVersionService => Mvx.IoCProvider.Resolve<IAppVersionService>();
        public IMyStatementService MyStatementService => Mvx.IoCProvider.Resolve<IMyStatementService>();
        public IPermissionService PermissionService => Mvx.IoCProvider.Resolve<IPermissionService>();
        // The platform registers the location service only once the dashboard is shown, so it is
        // looked up on use.
        public ILocationService LocationService => Mvx.IoCProvider.Resolve<ILocationService>();
        public ICountryService CountryService => Mvx.IoCProvider.Resolve<ICountryService>();
        public ICategoryService CategoryService => Mvx.IoCProvider.Resolve<ICategoryService>();
        public IOfficeService OfficeService => Mvx.IoCProvider.Resolve<IOfficeService>();
        public IBRewardsService bRewardsService => Mvx.IoCProvider.Resolve<IBRewardsService>();

        /// <summary>
        /// The signed-in account, read live from the user service.
        /// </summary>
        public Account AccountDetails => UserService.AccountDetails;

        public bool IsAndroid => Device.RuntimePlatform == Device.Android;

        public string HeaderTitle
        {
            get => _headerTitle;
            set => SetProperty(ref _headerTitle, value);
        }

        public string LeftImageHeader
        {
            get => _leftImageHeader;
            set => SetProperty(ref _leftImageHeader, value);
        }

        public string RightButtonText
        {
            get => _rightButtonText;
            set => SetProperty(ref _rightButtonText, value);
        }

        public string RightButtonParameter
        {
            get => _rightButtonParameter;
            set => SetProperty(ref _rightButtonParameter, value);
        }

        public bool RightMenuEnabled
        {
            get => _rightMenuEnabled;
            set => SetProperty(ref _rightMenuEnabled, value);
        }

        public string CenterButtonText
        {
            get => _centerButtonText;
            set => SetProperty(ref _centerButtonText, value);
        }

        public string CenterButtonParameter
        {
            get => _centerButtonParameter;
            set => SetProperty(ref _centerButtonParameter, value);
        }

        public bool CenterMenuEnabled
        {
            get => _centerMenuEnabled;
            set => SetProperty(ref _centerMenuEnabled, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        /// <summary>
        /// The command the views' buttons bind to; its parameter is the button's code.
        /// </summary>
        public ICommand MainMenuButtonCommand => _mainMenuButtonCommand ??= new MvxCommand<string>(MainMenuButtonPressed);

        public virtual void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "back":
                    Close(this);
                    break;
            }
        }

        public virtual void Close(MvxViewModel viewModel)
        {
            NavigationService.Close(viewModel);
        }

        /// <summary>
        /// Goes back to the dashboard, closing every screen above it.
        /// </summary>
        public void CloseToMain()
        {
            NavigationService.ChangePresentation(new CloseToMainPresentationHint { CloseToMain = true });
        }

        /// <summary>
        /// The session has expired: the login screen opens asking the user to sign in again.
        /// </summary>
        public async Task ExpireApp()
        {
            UserService.NeedUserRelogin = true;
            UserService.ResetCredentials();
            await NavigationService.Navigate<LoginViewModel>();
            await NavigationService.Close(this);
        }

        public async Task GoToLogout(MvxViewModel viewModel)
        {
            await UserService.Logout();
            await NavigationService.Navigate<LoginViewModel>();
            await NavigationService.Close(viewModel);
        }

        public async Task<bool> CanViewMyBCStatement()
        {
            try
            {
                return await UserService.CanUserViewMyBCStatement();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Shows the server's message when it sent one, else the given default: through onError
        /// when given, else as the screen's error message.
        /// </summary>
        public void HandleException(Exception e, string defaultMessage, Action<string> onError = null)
        {
            Debug.WriteLine(e);
            var message = e is NetworkErrorResponseException && !string.IsNullOrWhiteSpace(e.Message) ? e.Message : defaultMessage;
            if (onError != null)
                onError(message);
            else
                ErrorMessage = message;
        }

        public ValidationResult ValidateEmail(string email)
        {
            var valid = !string.IsNullOrWhiteSpace(email) &&
                        Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
            return Result(valid ? null : AppResource.Error_Email_NotValid);
        }

        /// <summary>
        /// The amount must be above zero and, when a maximum is set, not above it.
        /// </summary>
        public ValidationResult ValidateAmount(string amount)
        {
            var value = amount.DecimalParseResourceCulture() ?? 0;
            if (value <= 0)
                return Result(AppResource.Error_Amount_Required);
            if (ViewHelper.MaximumValidAmount > 0 && value > ViewHelper.MaximumValidAmount)
                return Result(string.Format(AppResource.Error_Amount_OverLimit, ViewHelper.MaximumValidAmount.FormatTradeCurrency()));
            return Result(null);
        }

        public ValidationResult ValidateAccountName(string accountName)
        {
            return Result(string.IsNullOrWhiteSpace(accountName) ? AppResource.Error_AccountName_Required : null);
        }

        /// <summary>
        /// An account or card number is digits (spaces aside); allowEmpty accepts a blank one.
        /// </summary>
        public ValidationResult ValidateAccountNumber(string accountNumber, bool allowEmpty)
        {
            if (string.IsNullOrWhiteSpace(accountNumber))
                return Result(allowEmpty ? null : AppResource.Error_AccountNumber_Required);
            return Result(CheckIfStringNumberOnly(accountNumber.Replace(" ", string.Empty)) ? null : AppResource.Error_AccountNumber_NotValid);
        }

        public bool CheckIfStringNumberOnly(string text)
        {
            return !string.IsNullOrWhiteSpace(text) && text.All(char.IsDigit);
        }

        private static ValidationResult Result(string error)
        {
            var errors = error == null ? new List<string>() : new List<string> { error };
            return new ValidationResult { IsValid = error == null, Summary = error ?? string.Empty, ErrorMessages = errors };
        }
    }

    /// <summary>
    /// The base of the view models that are opened with a parameter.
    /// </summary>
    public abstract class BaseViewModel<T> : BaseViewModel, IMvxViewModel<T>
    {
        public abstract void Prepare(T parameter);
    }
}
