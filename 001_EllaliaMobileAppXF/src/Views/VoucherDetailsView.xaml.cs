/*
 * Opens a full-screen photo browser for a voucher image each time the bound view model raises a
 * change of its trigger property. The browser is kept between triggers and is rebuilt only when
 * the image URL or the merchant name differs from the one it was built with.
 */
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.ViewModels;
using Stormlion.PhotoBrowser;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Views
{
    public partial class VoucherDetailsView : BaseContentView
    {
        private VoucherDetailsViewModel _vm = null;
        /// <summary>
        /// Holds one photo, whose URL and title are compared with the view model on each trigger.
        /// </summary>
        private PhotoBrowser photoBrowser = null;

        public VoucherDetailsView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is VoucherDetailsViewModel vm)
            {
                // Unsubscribing from the view model bound before keeps one handler, whether the
                // same view model is bound again or another one.
                if (_vm != null) _vm.PropertyChanged -= _vm_PropertyChanged;
                _vm = vm;
                _vm.PropertyChanged += _vm_PropertyChanged;
            }
        }

        private void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the trigger's name is checked and its value is never read, so any change raised
            // for it opens the browser.
            if (e.PropertyName == nameof(VoucherDetailsViewModel.DisplayPhotoBrowserTrigger))
            {
                // On the first trigger photoBrowser is null, so the null-conditional URL is null
                // and differs from this non-blank URL. The browser is therefore built before
                // photoBrowser.Photos is read unguarded.
                if (!string.IsNullOrWhiteSpace(_vm.VoucherImageUrl))
                {
                    // The browser is built again when the image URL or merchant name has changed
                    // since it was built.
                    if (photoBrowser?.Photos[0].URL != _vm.VoucherImageUrl || photoBrowser.Photos[0].Title != _vm.CurrentMerchantCredit.MerchantName)
                    {
                        // Sharing is disabled and the grid view is on for the single photo.
                        photoBrowser = new PhotoBrowser
                        {
                            Photos = new List<Photo>()
                            {
                                new Photo
                                {
                                    URL = _vm.VoucherImageUrl,
                                    Title = _vm.CurrentMerchantCredit.MerchantName
                                }
                            },
                            ActionButtonPressed = null,
                            EnableGrid = true
                        };
                    }

                    // Shows the kept or newly built browser; a trigger with an unchanged URL and
                    // merchant name reuses the same instance.
                    photoBrowser.Show();
                }
            }
        }
    }
}
