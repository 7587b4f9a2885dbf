/*
 * Runs the pay-by-scan screen. A ZXing result bound to Result is turned into a payment
 * confirmation, and manual entry is offered as the other way to pay. IsAnalyzing is the switch
 * shared by the screen events and the handlers: it is turned off before each navigation away and
 * turned on again every time the screen appears. Camera permission is checked once the view is
 * created, and a refusal offers manual entry instead. LanguageChanged sets the header and a right
 * button whose parameter, manualSale, MainMenuButtonPressed routes to manual entry.
 */
using MvvmCross.Commands;
using System;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.OtherResources;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class PayMemberViewModel : BaseViewModel
    {
        protected override string VmName => "PayMemberViewModel";

        public IMvxCommand ScanCommand { get; protected set; }
        public bool IsAnalyzing { get => _isAnalyzing; set => SetProperty(ref _isAnalyzing, value); }
        public string ScanInstruction => AppResource.PayScan_QuickHelp;
        /// <summary>
        /// Holds the last code result set on this view model; ScanCommandMethod reads its text.
        /// </summary>
        public ZXing.Result Result { get => _result; set => SetProperty(ref _result, value); }

        private bool _isAnalyzing;
        private ZXing.Result _result;


        /// <summary>
        /// Scanning is turned on before the camera permission is known.
        /// </summary>
        public PayMemberViewModel()
        {
            ScanCommand = new MvxCommand(ScanCommandMethod);
            IsAnalyzing = true;
        }

        /// <summary>
        /// The permission check is fire-and-forget. It runs once the scanner screen exists, so the
        /// permission answer reaches that screen.
        /// </summary>
        public override void ViewCreated()
        {
            base.ViewCreated();
            CheckPermission();
        }

        /// <summary>
        /// A read code or manual entry switches analysis off, so it is switched on again each time
        /// the scanner screen comes back.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            IsAnalyzing = true;
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.PayScan_BannerTitle;
            LeftImageHeader = Images.bag;

            RightButtonText = AppResource.PayScan_Sell_ManualEntry.ToUpper();
            // MainMenuButtonPressed matches this code to open manual entry.
            RightButtonParameter = "manualSale";
            RightMenuEnabled = true;
        }

        public override void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "manualSale":
                    GoToManualEntry();
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        /// <summary>
        /// Declared async void, so callers do not wait for it and its exceptions are not returned
        /// to them. When permission is already granted, no request or dialog appears. Only a
        /// refused request shows the dialog, and choosing Cancel leaves the user on the scanner.
        /// </summary>
        private async void CheckPermission()
        {
            bool showCameraError = false;

            if (!PermissionService.IsCameraAuthorized)
            {
                showCameraError = !await PermissionService.RequestCameraPermission();
            }

            if (showCameraError)
            {
                string textAccessHeading = AppResource.Camera_AccessHeading;
                string textAccessMessage = AppResource.Camera_AccessMessage;
                string textOk = AppResource.Common_Ok;
                string textCancel = AppResource.Common_Cancel;

                bool confirmAccess = await AlertService.ConfirmAsync(textAccessMessage, textAccessHeading, textOk, textCancel);

                if (confirmAccess)
                {
                    GoToManualEntry();
                }
            }
        }

        public async void GoToManualEntry()
        {
            // Analysis is stopped first so that no code is read while leaving for the manual form.
            IsAnalyzing = false;
            await NavigationService.Navigate<PayManualEntryViewModel>();
        }

        public async void ScanCommandMethod()
        {
            // Stopping analysis first stops new reads while leaving; ViewAppearing turns it back
            // on.
            IsAnalyzing = false;
            ZXing.Result result = Result;
            string resultStr = result.Text;
            // The scanned text is passed whole to the ConfirmPaymentParams constructor.
            ConfirmPaymentParams confirmParams = new ConfirmPaymentParams(resultStr);
            await NavigationService.Navigate<PaymentConfirmViewModel, ConfirmPaymentParams>(confirmParams);
        }
    }
}
