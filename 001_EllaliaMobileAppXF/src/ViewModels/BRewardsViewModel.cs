/*
 * Drives the bRewards landing screen, whose earn, redeem and activity buttons are locked or opened
 * according to the agreement state. Prepare stores the AgreementDto and RewardActivityDto passed
 * in. UpdateViewVisibilities then fetches statement permission first and derives every lock,
 * checkbox and text flag from the Flow checker methods, which read HasSigned, IsAccountSignee and
 * HasAccountSigneeSigned on AgreementDto. MainMenuButtonPressed handles the button codes, and
 * "continue" records the agreement with the service and reruns that derivation. Four panels share
 * the screen, and turning one on through its property hides the other three.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Constants;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;
using MvvmCross;
using MvvmCross.ViewModels;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class BRewardsViewModel : BaseViewModel<BRewardsParams>
    {

        /// <summary>
        /// Names the four panels so UpdateViewVisibility knows which siblings to hide;
        /// HowToGetStarted is handled by that method's default case.
        /// </summary>
        private enum RewardsViewType
        {
            Main,
            HowToEarn,
            HowToRedeem,
            HowToGetStarted
        }

        private string _agreementContent;
        private string _iAgreeCheckboxText;
        private bool _enableEarnIcon;
        private bool _enableRedeemIcon;
        private bool _enableActivityIcon;
        private bool _hasAccountSigneeSigned;
        private bool _isUserAccountSignee;
        private bool _canSeeMyBCStatements;
        private bool _showActivityButton;
        private bool _isTermsAndAgreementsChecked;
        private bool _showTAndCCheckbox;
        private bool _showRedeemLockedText;
        private bool _showTAndCLink;
        private bool _showMainView;
        private bool _showEarnView;
        private bool _showRedeemView;
        private bool _showHowToStartView;
        private bool _earnRedeemActivityButtonsPadlocked;
        private bool _earnAndRedeemActivityButtonsUnlocked;
        private bool _earnUnlockedAndRedeemButtonPadlocked;
        private bool _earnAndRedeemButtonsUnlocked;
        private int _bPoints;

        protected override string VmName => "BRewardsViewModel";

        /// <summary>
        /// Supplied by Prepare and read without null checks by the flow checkers and
        /// UpdateViewVisibilities, so the parameters must carry one; "continue" also writes its
        /// signature flags.
        /// </summary>
        private AgreementDto AgreementDto { get; set; }
        /// <summary>
        /// May be null; points then show 0, and the final unlock rule in UpdateViewVisibilities
        /// does not apply.
        /// </summary>
        private RewardActivityDto RewardActivity { get; set; }

        /// <summary>
        /// True when the agreement is accepted and the account signee has signed; the "redeemIcon"
        /// code returns early while this is false.
        /// </summary>
        protected bool EnableEarnAndRedeemButtons { get; set; }

        public BRewardsViewModel()
        {
            LeftImageHeader = Images.ic_idcard;
            // Setting ShowMainView through its property also hides the other three panels.
            ShowMainView = true;
        }

        /// <summary>
        /// UpdateViewVisibilities awaits statement permission before setting its flags, so BPoints
        /// may be assigned before those flags; a null RewardActivity gives 0 points.
        /// </summary>
        public override void Prepare(BRewardsParams parameter)
        {
            AgreementDto = parameter.AgreementDto;
            RewardActivity = parameter.RewardActivity;
            UpdateViewVisibilities();
            BPoints = RewardActivity?.BPoints ?? 0;
        }

        /// <summary>
        /// Recomputes every view flag from AgreementDto, RewardActivity and statement permission,
        /// and is rerun after the agreement changes.
        /// </summary>
        private async void UpdateViewVisibilities()
        {
            // Fetched first because IsFlow1, IsFlow1AlternativeA, IsFlow3 and IsFlow3Alternative
            // read this property.
            CanSeeMyBCStatements = await CanViewMyBCStatement();
            // The checkbox and its wording appear only until the agreement counts as accepted; the
            // wording is not refreshed once the checkbox is hidden.
            ShowTAndCCheckbox = !IsAgreementAccepted();
            if (ShowTAndCCheckbox)
                IAgreeCheckboxText = GetAgreementAcceptanceWording();
            ShowRedeemLockedText = IsAgreementAccepted() && !HasPrincipalSigned();
            // ShowRedeemLockedText already implies acceptance, so this is true exactly when the
            // locked text is hidden.
            ShowTAndCLink = !ShowRedeemLockedText || !IsAgreementAccepted();
            // The four Flow1 and Flow2 variants cover every unsigned case, so the buttons are
            // padlocked whenever HasSigned is false. They are also padlocked for Flow4, where the
            // user has signed and is the signee but the signee signature is missing.
            EarnRedeemActivityButtonsPadlocked = (IsFlow1() || IsFlow1AlternativeA() || IsFlow1AlternativeB() || IsFlow2() || IsFlow4());
            // Flow3 is signed with both signatures present and statements visible.
            // Flow4Alternative is signed by a non-signee user whose signee has not signed yet.
            EarnAndRedeemActivityButtonsUnlocked = IsFlow3();
            EarnUnlockedAndRedeemButtonPadlocked = IsFlow4Alternative();
            // Both hidden cases are ones where CanSeeMyBCStatements is false.
            ShowActivityButton = !IsFlow1AlternativeA() && !IsFlow3Alternative();
            AgreementContent = AgreementDto.Content;
            // These two properties must be set before EnableEarnAndRedeemButtons, which reads the
            // HasAccountSigneeSigned property rather than the DTO.
            IsUserAccountSignee = AgreementDto.IsAccountSignee;
            HasAccountSigneeSigned = AgreementDto.HasAccountSigneeSigned;
            EnableEarnAndRedeemButtons = IsAgreementAccepted() && HasAccountSigneeSigned;
            EnableEarnIcon = EnableEarnAndRedeemButtons;
            EnableRedeemIcon = EnableEarnAndRedeemButtons;
            EnableActivityIcon = EnableEarnAndRedeemButtons;
            IsTermsAndAgreementsChecked = IsAgreementAccepted();

            // Unpadlocked states are Flow3, Flow3Alternative and Flow4Alternative, and the
            // user-or-signee check excludes Flow4Alternative. So this block applies only when both
            // signatures exist. There, if RewardActivity says the statement can't be viewed, earn
            // and redeem open while the activity icon is disabled but still shown.
            if (!EarnRedeemActivityButtonsPadlocked)
            {
                if ((IsUserAccountSignee || HasAccountSigneeSigned) && RewardActivity != null && !RewardActivity.CanViewMyStatement)
                {
                    EnableEarnIcon = true;
                    EnableRedeemIcon = true;
                    EnableActivityIcon = false;
                    ShowActivityButton = true;
                    EarnRedeemActivityButtonsPadlocked = false;
                    EarnAndRedeemButtonsUnlocked = true;
                }
            }
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.bRewardsCaps;
        }

        /// <summary>
        /// Handles the screen's button codes; unknown ones go to the base handler.
        /// </summary>
        public override async void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "continue":
                    {
                        // The local flags are set to signed only once the server has recorded the
                        // agreement; a failure is alerted and the screen stays locked.
                        var isAgreementAccepted = await bRewardsService.AddAgreement();
                        if (!isAgreementAccepted)
                        {
                            AlertService.Alert(AppResource.Error_Other);
                            break;
                        }
                        // Both flags become true, which puts the state in Flow3 or
                        // Flow3Alternative on the rerun: the padlocks lift, acceptance holds and
                        // the T&C checkbox hides.
                        AgreementDto.HasSigned = true;
                        AgreementDto.HasAccountSigneeSigned = true;
                        UpdateViewVisibilities();
                        break;
                    }
                case "earnIcon":
                    await NavigationService.Navigate<EarnBPointsViewModel>();
                    break;
                case "activitiesIcon":
                    await AlertService.ShowLoading(AppResource.Common_Loading,
                        async progress =>
                        {
                            // For example, a 120 ms permission call is followed by a 380 ms delay
                            // before navigating, while calls of 500 ms or more add none.
                            var watch = Stopwatch.StartNew();
                            await CanViewMyBCStatement();
                            watch.Stop();
                            var elapsedMs = watch.ElapsedMilliseconds;
                            // If the call was less than 1/2 second, wait for the rest of the difference so it seems intentional
                            if (elapsedMs < 500)
                                await Task.Delay(500 - (int)elapsedMs);
                            // The activity screen receives the RewardActivity given to Prepare,
                            // and progress is reported only after this navigation has been
                            // awaited.
                            await NavigationService.Navigate<ActivityStatementViewModel, RewardActivityDto>(RewardActivity);
                            progress.Report(1);
                        }
                    );
                    break;
                case "redeemIcon":
                    // Pop open the webview
                    if (!EnableEarnAndRedeemButtons)
                    {
                        return;
                    }
                    ViewHelper.RaiseShowUrl(
                        UrlConstants.bRewardsRedeemUrl,
                        inBrowserController: true
                    );
                    break;
                case "howToEarn":
                    // Setting a panel flag to true hides the others through its setter, so no
                    // other flags need touching here.
                    ShowEarnView = true;
                    break;
                case "whatToRedeem":
                    ShowRedeemView = true;
                    break;
                case "howToStart":
                    ShowHowToStartView = true;
                    break;
                case "termsAndConditions":
                    // Shows the AgreementContent copied from the DTO by UpdateViewVisibilities.
                    AlertService.ShowHtmlDialog(AgreementContent);
                    break;
                case "back":
                    // From a sub-panel, back returns to the main panel; only from the main panel
                    // does it close the screen. This is needed because hiding a panel never shows
                    // the main panel on its own.
                    if (ShowMainView)
                    {
                        Close(this);
                    }
                    else
                    {
                        ShowMainView = true;
                    }
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        /// <summary>
        /// Called by each panel setter after its change, and only a panel being shown does
        /// anything, hiding its three siblings. Those sibling setters receive false and return at
        /// once, so the setters never recurse further.
        /// </summary>
        private void UpdateViewVisibility(bool isViewVisible, RewardsViewType type)
        {
            if (!isViewVisible) return;

            switch (type)
            {
                case RewardsViewType.Main:
                    ShowEarnView = false;
                    ShowRedeemView = false;
                    ShowHowToStartView = false;
                    break;
                case RewardsViewType.HowToEarn:
                    ShowMainView = false;
                    ShowRedeemView = false;
                    ShowHowToStartView = false;
                    break;
                case RewardsViewType.HowToRedeem:
                    ShowMainView = false;
                    ShowEarnView = false;
                    ShowHowToStartView = false;
                    break;
                // Covers HowToGetStarted.
                default:
                    ShowMainView = false;
                    ShowEarnView = false;
                    ShowRedeemView = false;
                    break;
            }
        }

        #region Flow Checkers
        /// <summary>
        /// Reads only the signee's signature, whatever the user's own signature state.
        /// </summary>
        public bool HasPrincipalSigned()
        {
            return AgreementDto.HasAccountSigneeSigned;
        }

        /// <summary>
        /// A signee who has signed counts only once HasAccountSigneeSigned is true, and everyone
        /// else counts as soon as HasSigned is. For example, a signee with HasSigned true and
        /// HasAccountSigneeSigned false gets false, while a non-signee with HasSigned true gets
        /// true.
        /// </summary>
        private bool IsAgreementAccepted()
        {
            if (AgreementDto.IsAccountSignee && AgreementDto.HasSigned)
            {
                return AgreementDto.HasAccountSigneeSigned;
            }
            return AgreementDto.HasSigned;
        }

        private string GetAgreementAcceptanceWording()
        {
            var agreementAcceptanceWording = AppResource.AsACardholderIAgree;
            // The joint wording is used only for a signee whose signee signature is still missing;
            // all other users see the cardholder wording.
            if (AgreementDto.IsAccountSignee && !AgreementDto.HasAccountSigneeSigned)
            {
                agreementAcceptanceWording = AppResource.IAndMyCardholderIAgree;
            }
            return agreementAcceptanceWording;
        }

        /// <summary>
        /// The eight Flow checks are mutually exclusive and together cover every combination of
        /// HasSigned, IsAccountSignee and HasAccountSigneeSigned. CanSeeMyBCStatements splits Flow1
        /// from Flow1AlternativeA and Flow3 from Flow3Alternative.
        /// </summary>
        private bool IsFlow1()
        {
            return !AgreementDto.HasSigned && !AgreementDto.IsAccountSignee && CanSeeMyBCStatements;
        }

        private bool IsFlow1AlternativeA()
        {
            return !AgreementDto.HasSigned && !AgreementDto.IsAccountSignee && !CanSeeMyBCStatements;
        }

        private bool IsFlow1AlternativeB()
        {
            return !AgreementDto.HasSigned && AgreementDto.IsAccountSignee && AgreementDto.HasAccountSigneeSigned;
        }

        private bool IsFlow2()
        {
            return !AgreementDto.HasSigned && AgreementDto.IsAccountSignee && !AgreementDto.HasAccountSigneeSigned;
        }

        private bool IsFlow3()
        {
            return AgreementDto.HasSigned && AgreementDto.HasAccountSigneeSigned && CanSeeMyBCStatements;
        }

        private bool IsFlow3Alternative()
        {
            return AgreementDto.HasSigned && AgreementDto.HasAccountSigneeSigned && !CanSeeMyBCStatements;
        }

        private bool IsFlow4()
        {
            return AgreementDto.HasSigned && !AgreementDto.HasAccountSigneeSigned && AgreementDto.IsAccountSignee;
        }

        private bool IsFlow4Alternative()
        {
            return AgreementDto.HasSigned && !AgreementDto.HasAccountSigneeSigned && !AgreementDto.IsAccountSignee;
        }
        #endregion

        #region Properties

        public int BPoints
        {
            get => _bPoints;
            set => this.SetProperty(ref _bPoints, value);
        }
        public string AgreementContent
        {
            get => _agreementContent;
            set => this.SetProperty(ref _agreementContent, value);
        }

        public string IAgreeCheckboxText
        {
            get => _iAgreeCheckboxText;
            set => this.SetProperty(ref _iAgreeCheckboxText, value);
        }

        public bool EnableEarnIcon
        {
            get => _enableEarnIcon;
            set => this.SetProperty(ref _enableEarnIcon, value);
        }
        public bool EnableRedeemIcon
        {
            get => _enableRedeemIcon;
            set => this.SetProperty(ref _enableRedeemIcon, value); 
        }
        public bool EnableActivityIcon
        {
            get => _enableActivityIcon;
            set => this.SetProperty(ref _enableActivityIcon, value);
        }

        public bool ShowTAndCCheckbox
        {
            get => _showTAndCCheckbox;
            set => this.SetProperty(ref _showTAndCCheckbox, value); 
        }
        public bool ShowRedeemLockedText
        {
            get => _showRedeemLockedText;
            set => this.SetProperty(ref _showRedeemLockedText, value);
        }
        public bool ShowTAndCLink
        {
            get => _showTAndCLink;
            set => this.SetProperty(ref _showTAndCLink, value);
        }
        public bool ShowMainView
        {
            get => _showMainView;
            set
            {
                this.SetProperty(ref _showMainView, value);
                // The property changes before the siblings are hidden, and only a true value hides
                // them.
                UpdateViewVisibility(value, RewardsViewType.Main);
            }
        }

        public bool HasAccountSigneeSigned
        {
            get => _hasAccountSigneeSigned;
            set => this.SetProperty(ref _hasAccountSigneeSigned, value); 
        }
        public bool IsUserAccountSignee
        {
            get => _isUserAccountSignee;
            set => this.SetProperty(ref _isUserAccountSignee, value); 
        }

        public bool CanSeeMyBCStatements
        {
            get => _canSeeMyBCStatements;
            set => this.SetProperty(ref _canSeeMyBCStatements, value); 
        }
        public bool ShowActivityButton
        {
            get => _showActivityButton;
            set => this.SetProperty(ref _showActivityButton, value);
        }

        public bool IsTermsAndAgreementsChecked
        {
            get => _isTermsAndAgreementsChecked;
            set => this.SetProperty(ref _isTermsAndAgreementsChecked, value); 
        }

        public bool ShowEarnView
        {
            get => _showEarnView;
            set
            {
                this.SetProperty(ref _showEarnView, value);
                UpdateViewVisibility(value, RewardsViewType.HowToEarn);
            }
        }

        public bool ShowRedeemView
        {
            get => _showRedeemView;
            set
            {
                this.SetProperty(ref _showRedeemView, value);
                UpdateViewVisibility(value, RewardsViewType.HowToRedeem);
            }
        }

        public bool ShowHowToStartView
        {
            get => _showHowToStartView;
            set
            {
                this.SetProperty(ref _showHowToStartView, value);
                UpdateViewVisibility(value, RewardsViewType.HowToGetStarted);
            }
        }

        public bool EarnRedeemActivityButtonsPadlocked
        {
            get => _earnRedeemActivityButtonsPadlocked;
            set => this.SetProperty(ref _earnRedeemActivityButtonsPadlocked, value); 
        }

        public bool EarnAndRedeemActivityButtonsUnlocked
        {
            get => _earnAndRedeemActivityButtonsUnlocked;
            set => this.SetProperty(ref _earnAndRedeemActivityButtonsUnlocked, value); 
        }

        public bool EarnUnlockedAndRedeemButtonPadlocked
        {
            get => _earnUnlockedAndRedeemButtonPadlocked;
            set => this.SetProperty(ref _earnUnlockedAndRedeemButtonPadlocked, value); 
        }

        public bool EarnAndRedeemButtonsUnlocked
        {
            get => _earnAndRedeemButtonsUnlocked;
            set => this.SetProperty(ref _earnAndRedeemButtonsUnlocked, value); 
        }
        #endregion
    }
}
