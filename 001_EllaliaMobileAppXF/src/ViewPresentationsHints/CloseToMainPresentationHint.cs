/*
 * An MvvmCross presentation hint that carries three settable flags and passes null to its base
 * constructor.
 */
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.ViewPresentationsHints
{
    public class CloseToMainPresentationHint : MvxPresentationHint
    {
        public bool CloseToMain { get; set; }
        public bool FromTimeout { get; set; }
        public bool FromSocial { get; set; }

        public CloseToMainPresentationHint() : base(null)
        {
        }
    }
}
