/*
 * Sale version of the manual entry screen. It supplies the sale header, labels and amount limit,
 * and turns the entered card details into a ConfirmSaleParam for the confirmation screen. Menu
 * button codes arrive in MainMenuButtonPressed: 'next' runs the entry checks before navigating,
 * 'addressBook' opens the customer address book, 'cancel' clears the form, and any other code goes
 * to the base handler.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.OtherResources;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    #region SaleManualEntryViewModel

    public class SaleManualEntryViewModel : ManualEntryViewModel
    {
        protected override string VmName => nameof(SaleManualEntryViewModel);

        public override ManualEntryPageType EntryPageType => ManualEntryPageType.ProcessSale;

        protected override void LanguageChanged(string vmName)
        {	
            HeaderTitle = AppResource.SaleView_BannerTitle;
            LeftImageHeader = Images.shop;
            CheckBoxEnabled = true;
            // The account's sale limit sets the maximum valid amount, and a null limit becomes 0.
            ViewHelper.MaximumValidAmount = AccountDetails.SaleLimit ?? 0;
        }

        public override void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "addressBook":
                    NavigationService.Navigate<UserAddressBookViewModel, AddressBookTypes>(AddressBookTypes.Customers);
                    break;
                case "next":
                    // There are two gates, IsEntryValid and then the full Validate. If either one
                    // fails, the handler returns and the user stays on the form.
                    if (!IsEntryValid) return;
                    if (!Validate(ValidateType.All)) return;
                    // The amount is parsed with the resource culture, and a null parse result
                    // becomes 0. The value is then cast to double because the parameter holds a
                    // double.
                    decimal amount = Amount.DecimalParseResourceCulture() ?? 0;
                    // Trade symbol and currency code come from AccountDetails rather than from the
                    // form. The address book flag travels along so the confirmation step receives
                    // it.
                    var param = new ConfirmSaleParam
                    {
                        AccountName = AccountName,
                        CardNumber = AccountNumber,
                        Amount = (double)amount,
                        TradeSymbol = AccountDetails.CurrencyTradeSymbol,
                        CurrencyCode = AccountDetails.CurrencyCode,
                        SaveToAddressBook = AddToAddressBook
                    };
                    NavigationService.Navigate<SaleConfirmViewModel, ConfirmSaleParam>(param);
                    break;
                case "cancel":
                    ClearForm(new ClearManualEntryMessage(this));
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        public override string AddressBookText => AppResource.SaleView_AddressBook;

        public override string AccountNumberText => AppResource.SaleView_CardNumber_Title;

        public override string AccountNameText => AppResource.SaleView_CardName_Title;

        public override string AddToAddressBookText => AppResource.SaleView_AddToAddressBook;
    }
    #endregion
}
