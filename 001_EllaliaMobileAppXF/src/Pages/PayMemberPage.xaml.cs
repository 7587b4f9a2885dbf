/*
 * Runs a QR-only barcode scanner while the page is visible. The scanner options allow just one
 * format. Scanning starts after the base appearing logic and stops before the base disappearing
 * logic, so it does not continue while the page is off screen.
 */
using ZXing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Pages
{
    public partial class PayMemberPage : BaseContentPage
    {
        public PayMemberPage()
        {
            InitializeComponent();

            barcodeScannerView.Options = new ZXing.Mobile.MobileBarcodeScanningOptions
            {
                PossibleFormats = new System.Collections.Generic.List<ZXing.BarcodeFormat> { ZXing.BarcodeFormat.QR_CODE }
            };
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();
            barcodeScannerView.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            barcodeScannerView.IsScanning = false;
            base.OnDisappearing();
        }

        protected override int BottomNavCount
            => 2;
    }
}
