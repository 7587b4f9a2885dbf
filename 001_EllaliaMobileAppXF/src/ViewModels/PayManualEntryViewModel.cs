/*
 * Manual payment entry. It fills the shared form with the pay screen's header and texts and
 * handles the form's buttons. The address book button opens the merchant list, next validates the
 * form and moves to payment confirmation, and cancel clears the form. Any other code goes to the
 * base.
 */
using Acr.UserDialogs;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;
using MvvmCross.Commands;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class PayManualEntryViewModel : ManualEntryViewModel
    {
        protected override string VmName => "PayManualEntryViewModel";

        public override ManualEntryPageType EntryPageType => ManualEntryPageType.PayMember;

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.PayScan_BannerTitle;
            LeftImageHeader = Images.bag;

            // Enabled here as well, so rebuilding the texts re-enables the checkbox, even after an
            // address book pick has disabled it.
            CheckBoxEnabled = true;

            // This sets a static on ViewHelper, so the value is shared beyond this view model.
            Helpers.ViewHelper.MaximumValidAmount = 0;
        }

        public override void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "addressBook":
                    NavigationService.Navigate<UserAddressBookViewModel, AddressBookTypes>(AddressBookTypes.Merchants);
                    break;
                case "next":
                    // If a flag is already set, the step stops without checking again. Otherwise
                    // all three checks run, and any failure stops navigation.
                    if (!IsEntryValid || !Validate(ValidateType.All))
                        return;
                    // Parsed with the resource culture. A null parse result becomes 0, and the
                    // decimal is cast to double for ConfirmPaymentParams.
                    decimal txAmount = Amount.DecimalParseResourceCulture() ?? 0;

                    ConfirmPaymentParams paymentParams = new ConfirmPaymentParams
                    {
                        AccountName = AccountName,
                        AccountNumber = AccountNumber,
                        Amount = (double)txAmount,
                        SaveToAddressBook = AddToAddressBook
                    };
                    NavigationService.Navigate<PaymentConfirmViewModel, ConfirmPaymentParams>(paymentParams);
                    break;
                case "cancel":
                    // Calls ClearForm directly with a message naming this view model, without
                    // sending it through the messenger.
                    ClearForm(new Models.ClearManualEntryMessage(this));
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        #region Titles
        public override string AddressBookText => AppResource.PayEntry_AddressBook;
        public override string AccountNumberText => AppResource.PayEntry_Account_Title;
        public override string AccountNameText => AppResource.PayEntry_Name_Title;
        public override string AddToAddressBookText => AppResource.PayEntry_AddToAddressBook;
        #endregion
    }
}
