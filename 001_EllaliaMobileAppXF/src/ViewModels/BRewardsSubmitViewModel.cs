/*
 * Collects and sends a bRewards referral for one of three lead types. Prepare takes the type from
 * BRewardsSubmitParams and turns on the one checkbox that type uses. The form fields feed the
 * per-field Validate methods, which set the Is*Missing flags the view binds to. On "submit",
 * IsFormValid reruns every check plus the type's checkbox rule. RunBackgroundServiceCall then
 * packs the fields into a MemberReferralDto and shows the success view only if the service accepts
 * it. The industry value arrives through a messenger subscription set up in the constructor, and
 * "clear" resets fields and flags through ResetForm.
 */
using System;
using System.Collections.Generic;
using Ellalia.Mobile.AppXF.Constants;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    /// <summary>
    /// Navigation parameter passed by EarnBPointsViewModel; its single value selects which variant
    /// of the referral form this screen shows.
    /// </summary>
    public class BRewardsSubmitParams
    {
        public LeadTypeEnum EarnBPointsType { get; set; }
    }

    public class BRewardsSubmitViewModel : BaseViewModel<BRewardsSubmitParams>
    {

        /// <summary>
        /// With MvxReference.Weak the messenger holds the handler only weakly, so this field is
        /// what keeps the industry subscription alive; disposing the token ends it.
        /// </summary>
        private readonly MvxSubscriptionToken _token;

        protected override string VmName => "BRewardsSubmitViewModel";
        /// <summary>
        /// Starts as Lead and is replaced in Prepare. IsFormValid and the submit step branch on
        /// this copy, while ResetForm uses the Show*Checkbox flags derived from it.
        /// </summary>
        private LeadTypeEnum earnBPointsType = LeadTypeEnum.Lead;
        private string _theirBusinessName;
        private string _theirContactFirstName;
        private string _theirContactSurname;
        private string _theirContactNumber;
        private string _theirSuburbBusiness;
        private string _theirEmailAddress;
        private string _additionalNotes;
        private string _theirIndustry;
        /// <summary>
        /// -1 means no introduction choice. On submit, 0 picks the in-person wording and any other
        /// value picks the by-email wording.
        /// </summary>
        private int _selectedIntroductionIndex;
        /// <summary>
        /// Each Is*Missing flag is written by its matching Validate method and cleared by
        /// ResetForm; the industry flag is also written by the messenger handler. True means the
        /// field failed its check, not only that it is empty.
        /// </summary>
        private bool _isIndustryMissing;
        private bool _isEmailMissing;
        private bool _isSuburbMissing;
        private bool _isPhoneMissing;
        private bool _isSurnameMissing;
        private bool _isFirstnameMissing;
        private bool _isBusinessNameMissing;
        /// <summary>
        /// Of the three checkbox error flags, IsFormValid writes only the one for earnBPointsType,
        /// so the other two stay false.
        /// </summary>
        private bool _showInductionCheckboxError;
        private bool _showLeadCheckboxError;
        private bool _showIntroductionCheckboxError;
        /// <summary>
        /// Set from the boolean result of AddReferral, so it is false after a failed send.
        /// </summary>
        private bool _showSuccessView;
        private bool _showLeadCheckbox;
        private bool _showIntroductionCheckbox;
        private bool _showInductionCheckbox;
        private bool _isMyContactReadyToJoin;
        private bool _isIHaveSpokenToMyContact;

        /// <summary>
        /// Up to three format slots in the resource text are filled with line breaks, so the
        /// localized text decides where the breaks fall.
        /// </summary>
        public string WeWillKeepYouUpToDate =>
            string.Format(AppResource.WeWillKeepYouUpToDate, Environment.NewLine, Environment.NewLine,
                Environment.NewLine);

        public string TheirBusinessName
        {
            get => _theirBusinessName;
            set => this.SetProperty(ref _theirBusinessName, value);
        }
        public string TheirContactFirstName
        {
            get => _theirContactFirstName;
            set => this.SetProperty(ref _theirContactFirstName, value);
        }

        public string TheirContactSurname
        {
            get => _theirContactSurname;
            set => this.SetProperty(ref _theirContactSurname, value); 
        }
        public string TheirContactNumber
        {
            get => _theirContactNumber;
            set => this.SetProperty(ref _theirContactNumber, value);
        }
        public string TheirSuburbBusiness
        {
            get => _theirSuburbBusiness;
            set => this.SetProperty(ref _theirSuburbBusiness, value); 
        }
        public string TheirEmailAddress
        {
            get => _theirEmailAddress;
            set => this.SetProperty(ref _theirEmailAddress, value); 
        }
        public string AdditionalNotes
        {
            get => _additionalNotes;
            set => this.SetProperty(ref _additionalNotes, value); 
        }

        public string TheirIndustry
        {
            get => _theirIndustry;
            set => this.SetProperty(ref _theirIndustry, value);
        }

        public int SelectedIntroductionIndex
        {
            get => _selectedIntroductionIndex;
            set => this.SetProperty(ref _selectedIntroductionIndex, value);
        }

        public bool IsIndustryMissing
        {
            get => _isIndustryMissing;
            set => this.SetProperty(ref _isIndustryMissing, value); 
        }
        public bool IsEmailMissing
        {
            get => _isEmailMissing;
            set => this.SetProperty(ref _isEmailMissing, value); 
        }
        public bool IsSuburbMissing
        {
            get => _isSuburbMissing;
            set => this.SetProperty(ref _isSuburbMissing, value);
        }
        public bool IsPhoneMissing
        {
            get => _isPhoneMissing;
            set => this.SetProperty(ref _isPhoneMissing, value);
        }
        public bool IsSurnameMissing
        {
            get => _isSurnameMissing;
            set => this.SetProperty(ref _isSurnameMissing, value);
        }
        public bool IsFirstnameMissing
        {
            get => _isFirstnameMissing;
            set => this.SetProperty(ref _isFirstnameMissing, value);
        }
        public bool IsBusinessNameMissing
        {
            get => _isBusinessNameMissing;
            set => this.SetProperty(ref _isBusinessNameMissing, value);
        }

        public bool ShowLeadCheckboxError
        {
            get => _showLeadCheckboxError;
            set => this.SetProperty(ref _showLeadCheckboxError, value); 
        }

        public bool ShowIntroductionCheckboxError
        {
            get => _showIntroductionCheckboxError;
            set => this.SetProperty(ref _showIntroductionCheckboxError, value); 
        }

        public bool ShowSuccessView
        {
            get => _showSuccessView;
            set => this.SetProperty(ref _showSuccessView, value); 
        }

        public bool ShowInductionCheckboxError
        {
            get => _showInductionCheckboxError;
            set => this.SetProperty(ref _showInductionCheckboxError, value); 
        }

        public bool ShowLeadCheckbox
        {
            get => _showLeadCheckbox;
            set => this.SetProperty(ref _showLeadCheckbox, value); 
        }

        public bool ShowIntroductionCheckbox
        {
            get => _showIntroductionCheckbox;
            set => this.SetProperty(ref _showIntroductionCheckbox, value); 
        }

        public bool ShowInductionCheckbox
        {
            get => _showInductionCheckbox;
            set => this.SetProperty(ref _showInductionCheckbox, value); 
        }

        public bool IsMyContactReadyToJoin
        {
            get => _isMyContactReadyToJoin;
            set => this.SetProperty(ref _isMyContactReadyToJoin, value); 
        }

        public bool IsIHaveSpokenToMyContact
        {
            get => _isIHaveSpokenToMyContact;
            set => this.SetProperty(ref _isIHaveSpokenToMyContact, value); 
        }

        public BRewardsSubmitViewModel()
        {
            LeftImageHeader = Images.ic_idcard;

            // Any ListviewDialogSelectedMessage updates the industry; the only list dialog this
            // view model opens is the industry list under "theirIndustry".
            _token = Messenger.Subscribe<ListviewDialogSelectedMessage>(selection =>
            {
                // The selection is accepted only as a non-blank string; a null or non-string
                // selection leaves the earlier industry in place.
                var industryType = selection.ListviewDialogSelection as string;
                if (!string.IsNullOrWhiteSpace(industryType))
                {
                    TheirIndustry = industryType;
                }

                // Recomputed from the stored value rather than from the selection. A blank
                // selection after a valid choice keeps the flag false, and a blank selection with
                // no earlier choice sets it true.
                IsIndustryMissing = string.IsNullOrWhiteSpace(TheirIndustry);
            }, MvxReference.Weak, "selectedIndustry");
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.bRewardsCaps;
        }

        /// <summary>
        /// Fixes the lead type and shows only the checkbox that matches it. For example,
        /// Introduction sets ShowIntroductionCheckbox and clears the other two.
        /// </summary>
        public override void Prepare(BRewardsSubmitParams parameter)
        {
            earnBPointsType = parameter.EarnBPointsType;
            ShowLeadCheckbox = parameter.EarnBPointsType == LeadTypeEnum.Lead;
            ShowIntroductionCheckbox = parameter.EarnBPointsType == LeadTypeEnum.Introduction;
            ShowInductionCheckbox = parameter.EarnBPointsType == LeadTypeEnum.Induction;
            // Starts with no introduction option picked, which IsFormValid reports as a checkbox
            // error for the Introduction type.
            SelectedIntroductionIndex = -1;
        }

        /// <summary>
        /// Clears every text field and every Is*Missing flag, but resets only the checkbox state of
        /// the visible variant; ShowSuccessView and the lead type are left as they are.
        /// </summary>
        void ResetForm()
        {
            TheirIndustry = null;
            TheirEmailAddress = null;
            TheirSuburbBusiness = null;
            TheirContactNumber = null;
            TheirContactSurname = null;
            TheirContactFirstName = null;
            TheirBusinessName = null;
            AdditionalNotes = null;
            if (ShowLeadCheckbox)
            {
                IsIHaveSpokenToMyContact = false;
                ShowLeadCheckboxError = false;
            }
            else if (ShowIntroductionCheckbox)
            {
                SelectedIntroductionIndex = -1;
                ShowIntroductionCheckboxError = false;
            }
            else if (ShowInductionCheckbox)
            {
                IsMyContactReadyToJoin = false;
                ShowInductionCheckboxError = false;
            }

            IsIndustryMissing = false;
            IsEmailMissing = false;
            IsSuburbMissing = false;
            IsPhoneMissing = false;
            IsSurnameMissing = false;
            IsFirstnameMissing = false;
            IsBusinessNameMissing = false;
        }

        /// <summary>
        /// Validity comes from the inherited ValidateEmail result, so the flag follows that
        /// helper's rules rather than a simple blank check.
        /// </summary>
        public void ValidateTheirEmail()
        {
            IsEmailMissing = !ValidateEmail(TheirEmailAddress).IsValid;
        }

        public void ValidateTheirIndustry()
        {
            IsIndustryMissing = string.IsNullOrWhiteSpace(TheirIndustry);
        }

        /// <summary>
        /// The flag is set whenever CheckIfStringNumberOnly returns false, so it covers any number
        /// that helper rejects, not only a blank one.
        /// </summary>
        public void ValidateTheirPhoneNumber()
        {
            IsPhoneMissing = !CheckIfStringNumberOnly(TheirContactNumber);
        }

        public void ValidateTheirSuburbAddress()
        {
            IsSuburbMissing = string.IsNullOrWhiteSpace(TheirSuburbBusiness);
        }

        public void ValidateTheirSurname()
        {
            IsSurnameMissing = string.IsNullOrWhiteSpace(TheirContactSurname);
        }

        public void ValidateTheirFirstname()
        {
            IsFirstnameMissing = string.IsNullOrWhiteSpace(TheirContactFirstName);
        }

        public void ValidateTheirBusinessname()
        {
            IsBusinessNameMissing = string.IsNullOrWhiteSpace(TheirBusinessName);
        }

        /// <summary>
        /// Decides whether the referral can be sent and, as a side effect, refreshes every error
        /// flag the view shows.
        /// </summary>
        private bool IsFormValid()
        {
            // All seven field checks run unconditionally before anything is combined, so every
            // failing field is highlighted at once rather than only the first.
            ValidateTheirIndustry();
            ValidateTheirEmail();
            ValidateTheirPhoneNumber();
            ValidateTheirSuburbAddress();
            ValidateTheirSurname();
            ValidateTheirFirstname();
            ValidateTheirBusinessname();

            bool showCheckboxError;
            // Only the checkbox rule for the current type applies: Lead needs
            // IsIHaveSpokenToMyContact, and Introduction needs an index other than -1.
            if (earnBPointsType == LeadTypeEnum.Lead)
            {
                showCheckboxError = !IsIHaveSpokenToMyContact;
                ShowLeadCheckboxError = showCheckboxError;
            }
            else if (earnBPointsType == LeadTypeEnum.Introduction)
            {
                showCheckboxError = SelectedIntroductionIndex == -1;
                ShowIntroductionCheckboxError = showCheckboxError;
            }
            else
            {
                // Induction and any other type fall here and need IsMyContactReadyToJoin.
                showCheckboxError = !IsMyContactReadyToJoin;
                ShowInductionCheckboxError = showCheckboxError;
            }

            // True only when no field flag is set and the checkbox rule passed. For example, a
            // Lead with every field valid but the spoken-to box unticked returns false.
            return (!IsIndustryMissing && !IsEmailMissing && !IsSuburbMissing && !IsPhoneMissing && !IsSurnameMissing &&
                    !IsFirstnameMissing && !IsBusinessNameMissing && !showCheckboxError);
        }

        /// <summary>
        /// Dispatches the view's button codes; unknown codes go to the base handler.
        /// </summary>
        public override async void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "back":
                    await NavigationService.Close(this);
                    break;
                case "clear":
                    ResetForm();
                    break;
                case "submit":
                    // An invalid form only updates the error flags, and nothing is sent.
                    if (IsFormValid())
                    {
                        var leadNote = AdditionalNotes;
                        // For introductions, the chosen option's wording is appended after a
                        // space. Notes "Call after 5" with index 1 give "Call after 5 " followed
                        // by the by-email text, and null notes give a note that starts with the
                        // space.
                        if (earnBPointsType == LeadTypeEnum.Introduction)
                            leadNote +=  " " + (SelectedIntroductionIndex == 0 ? 
                                AppResource.IWillIntroduceToManagerInPerson :
                                    AppResource.IWillIntroduceToManagerByEmail);

                        // The success view shows once the server has taken the referral; a failed
                        // send is alerted and leaves the form as it was.
                        RunBackgroundServiceCall(leadNote);
                    }
                    break;
                case "theirIndustry":
                    // The dialog's return value is not used here; apart from ResetForm, the
                    // industry is set only by the ListviewDialogSelectedMessage handler in the
                    // constructor.
                    await AlertService.ShowListDialog(AppResource.PleaseSelectIndustryType, new List<string>
                    {
                        "Advertising / Media / Printing / Signage / Webdesign",
                        "Automotive / Transportation / Mechanical",
                        "Building / Construction / Maintenance / Electrical",
                        "Community Clubs and Associations",
                        "Health / Fitness / Beauty / Hair",
                        "Home / Landscaping / Garden Product and Services / Nursery",
                        "Manufacturing",
                        "Office Requisition / Supplies /Equipment / Computers",
                        "Primary Production / Agriculture",
                        "Professional",
                        "Retail",
                        "Tourism / Hospitality / Accommodation / Restaurants",
                        "Unspecified"
                    });
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        /// <summary>
        /// Sends a referral built from the current form values and records the service's boolean
        /// reply in ShowSuccessView.
        /// </summary>
        private async void RunBackgroundServiceCall(string leadNote)
        {
            // The referrer comes from AccountDetails, with CardLine2 as the account name. The
            // prospect comes from the form fields, and the suburb alone forms the address.
            ShowSuccessView = await bRewardsService.AddReferral(new MemberReferralDto()
            {
                LeadType = earnBPointsType,
                Referrer = new ReferrerDto()
                {
                    AccountName = AccountDetails.CardLine2,
                    CardNumber = AccountDetails.CardNumber
                },
                Prospect = new ProspectDto()
                {
                    BusinessName = TheirBusinessName,
                    Email = TheirEmailAddress,
                    Industry = TheirIndustry,
                    LeadNote = leadNote,
                    OfficePhone = TheirContactNumber
                },
                Address = new ReferralAddressDto()
                {
                    Suburb = TheirSuburbBusiness
                },
                Contacts = new List<ReferralContactDto>
                {
                    new ReferralContactDto()
                    {
                        // A single contact is sent, built from the first name and surname fields.
                        FirstName = TheirContactFirstName,
                        LastName = TheirContactSurname
                    }
                }
            });
            if (!ShowSuccessView)
                AlertService.Alert(AppResource.Error_Other);
        }
    }
}
