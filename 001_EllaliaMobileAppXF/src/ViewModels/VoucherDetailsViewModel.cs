/*
 * Backs a voucher detail screen for one MerchantCredit. Prepare hands the credit to LoadMerchant,
 * which fills the description, image, contact, balance, conditions list, maximum redeemable text
 * and distance to the first outlet. MainMenuButtonPressed maps string codes from the view to popup
 * changes, navigation, platform actions raised through ViewHelper, and the redeem call to
 * MerchantCreditService. The four Show*View flags describe one popup, and setting any of them to
 * true runs SetPopupVisibility to pick the title and clear the other flags. The
 * CurrentMerchantCredit and Outlet setters also rewrite their dependent contact, balance and
 * address properties.
 */
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross.Commands;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class VoucherDetailsViewModel : BaseViewModel<MerchantCredit>, IBaseViewModel
    {
        /// <summary>
        /// Device position from LocationService, refreshed in LoadMerchant and after a successful
        /// redemption; it is used only to work out the distance to the outlet.
        /// </summary>
        private GeoPoint _location;
        #region Private Variables
        private ICommand _backToListCommand;
        private ICommand _clickRedeemCommand;
        private MerchantCredit _currentMerchantCredit;
        private OutletLocation _outlet;
        private string _tradeSymbol;
        private string _minimumQuantity;
        private string _buyNowAmount;
        private string _redeemMaxAmount;
        private string _redeemAmount;
        private string _popupTitleHeader;
        private string _redemptionFailedDescription;
        private string _okButtonText;
        private string _voucherImageUrl;
        private string _websiteUrl;
        private string _fullDescription;
        private string _geocodedAddress;
        private string _contactName;
        private string _contactNumber;
        private string _email;
        private string _currentBalanceFormatted;
        private bool _showPopup;
        private bool _showConfirmRedeemView;
        private bool _showProcessingRedemptionView;
        private bool _showRedemptionSuccessView;
        private bool _showRedemptionFailedView;
        /// <summary>
        /// Counter raised by the "fullImage" code; each increment fires a property change the view
        /// can react to, and the number itself is not read anywhere here.
        /// </summary>
        private int _displayPhotoBrowserTrigger;
        private ObservableCollection<TitleDetailModel> _redeemConditionsList;
        #endregion

        protected override string VmName => "VoucherDetailsViewModel";

        #region Constructor
        public VoucherDetailsViewModel()
        {
            // Set once at construction; the language-dependent header texts are assigned in
            // LanguageChanged instead.
            LeftImageHeader = OtherResources.Images.voucher;
        }
        #endregion

        /// <summary>
        /// Re-reads every localized text so the screen follows a language switch. The
        /// failed-redemption format string receives three newline arguments for its placeholders,
        /// and RightButtonParameter "right" matches the "right" case of MainMenuButtonPressed,
        /// which opens the product URL.
        /// </summary>
        protected override void LanguageChanged(string vmName)
        {
            TradeSymbol = AccountDetails.CurrencyTradeSymbol + ":";
            RedemptionFailedDescription = string.Format(Resources.AppResource.WalletDetails_RedemptionFailedText, Environment.NewLine, Environment.NewLine, Environment.NewLine);
            RightButtonText = Resources.AppResource.WalletDetails_BuyNow.ToUpper();
            RightButtonParameter = "right";
            HeaderTitle = Resources.AppResource.WalletView_BannerTitle;
            RightMenuEnabled = true;
        }

        #region Override Functions
        /// <summary>
        /// Runs LoadMerchant synchronously with the navigation parameter; LoadMerchant dereferences
        /// the credit and its CreditInfo, so both must be non-null here.
        /// </summary>
        public override void Prepare(MerchantCredit parameter)
        {
            LoadMerchant(parameter);
        }
        #endregion

        #region Private Setter Functions
        /// <summary>
        /// Returns quietly with no credit loaded. The description prefers FullDescription and falls
        /// back to ShortDescription. The image prefers the single Image, then the first entry of
        /// Images; with neither, VoucherImageUrl keeps whatever it held before. Both text values go
        /// through ParseHtml, so a null website becomes an empty string.
        /// </summary>
        private void SetMerchantDetails()
        {
            if (CurrentMerchantCredit == null)
                return;

            var desc = CurrentMerchantCredit.FullDescription ?? CurrentMerchantCredit.ShortDescription;
            FullDescription = ParseHtml(desc);
            if (CurrentMerchantCredit.Image != null)
                VoucherImageUrl = CurrentMerchantCredit.Image.FullSizeImageUrl;

            else if (CurrentMerchantCredit.Images?.Count > 0)
                VoucherImageUrl = CurrentMerchantCredit.Images.FirstOrDefault().FullSizeImageUrl;

            WebsiteUrl = ParseHtml(CurrentMerchantCredit.WebsiteUrl);
        }

        /// <summary>
        /// The credit is assigned first so its setter fills contact fields and balance, and
        /// SetMerchantDetails then reads the same instance.
        /// </summary>
        private void LoadMerchant(MerchantCredit merchantCredit)
        {
            CurrentMerchantCredit = merchantCredit;

            SetMerchantDetails();

            // set conditions list
            if (CurrentMerchantCredit.CreditInfo?.CreditConditions != null)
            {
                // A fresh collection replaces any earlier list; when CreditConditions is null the
                // previous list, or null on first load, is kept.
                RedeemConditionsList = new ObservableCollection<TitleDetailModel>();
                foreach (var item in CurrentMerchantCredit.CreditInfo.CreditConditions)
                {
                    RedeemConditionsList.Add(new TitleDetailModel
                    { 
                        Title = item.ConditionHeading,
                        Detail = item.Condition
                    });
                }
            }

            // The minimum quantity shown is the resource label followed by the fixed text " 10".
            MinimumQuantity = Resources.AppResource.WalletDetails_MinimumQuantity + " 10";

            // max amount the user can redeem
            decimal maxRedeemAmount = _currentMerchantCredit.CreditInfo.CurrentBalance;
            // Worked cases: with Balance 30, CurrentBalance 50 and MaximumBalance 70, the sum 80
            // reaches the limit, so the maximum is 70. With MaximumBalance 0 the sum normally
            // passes the test and CurrentBalance is used. With Balance 10, CurrentBalance 50 and
            // MaximumBalance 100, the sum 60 is below the limit, so the result is Balance plus the
            // credit's CreditBalance field, not CreditInfo.CurrentBalance.
            if (AccountDetails.Balance + _currentMerchantCredit.CreditInfo.CurrentBalance >= _currentMerchantCredit.CreditInfo.MaximumBalance)
            {
                if (_currentMerchantCredit.CreditInfo.MaximumBalance > 0)
                {
                    maxRedeemAmount = _currentMerchantCredit.CreditInfo.MaximumBalance;
                }
                else
                {
                    maxRedeemAmount = _currentMerchantCredit.CreditInfo.CurrentBalance;
                }
            }
            else
            {
                if (_currentMerchantCredit.CreditInfo.MaximumBalance > 0)
                    maxRedeemAmount = AccountDetails.Balance + _currentMerchantCredit.CreditBalance;
            }
            // The decimal is turned into trade-currency text and inserted into the localized
            // template for display.
            RedeemMaxAmount = string.Format(Resources.AppResource.WalletDetails_RedeemMaxAmount, ViewHelper.FormatTradeCurrency(maxRedeemAmount, false));
            // Assigning Outlet also sets GeocodedAddress through its setter, to an empty string
            // when the credit has no outlets.
            Outlet = _currentMerchantCredit?.OutletLocations?.FirstOrDefault();

            // add in location
            _location = LocationService.GetLocation();
            if (_location != null)
            {
                if (Outlet != null)
                {
                    _currentMerchantCredit.Distance = ViewHelper.GetDistance(Outlet.Lat, Outlet.Lon, _location.Latitude, _location.Longitude, 'K');
                    // Distance is written straight onto the model, so no setter fires; this
                    // notification makes bindings on CurrentMerchantCredit read the new distance.
                    RaisePropertyChanged(() => CurrentMerchantCredit);
                }
            }
        }
        #endregion

        /// <summary>
        /// Being async void, the caller cannot await it; the navigation and redeem cases finish
        /// after control has already returned to the view.
        /// </summary>
        public override async void MainMenuButtonPressed(string code)
        {
            switch(code)
            {
                case "close":
                    {
                        // Hides the popup and every view flag; setting flags to false never calls
                        // SetPopupVisibility, so no title changes here.
                        ShowPopup = false;
                        ShowRedemptionSuccessView = false;
                        ShowRedemptionFailedView = false;
                        ShowProcessingRedemptionView = false;
                        ShowConfirmRedeemView = false;
                        break;
                    }
                case "redeemNow":
                    {
                        // A null parse result counts as zero, so empty or unreadable input shows
                        // the enter-an-amount alert instead of the confirm popup.
                        decimal amount = _redeemAmount.DecimalParseResourceCulture() ?? 0;
                        if (amount > 0)
                        {
                            ShowPopup = true;
                            ShowConfirmRedeemView = true;
                        }
                        else
                        {
                            AlertService.Alert(Resources.AppResource.WalletDetails_EnterAnAmountMessage, Resources.AppResource.WalletDetails_EnterAnAmountTitle);
                        }
                        break;
                    }
                case "middle":
                case "showTransactions":
                    {
                        // Both codes open the transactions screen, passing the credit Id as the
                        // navigation parameter.
                        await NavigationService.Navigate<VoucherTransactionsViewModel, string>(_currentMerchantCredit.Id);
                        break;
                    }
                case "right":
                    {
                        ViewHelper.RaiseShowUrl(CurrentMerchantCredit.ProductUrl);
                        break;
                    }
                case "showMap":
                case "showMemberLocation":
                    {
                        if (Outlet != null) ViewHelper.RaiseFindOnMap(Outlet.Lat, Outlet.Lon, Outlet.GeocodedAddress);
                        break;
                    }
                case "website":
                    {
                        ViewHelper.RaiseShowUrl(WebsiteUrl);
                        break;
                    }
                case "fullImage":
                    {
                        // The new value is not used by this class; only the change notification
                        // matters.
                        DisplayPhotoBrowserTrigger = DisplayPhotoBrowserTrigger + 1;
                        break;
                    }
                case "callPhone":
                    {
                        // A merchant without a contact has no number to call or address to write to.
                        if (CurrentMerchantCredit.MerchantContact != null)
                            ViewHelper.RaiseMakeCall(CurrentMerchantCredit.MerchantContact.ContactName, CurrentMerchantCredit.MerchantContact.ContactNumber);
                        // Without a contact nothing happens and no message is shown; the email
                        // case follows the same rule.
                        break;
                    }
                case "email":
                    {
                        if (CurrentMerchantCredit.MerchantContact != null)
                            ViewHelper.RaiseSendEmail(CurrentMerchantCredit.MerchantContact.Email);
                        break;
                    }
                case "buyNow":
                    {
                        decimal amount = _redeemAmount.DecimalParseResourceCulture() ?? 0;
                        // A positive amount does nothing in this case; it only warns about a
                        // missing amount.
                        if (amount <= 0)
                            AlertService.Alert(Resources.AppResource.WalletDetails_EnterAnAmountMessage, Resources.AppResource.WalletDetails_EnterAnAmountTitle);
                        break;
                    }
                case "confirmOK":
                case "confirmCancel":
                    // These codes are consumed here so they never reach the base handler.
                    break;
                case "confirmRedeem":
                    {
                        // Confirm is cleared before processing is set, because SetPopupVisibility
                        // checks confirm first and would otherwise clear processing again at once.
                        ShowConfirmRedeemView = false;
                        ShowProcessingRedemptionView = true;
                        decimal amount = _redeemAmount.DecimalParseResourceCulture() ?? 0;
                        if (amount > 0)
                        {
                            var redeemed = await MerchantCreditService.Redeem(_currentMerchantCredit.Id, amount, "");
                            // Processing is hidden and the entered amount is cleared whatever the
                            // service returns.
                            ShowProcessingRedemptionView = false;
                            RedeemAmount = "";
                            if (redeemed)
                            {
                                try
                                {
                                    // The credit is reloaded from the service and the setter
                                    // refreshes contact and balance; then CreditInfo values are
                                    // copied into CreditBalance and MaximumCredit. An exception
                                    // anywhere in this block shows the failed view even though the
                                    // redeem call returned true.
                                    CurrentMerchantCredit = await MerchantCreditService.GetMerchantAccount(_currentMerchantCredit.Id);
                                    CurrentMerchantCredit.CreditBalance = CurrentMerchantCredit.CreditInfo.CurrentBalance;
                                    CurrentMerchantCredit.MaximumCredit = CurrentMerchantCredit.CreditInfo.MaximumBalance;
                                    ShowRedemptionSuccessView = true;
                                    ShowRedemptionFailedView = false;

                                    // Only outlet, address and distance are refreshed here;
                                    // RedeemMaxAmount, the conditions list and the description
                                    // keep the values set by LoadMerchant.
                                    Outlet = _currentMerchantCredit?.OutletLocations?.FirstOrDefault();

                                    // add in location
                                    _location = LocationService.GetLocation();
                                    if (_location != null)
                                    {
                                        if (Outlet != null)
                                        {
                                            _currentMerchantCredit.Distance = ViewHelper.GetDistance(Outlet.Lat, Outlet.Lon, _location.Latitude, _location.Longitude, 'K');
                                            RaisePropertyChanged(() => CurrentMerchantCredit);
                                        }
                                    }
                                }
                                catch(Exception ex)
                                {
                                    ShowRedemptionSuccessView = false;
                                    ShowRedemptionFailedView = true;
                                    // Only the exception message is written to the debug output.
                                    Debug.WriteLine(ex.Message);
                                }
                            }
                            else
                            {
                                ShowRedemptionSuccessView = false;
                                ShowRedemptionFailedView = true;
                            }
                        }
                        else
                        {
                            // The amount is parsed again because RedeemAmount may have changed
                            // since the "redeemNow" check.
                            ShowProcessingRedemptionView = false;
                            AlertService.Alert(Resources.AppResource.WalletDetails_EnterAnAmountMessage, Resources.AppResource.WalletDetails_EnterAnAmountTitle);
                        }
                        
                        break;
                    }
                default:
                    // Codes not matched above go to the base view model.
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        /// <summary>
        /// Gives precedence in the order confirm, processing, success, failed. For example, if
        /// ShowConfirmRedeemView is still true when ShowRedemptionFailedView is set, this method
        /// sees confirm first and resets failed to false, so callers must clear the earlier flag
        /// before raising a later one.
        /// </summary>
        private void SetPopupVisibility()
        {
            if (ShowConfirmRedeemView)
            {
                PopupTitleHeader = Resources.AppResource.WalletDetails_Confirm_RedeemConfirm;
                ShowProcessingRedemptionView = false;
                ShowRedemptionSuccessView = false;
                ShowRedemptionFailedView = false;
            }
            else if (ShowProcessingRedemptionView)
            {
                PopupTitleHeader = Resources.AppResource.WalletDetails_Confirm_RedeemProcessing;
                ShowConfirmRedeemView = false;
                ShowRedemptionSuccessView = false;
                ShowRedemptionFailedView = false;
            }
            else if (ShowRedemptionSuccessView)
            {
                PopupTitleHeader = Resources.AppResource.WalletDetails_Confirm_RedeemCompleted;
                ShowConfirmRedeemView = false;
                ShowProcessingRedemptionView = false;
                ShowRedemptionFailedView = false;
            }
            else if (ShowRedemptionFailedView)
            {
                // The failed view uses the long multi-line failure text as its header rather than
                // a short title.
                PopupTitleHeader = RedemptionFailedDescription;
                ShowConfirmRedeemView = false;
                ShowProcessingRedemptionView = false;
                ShowRedemptionSuccessView = false;
            }
        }

        /// <summary>
        /// Plain string replacement, not an HTML parser: only the listed tags and entities are
        /// handled, and any other markup passes through unchanged.
        /// </summary>
        private string ParseHtml(string htmlString)
        {
            if(string.IsNullOrEmpty(htmlString))
            {
                return string.Empty;
            }

            string returnValue = htmlString.Replace("<p>", string.Empty)
                        .Replace("</p>", string.Empty)
                        .Replace("&rsquo;", "\'")
                        .Replace("&nbsp;", " ")
                        .Replace("<br>", Environment.NewLine)
                        .Replace("<br/>", Environment.NewLine);

            // Only the first opening anchor tag is cut out, while every closing "</a>" is removed.
            // For example, "Visit <a href='x'>our site</a> today" becomes "Visit our site today".
            // A second link would keep its opening tag, and a text without one keeps all but the
            // closing tags.
            if (returnValue.Contains("</a>"))
            {
                var linkStart = returnValue.IndexOf("<a");
                // Math.Max keeps the search start at zero when no "<a" exists, since IndexOf
                // rejects a negative start index.
                var linkEnd = returnValue.IndexOf(">", Math.Max(linkStart, 0));
                if (linkStart == 0)
                {
                    // For example, "<a href='x'>Go</a>" becomes "Go</a>" here and then "Go" after
                    // the closing tags are removed.
                    returnValue = returnValue.Substring(linkEnd + 1);
                }
                else if (linkStart > 0)
                    returnValue = returnValue.Substring(0, linkStart) + returnValue.Substring(linkEnd + 1);

                returnValue = returnValue.Replace("</a>", string.Empty);
            }

            return returnValue;
        }

        #region Interface Implementations

        public ICommand BackToListCommand
        {
            get
            {
                // Created lazily on first read and reused on every later read, so the view binds
                // to one instance.
                _backToListCommand = _backToListCommand ?? new MvxCommand(() => Close(this));
                return _backToListCommand;
            }
        }

        public ICommand ClickRedeemCommand
        {
            get
            {
                // Does not redeem; it only re-raises the RedeemAmount change so bound views
                // refresh the entered text.
                _clickRedeemCommand = _clickRedeemCommand ?? new MvxCommand(() => RaisePropertyChanged(nameof(RedeemAmount)));
                return _clickRedeemCommand;
            }
        }

        /// <summary>
        /// Also refreshes the contact fields and the formatted balance. With no MerchantContact,
        /// the three contact fields are set to null; the balance comes from CreditInfo either way.
        /// </summary>
        public MerchantCredit CurrentMerchantCredit
        {
            get => _currentMerchantCredit;
            set
            {
                // The lines after SetProperty run even when the same instance is assigned again,
                // so reassigning refreshes the contact and balance fields.
                SetProperty(ref _currentMerchantCredit, value);

                if (value?.MerchantContact != null)
                {
                    ContactName = value.MerchantContact.ContactName;
                    ContactNumber = value.MerchantContact.ContactNumber;
                    Email = value.MerchantContact.Email;
                }
                else
                {
                    ContactName = null;
                    ContactNumber = null;
                    Email = null;
                }

                CurrentBalanceFormatted = value?.CreditInfo?.CurrentBalanceFormatted;
            }
        }

        public OutletLocation Outlet
        {
            get => _outlet;
            set
            {
                SetProperty(ref _outlet, value);
                // A null outlet clears the address to an empty string, not null.
                GeocodedAddress = value != null ? value.GeocodedAddress : "";
            }
        }

        public string TradeSymbol
        {
            get => _tradeSymbol;
            set => SetProperty(ref _tradeSymbol, value);
        }

        public string MinimumQuantity
        {
            get => _minimumQuantity;
            set => SetProperty(ref _minimumQuantity, value);
        }

        public string BuyNowAmount
        {
            get => _buyNowAmount;
            set => SetProperty(ref _buyNowAmount, value);
        }

        public string RedeemMaxAmount
        {
            get => _redeemMaxAmount;
            set => SetProperty(ref _redeemMaxAmount, value);
        }

        public string RedeemAmount
        {
            get => _redeemAmount;
            set
            {
                SetProperty(ref _redeemAmount, value);
                // RedeemAmountFormatted has no backing field, so it is notified from here whenever
                // the raw amount changes.
                RaisePropertyChanged(() => RedeemAmountFormatted);
            }
        }

        public string RedemptionFailedDescription
        {
            get => _redemptionFailedDescription;
            set => SetProperty(ref _redemptionFailedDescription, value);
        }

        public string PopupTitleHeader
        {
            get => _popupTitleHeader;
            set => SetProperty(ref _popupTitleHeader, value);
        }

        public string OkButtonText
        {
            get => _okButtonText;
            set => SetProperty(ref _okButtonText, value);
        }

        public string VoucherImageUrl
        {
            get => _voucherImageUrl;
            set => SetProperty(ref _voucherImageUrl, value);
        }

        public string WebsiteUrl
        {

            get => _websiteUrl;
            set => SetProperty(ref _websiteUrl, value);
        }

        public string FullDescription
        {
            get => _fullDescription;
            set => SetProperty(ref _fullDescription, value);
        }

        public string GeocodedAddress
        {
            get => _geocodedAddress;
            set => SetProperty(ref _geocodedAddress, value);
        }

        public string ContactName
        {
            get => _contactName;
            set => SetProperty(ref _contactName, value);
        }

        public string ContactNumber
        {
            get => _contactNumber;
            set => SetProperty(ref _contactNumber, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string CurrentBalanceFormatted
        {
            get => _currentBalanceFormatted;
            set => SetProperty(ref _currentBalanceFormatted, value);
        }

        public bool ShowPopup
        {
            get => _showPopup;
            set => SetProperty(ref _showPopup, value);
        }

        public bool ShowConfirmRedeemView
        {
            get => _showConfirmRedeemView;
            set
            {
                SetProperty(ref _showConfirmRedeemView, value);
                // Only true triggers the exclusivity step; false just clears this flag and leaves
                // the others and the title untouched.
                if (value) SetPopupVisibility();
            }
        }

        public bool ShowProcessingRedemptionView
        {
            get => _showProcessingRedemptionView;
            set
            {
                SetProperty(ref _showProcessingRedemptionView, value);
                if (value) SetPopupVisibility();
            }
        }

        public bool ShowRedemptionSuccessView
        {
            get => _showRedemptionSuccessView;
            set
            {
                SetProperty(ref _showRedemptionSuccessView, value);
                if (value) SetPopupVisibility();
            }
        }

        public bool ShowRedemptionFailedView
        {
            get => _showRedemptionFailedView;
            set
            {
                SetProperty(ref _showRedemptionFailedView, value);
                if (value) SetPopupVisibility();
            }
        }

        public int DisplayPhotoBrowserTrigger
        {
            get => _displayPhotoBrowserTrigger;
            set => SetProperty(ref _displayPhotoBrowserTrigger, value);
        }

        public ObservableCollection<TitleDetailModel> RedeemConditionsList
        {
            get => _redeemConditionsList;
            set => SetProperty(ref _redeemConditionsList, value);
        }

        /// <summary>
        /// Plain holder for one condition heading and text. It raises no change notifications, so
        /// edits to an item after it is added are not shown.
        /// </summary>
        public class TitleDetailModel
        {
            public string Title { get; set; }
            public string Detail { get; set; }
        }

        public string RedeemAmountFormatted
        {
            get
            {
                // decimal.TryParse uses the current thread culture, while the redeem cases use the
                // DecimalParseResourceCulture extension. Null or unreadable input gives an empty
                // string, and "12.5" under an English culture is formatted as the trade-currency
                // text for 12.5.
                if (decimal.TryParse(_redeemAmount, out decimal amount))
                    return ViewHelper.FormatTradeCurrency(amount, false);
                else
                    return "";
            }
        }

        #endregion
    }
}
