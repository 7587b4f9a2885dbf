using System.Collections.Generic;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// The member's eVouchers. MerchantCredits is never null, even when the reply sends null.
    /// </summary>
    public class WalletProducts
    {
        private List<MerchantCredit> _merchantCredits = new List<MerchantCredit>();

        public List<MerchantCredit> MerchantCredits
        {
            get => _merchantCredits;
            set => _merchantCredits = value ?? new List<MerchantCredit>();
        }
    }
}
