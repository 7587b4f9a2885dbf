/*
 * Base for the pages below. It loads its own XAML, then picks a bottom-navigation control template
 * from the count that each subclass reports. The template is chosen once, in this constructor,
 * before the subclass constructor runs its own InitializeComponent.
 */
using Ellalia.Mobile.AppXF.Templates;
using SlideOverKit;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Pages
{
    public abstract partial class BaseContentPage : MenuContainerPage
    {
        /// <summary>
        /// Read during the base constructor, so overrides must not rely on anything the subclass
        /// constructor sets.
        /// </summary>
        protected abstract int BottomNavCount { get; }

        public BaseContentPage()
        {
            this.InitializeComponent();
            this.SetBottomPageTemplate();
        }

        private void SetBottomPageTemplate()
        {
            // Counts 0 to 3 each map to a template; any other value, such as -1, leaves
            // ControlTemplate unchanged.
            switch (this.BottomNavCount)
            {
                case 0:
                    this.ControlTemplate = new ControlTemplate(typeof(OneButtonNavigationHeaderlessTemplate));
                    break;

                case 1:
                    this.ControlTemplate = new ControlTemplate(typeof(OneButtonNavigationTemplate));
                    break;

                case 2:
                    this.ControlTemplate = new ControlTemplate(typeof(TwoButtonNavigationTemplate));
                    break;

                case 3:
                    this.ControlTemplate = new ControlTemplate(typeof(ThreeButtonNavigationTemplate));
                    break;
            }
        }
    }
}
