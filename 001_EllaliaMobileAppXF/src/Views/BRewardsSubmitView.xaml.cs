/*
 * Runs field validation when an entry on this form loses focus. The unfocused entry's Tag picks
 * which validation method on the bound BRewardsSubmitViewModel runs, so each XAML entry must carry
 * a tag matching one of the cases.
 */
namespace Ellalia.Mobile.AppXF.Views
{
    using Ellalia.Mobile.AppXF.Controls;
    using Ellalia.Mobile.AppXF.ViewModels;
    using System;

    public partial class BRewardsSubmitView : BaseContentView
    {
        /// <summary>
        /// Cached cast of BindingContext, so the cast is repeated only when the bound object
        /// changes.
        /// </summary>
        private BRewardsSubmitViewModel bindingVm = null;

        public BRewardsSubmitView()
        {
            InitializeComponent();
        }

        private void FloatingEntry_Unfocused(object sender, EventArgs e)
        {
            // This compares object references, so the cache is refreshed as soon as a different
            // object is bound.
            if (bindingVm != BindingContext)
                bindingVm = BindingContext as BRewardsSubmitViewModel;

            FloatingEntryLabel entry = sender as FloatingEntryLabel;
            if (entry == null) return;

            string entryTag = entry.Tag;
            // A tag that matches no case, including a null tag, triggers no validation.
            switch (entryTag)
            {
                case "email":
                    bindingVm.ValidateTheirEmail();
                    break;

                case "suburb":
                    bindingVm.ValidateTheirSuburbAddress();
                    break;

                case "phone":
                    bindingVm.ValidateTheirPhoneNumber();
                    break;

                case "surname":
                    bindingVm.ValidateTheirSurname();
                    break;

                case "firstName":
                    bindingVm.ValidateTheirFirstname();
                    break;

                case "businessName":
                    bindingVm.ValidateTheirBusinessname();
                    break;
            }
        }
    }
}
