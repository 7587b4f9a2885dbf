/*
 * MvvmCross message that carries the VELLELORCountry chosen by the sender, set once in the
 * constructor.
 */
using MvvmCross.Plugin.Messenger;

namespace Ellalia.Mobile.AppXF.Models
{
    public class CountryMessage : MvxMessage
    {
        public CountryMessage(object sender, VELLELORCountry vellelorCountry) : base(sender)
        {
            SelectedCountry = vellelorCountry;
        }

        public VELLELORCountry SelectedCountry { get; private set; }
    }

}
