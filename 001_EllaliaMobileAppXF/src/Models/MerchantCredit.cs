/*
 * Models a merchant eVoucher together with the nested credit details, contact and image types that
 * JSON fills, while the JsonIgnore members are worked out or toggled by the app. Bindings are not
 * told when any other property changes after the card is shown.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A merchant's eVoucher credit held by the member. IsFlipped and CreditInfo notify, because
    /// the card changes in place when it is flipped and its credit details arrive.
    /// </summary>
    public class MerchantCredit : INotifyPropertyChanged
    {
        private bool _isFlipped;
        private CreditInfo _creditInfo;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }

        public string MerchantName { get; set; }

        public string ShortDescription { get; set; }

        public string FullDescription { get; set; }

        public string WebsiteUrl { get; set; }

        public string ProductUrl { get; set; }

        /// <summary>
        /// Starts empty, so a credit whose reply lists no outlets can still be enumerated.
        /// </summary>
        public List<OutletLocation> OutletLocations { get; set; } = new List<OutletLocation>();

        public decimal CreditBalance { get; set; }

        public decimal MaximumCredit { get; set; }

        public MerchantImage Image { get; set; }

        /// <summary>
        /// Unlike OutletLocations, this has no default and stays null when the reply omits it.
        /// </summary>
        public List<MerchantImage> Images { get; set; }

        public MerchantContact MerchantContact { get; set; }

        public CreditInfo CreditInfo
        {
            get => _creditInfo;
            // Raises PropertyChanged on every set, even when the same value is assigned again.
            set { _creditInfo = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Kilometres to the nearest outlet, worked out by the app.
        /// </summary>
        [JsonIgnore]
        public double Distance { get; set; }

        [JsonIgnore]
        public bool IsFlipped
        {
            get => _isFlipped;
            set { _isFlipped = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, e.g. "IsFlipped", so the setters
        /// pass no argument.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Assigned as a whole through MerchantCredit.CreditInfo; changing its own properties raises no
    /// notification.
    /// </summary>
    public class CreditInfo
    {
        public List<CreditCondition> CreditConditions { get; set; }

        public decimal CurrentBalance { get; set; }

        public decimal MaximumBalance { get; set; }

        public string CurrentBalanceFormatted { get; set; }
    }

    public class CreditCondition
    {
        public string ConditionHeading { get; set; }

        public string Condition { get; set; }
    }

    public class MerchantImage
    {
        public string FullSizeImageUrl { get; set; }
    }

    public class MerchantContact
    {
        public string ContactName { get; set; }

        public string ContactNumber { get; set; }

        public string Email { get; set; }
    }
}
