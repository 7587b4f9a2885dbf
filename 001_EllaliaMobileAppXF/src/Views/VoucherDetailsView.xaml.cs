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
                _vm = vm;
                // Unlike the other views, there is no unsubscribe first, so binding the same view
                // model again runs this handler twice per change.
                _vm.PropertyChanged += _vm_PropertyChanged;
            }
        }

        private void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The trigger property's value is never read; any change notification for it opens the
            // viewer.
            if (e.PropertyName == nameof(VoucherDetailsViewModel.DisplayPhotoBrowserTrigger))
            {
                if (!string.IsNullOrWhiteSpace(_vm.VoucherImageUrl))
                {
                    // The browser is built once with the first image URL and merchant name; later
                    // changes to either are not picked up.
                    if (photoBrowser == null)
                    {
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

                    photoBrowser.Show();
                }
            }
        }
    }
}
