/*
 * Shows a reward activity statement. Prepare copies the account name and number, the points
 * balance, a date line and the transaction array from the passed RewardActivityDto into bindable
 * properties, and each one raises a change notification through SetProperty. Selecting a
 * transaction opens an alert with its description and then clears the selection, so the same row
 * can be tapped again.
 */
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Xamarin.Forms;
using AppResource = Ellalia.Mobile.AppXF.Resources.AppResource;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class ActivityStatementViewModel : BaseViewModel<RewardActivityDto>
    {
        private string _accountName, _accountNumber, _dateString;
        private int _bPoints;
        private RewardTransactionDtoBase[] _transactions;
        private RewardTransactionDtoBase _selectedTransaction;

        protected override string VmName { get { return "ActivityStatementViewModel"; } }

        public ActivityStatementViewModel() : base()
        {
            LeftImageHeader = OtherResources.Images.ic_idcard;
        }

        public override void Prepare(RewardActivityDto parameter)
        {
            BPoints = parameter.BPoints;
            AccountName = parameter.AccountName;
            AccountNumber = parameter.AccountNumber;
            // The date is prefixed with the localized date label and a colon, then the
            // ToDatabaseString(true) form of parameter.Date, e.g. the label, ": " and that text.
            DateString = AppResource.Date + ": " + parameter.Date.ToDatabaseString(true);
            Transactions = parameter.Transactions;
        }

        protected override void LanguageChanged(string vmName)
        {
            // Only the header title is localized here, so it is refreshed whenever the language
            // changes.
            HeaderTitle = AppResource.ActivityStatement;
        }

        public string AccountName
        {
            get => _accountName;
            set => SetProperty(ref _accountName, value);
        }
        public string AccountNumber
        {
            get => _accountNumber;
            set => SetProperty(ref _accountNumber, value);
        }
        public string DateString
        {
            get => _dateString;
            set => SetProperty(ref _dateString, value);
        }
        public int BPoints
        {
            get => _bPoints;
            set => SetProperty(ref _bPoints, value);
        }
        public RewardTransactionDtoBase[] Transactions
        {
            get => _transactions;
            set => SetProperty(ref _transactions, value);
        }
        public RewardTransactionDtoBase SelectedTransaction
        {
            get => _selectedTransaction;
            set
            {
                SetProperty(ref _selectedTransaction, value);

                // Setting the selection back to null re-enters this setter; the null check stops
                // it there, so the alert is shown once per tap.
                if (value != null)
                {
                    AlertService.Alert(value.TransactionDescription, null, AppResource.Common_Ok);
                    SelectedTransaction = null;
                }
            }
        }
    }
}
