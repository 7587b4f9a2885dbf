/*
 * Loads and shows an account summary from UserService. Initialize fires GetAccountDetails without
 * awaiting it, so the screen appears first and the properties fill in as the account and then the
 * dashboard arrive. Account data supplies the name, user name, grouped number and a first funds
 * figure. The dashboard, when present, overrides funds and adds the credit limit and points.
 */
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Resources;
using System;
using System.Threading.Tasks;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class AccountDetailViewModel : BaseViewModel
    {
        string _accountName;
        string _username;
        string _accountNumber;
        string _availableFunds;
        string _creditLimit;
        decimal _points;
        bool _showPoints;

        protected override string VmName => "AccountDetailViewModel";

        public AccountDetailViewModel()
        {
            LeftImageHeader = OtherResources.Images.ic_idcard;
        }

        public override async Task Initialize()
        {
            // Not awaited, so Initialize completes before the account data has loaded.
            GetAccountDetails();
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.AccountDetails_BannerTitle;
        }

        private async void GetAccountDetails()
        {
            var account = await UserService.GetAccount(false);

            if (account != null)
            {
                AccountName = account.AccountName?.ToUpper();
                Username = account.DisplayName;
                // Pieces from SplitGroupsOf(4) are joined by single spaces. A null account number
                // yields an empty string rather than an exception.
                AccountNumber = string.Join(" ", account?.AccountNumber?.SplitGroupsOf(4) ?? Array.Empty<string>());
                // This is a provisional value from the account balance. It is replaced by the
                // dashboard's preformatted Balance if the dashboard call returns non-null.
                AvailableFunds = ViewHelper.FormatTradeCurrency(account.Balance, true, "", "");

                var dashboard = await UserService.GetDashboard();

                if (dashboard != null)
                {
                    AvailableFunds = dashboard.Balance;
                    CreditLimit = dashboard.CreditLimit;
                    // Points visibility and value come only from the dashboard. They stay
                    // unchanged when the dashboard is null.
                    ShowPoints = dashboard.BPointsEnabled;
                    Points = dashboard.BPoints;
                }
            }
            else
            {
                // Only the text fields are cleared here. Points and ShowPoints keep whatever they
                // held before.
                AccountName = "";
                Username = "";
                AccountNumber = "";
                AvailableFunds = "";
                CreditLimit = "";
            }
        }

        public string AccountName
        {
            get => _accountName;
            set => SetProperty(ref _accountName, value);
        }

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public string AccountNumber
        {
            get => _accountNumber;
            set => SetProperty(ref _accountNumber, value);
        }

        public string AvailableFunds
        {
            get => _availableFunds;
            set => SetProperty(ref _availableFunds, value);
        }

        public string CreditLimit
        {
            get => _creditLimit;
            set => SetProperty(ref _creditLimit, value);
        }

        public decimal Points
        {
            get => _points;
            set => SetProperty(ref _points, value);
        }

        public bool ShowPoints
        {
            get => _showPoints;
            set => SetProperty(ref _showPoints, value);
        }
    }
}
