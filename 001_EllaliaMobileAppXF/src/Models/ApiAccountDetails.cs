/*
 * Account details with every field typed as string, including Balance, CreditLimit, SaleLimit and
 * the ProcessSale and PayMember flags. Account declares these as decimal, nullable decimal and
 * bool, so the values here arrive as text and must be parsed before they can be used as numbers or
 * flags.
 */
namespace Ellalia.Mobile.AppXF.Models
{
    public class ApiAccountDetails
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string AccountName { get; set; }

        public string AccountNumber { get; set; }

        public string Balance { get; set; }

        public string CreditLimit { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public string CardNumber { get; set; }

        public string CardLine1 { get; set; }

        public string CardLine2 { get; set; }

        public string ProcessSale { get; set; }

        public string PayMember { get; set; }

        public string SaleLimit { get; set; }

        public string CardStatus { get; set; }

        public string AccountStatus { get; set; }

        public string CurrencyTradeSymbol { get; set; }

        public string CurrencyCode { get; set; }
    }
}
