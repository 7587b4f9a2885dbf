/*
 * Puts directory listings or voucher outlets on a map. Prepare stores the passed
 * DirectoriesMapParams and builds the pin list on a background task; the pin kind in
 * ListParams.MapPinTypes decides whether pins come from
 * DirectoryService.PreselectedDirectoryListings or from each merchant credit's outlet locations. A
 * tapped pin's reference id is matched first against merchant credits, opening voucher details,
 * and then against the directory listings, opening listing details.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    /// <summary>
    /// Navigation payload: the search parameters that also set the pin kind, plus the listings and
    /// merchant credits a tapped pin is matched against.
    /// </summary>
    public class DirectoriesMapParams
    {
        public DirectoryListParams ListParams { get; set; }
        public List<DirectoryListing> DirectoryListings { get; set; }
        public List<MerchantCredit> MerchantCredits { get; set; }
    }

    public class DirectoriesMapViewModel : BaseViewModel<DirectoriesMapParams>, IBaseViewModel
    {
        #region Fields
        private DirectoriesMapParams _directoryParams;
        private ObservableCollection<MapPin> _pinList;
        #endregion

        protected override string VmName { get { return "DirectoriesMapViewModel"; } }

        public DirectoriesMapViewModel() : base()
        {
            LeftImageHeader = Images.map;
        }

        protected override void LanguageChanged(string vmName)
        {
            RightButtonText = AppResource.Common_List.ToUpper();
            HeaderTitle = AppResource.MapView_BannerTitle;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
        }

        public override void Prepare(DirectoriesMapParams parameter)
        {
            _directoryParams = parameter;
            // The pins are built off the calling thread, so Prepare returns before PinList is set;
            // the view only sees pins once the PinList change notification fires.
            Task.Factory.StartNew(UpdateListings);
        }

        public override void MainMenuButtonPressed(string code)
        {
            // The "list" code is consumed here and never reaches the base handler.
            if (code == "list")
            {
                return;
            }

            base.MainMenuButtonPressed(code);
        }

        private void UpdateListings()
        {
            List<MapPin> pinList = new List<MapPin>();
            // The listing kind does no work, so it ends with an empty pin list.
            switch (_directoryParams.ListParams.MapPinTypes)
            {
                case MapPinTypes.Directory:
                    try
                    {
                        // Directory pins come from the service's preselected listings, not from
                        // DirectoryListings in the params; entries without an account name are
                        // skipped and the distance text is parsed to a number.
                        pinList = DirectoryService.PreselectedDirectoryListings
                        .Where(x => x.AccountName != null)
                        .Select(x => new MapPin
                        {
                            Label = x.AccountName,
                            Address = x.Description,
                            ReferenceId = x.ReferenceId,
                            Position = new Position(x.Latitude, x.Longitude),
                            Distance = ParseAsDouble(x.Distance),
                            PinType = MapPinTypes.Directory,
                            ShowCallout = true
                        }).ToList();
                    }
                    catch (Exception ex)
                    {
                        // A failure while building directory pins is alerted, and the map then
                        // shows an empty pin list.
                        HandleException(ex, AppResource.Error_Other, error => AlertService.Alert(error));
                    }
                    break;
                case MapPinTypes.Listing:
                    break;
                case MapPinTypes.Voucher:
                    // With no merchant credits the method returns before PinList is assigned, so
                    // the earlier pin list stays in place.
                    if (_directoryParams.MerchantCredits == null) return;
                    foreach (MerchantCredit merchant in _directoryParams.MerchantCredits)
                    {
                        // Each outlet becomes its own pin sharing the merchant's name, description
                        // and id, so several pins can carry the same reference id.
                        pinList.AddRange(merchant.OutletLocations.Select(x => new MapPin
                        {
                            Label = merchant.MerchantName,
                            Address = merchant.ShortDescription,
                            ReferenceId = merchant.Id,
                            Position = new Position(x.Lat, x.Lon),
                            Distance = x.Distance,
                            PinType = MapPinTypes.Voucher,
                            ShowCallout = true
                        }));
                    }
                    break;
            }
            // Pins with a zero latitude or zero longitude are dropped, e.g. a position of (0,
            // 151.2) is not shown.
            PinList = new ObservableCollection<MapPin>(pinList.Where(x => x.Position.Longitude != 0 && x.Position.Latitude != 0));
        }

        /// <summary>
        /// Text that does not parse as a double yields 0; parsing uses the current culture.
        /// </summary>
        private double ParseAsDouble(string value)
        {
            Double.TryParse(value, out var result);
            return result;
        }

        public async void ShowMerchantCredit(MerchantCredit merchantCredit)
        {
            // The merchant account is fetched by id under a loading indicator; a null result falls
            // back to the passed credit, and progress is reported complete after navigation.
            await AlertService.ShowLoading(AppResource.Common_Loading, async (progress) =>
            {
                var merchant = await MerchantCreditService.GetMerchantAccount(merchantCredit.Id);
                if (merchant == null)
                    merchant = merchantCredit;
                await NavigationService.Navigate<VoucherDetailsViewModel, MerchantCredit>(merchant);
                progress.Report(1);
            });
        }

        public async void GoToDirectoryDetailsPage(string mapReferenceId)
        {
            // A voucher pin carries its merchant's id and opens the voucher details.
            var merchantCredit = _directoryParams.MerchantCredits?.FirstOrDefault(x => x.Id == mapReferenceId);
            if (merchantCredit != null)
            {
                ShowMerchantCredit(merchantCredit);
                return;
            }
            if (_directoryParams.DirectoryListings == null) return;
            var listing = _directoryParams.DirectoryListings.FirstOrDefault(x => x.ReferenceId == mapReferenceId);
            // A listing whose account number is "RefineSearch" opens no details page.
            if (listing != null && listing.AccountNumber != "RefineSearch")
            {
                await NavigationService.Navigate<DirectoryDetailViewModel, DirectoryDetailsParams>(new DirectoryDetailsParams
                {
                    DirectoryListParam = _directoryParams.ListParams,
                    DirectoryListing = listing,
                });
            }
        }
        #region Attributes
        public ObservableCollection<MapPin> PinList
        {
            get => _pinList;
            set => SetProperty(ref _pinList, value);
        }
        #endregion
    }
}
