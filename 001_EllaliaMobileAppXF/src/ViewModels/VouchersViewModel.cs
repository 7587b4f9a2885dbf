/*
 * Drives the voucher wallet screen. The constructor loads the user's merchant credits, sorted by
 * distance to each merchant's nearest outlet, into _defaultWalletList. WalletList holds what the
 * view shows. Search text filters the default list by merchant name, and tapping a card flips it
 * and fetches its credit info. Opening details looks the account up first. Accounts fetched by id
 * are cached in _tempWalletList for reuse. Menu codes open the marketplace page or the map, or
 * clear the search.
 */
using MvvmCross.Commands;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Constants;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Helpers;
using Xamarin.Forms;
using Ellalia.Mobile.AppXF.Enums;
using OtherImages = Ellalia.Mobile.AppXF.OtherResources.Images;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class VouchersViewModel : BaseViewModel, IBaseViewModel
    {
        /// <summary>
        /// Device location last used for distances; set to null when reading it or computing
        /// distances fails.
        /// </summary>
        private GeoPoint _location;
        /// <summary>
        /// Full sorted wallet from the last load; searches filter this list, not the current
        /// WalletList.
        /// </summary>
        private List<MerchantCredit> _defaultWalletList;
        private string _searchBarText;
        private string _emptyResultMessage;

        private bool _isRefreshing;
        private bool _isLoadingWallet;
        private bool _isLoadingCreditExpiry;

        private List<MerchantCredit> _walletList;
        public List<MerchantCredit> WalletList
        {
            get { return _walletList; }
            set
            {
                // The map button is enabled only while there is at least one credit to show, so a
                // null or empty list disables it.
                RightMenuEnabled = value != null && value.Any();
                SetProperty(ref _walletList, value);
            }
        }

        private ICommand _reloadCommand;
        /// <summary>
        /// Each command is created on first read and reused afterwards.
        /// </summary>
        public ICommand FlipCardCommand
        {
            get
            {
                if (_flipCardCommand == null)
                    _flipCardCommand = new MvxCommand<MerchantCredit>(FlipCard);
                return _flipCardCommand;
            }
        }

        private ICommand _flipCardCommand;
        public ICommand GoToDetailsCommand
        {
            get
            {
                if (_goToDetailsCommand == null)
                    _goToDetailsCommand = new MvxCommand<MerchantCredit>(GoToDetails);
                return _goToDetailsCommand;
            }
        }

        private ICommand _goToDetailsCommand;
        public ICommand ReloadCommand
        {
            get
            {
                if (_reloadCommand == null)
                    _reloadCommand = new MvxCommand(Reload);
                return _reloadCommand;
            }
        }

        /// <summary>
        /// Accounts fetched by id, added by FlipCard and ShowMerchantDetails and checked first when
        /// opening details; Reload does not clear it.
        /// </summary>
        private List<MerchantCredit> _tempWalletList = new List<MerchantCredit>();

        protected override string VmName => nameof(VouchersViewModel);

        public VouchersViewModel()
        {
            // InitializeWallet is async void, so the constructor returns before the wallet loads;
            // IsLoadingWallet stays true until then, which also blocks searches.
            InitializeWallet();

            CenterMenuEnabled = true;

            LeftImageHeader = OtherImages.voucher;
            CenterButtonParameter = "middle";
            RightButtonParameter = "right";
        }

        public override Task Initialize()
        {
            return base.Initialize();
        }

        private async void InitializeWallet()
        {
            IsLoadingWallet = true;
            await LoadWalletList();
            IsLoadingWallet = false;
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.Common_eVoucher;
            CenterButtonText = AppResource.Common_Buy.ToUpper();
            RightButtonText = AppResource.Common_Map.ToUpper();
            EmptyResultMessage = AppResource.WalletView_EmptyWallet;
        }

        private async Task ShowMerchantDetails(MerchantCredit merchantCredit)
        {
            // Credits that are null or lack an Id are ignored. The lookup and the navigation both
            // run inside the loading view, and progress is reported as complete only after
            // Navigate returns.
            if (merchantCredit != null && merchantCredit.Id != null)
                await (AlertService.ShowLoading(AppResource.Common_Loading, async progress =>
                {
                    Stopwatch sw = Stopwatch.StartNew();

                    MerchantCredit merchant = null;

                    //// search to temp list first
                    merchant = _tempWalletList.FirstOrDefault(p => p.Id == merchantCredit.Id);

                    //// search failed in temp, search api
                    if (merchant == null)
                    {
                        MerchantCredit account = await MerchantCreditService.GetMerchantAccount(merchantCredit.Id);

                        if (account == null)
                        {
                            // search failed in api
                            merchant = merchantCredit;
                        }
                        else
                        {
                            merchant = account;
                            // Only accounts returned by the API are cached, so a null result is
                            // tried again on the next tap.
                            _tempWalletList.Add(merchant);
                        }
                    }

                    sw.Stop();
                    // If the lookup took 120 ms, the delay is 500 - 120 = 380 ms, so the loading
                    // view stays up about half a second; at 500 ms or more there is no delay.
                    long ms = sw.ElapsedMilliseconds;
                    // small wait, to make the loading visible for better UX
                    if (ms < 500)
                        await Task.Delay(500 - (int)ms);

                    await NavigationService.Navigate<VoucherDetailsViewModel, MerchantCredit>(merchant);

                    progress.Report(1);
                }));
        }

        public override void MainMenuButtonPressed(string code)
        {
            // 'browse' and 'middle' both open the marketplace page with the auth token as the _d
            // query value; 'middle' is the CenterButtonParameter set in the constructor.
            switch (code)
            {
                case "browse":
                case "middle":
                    string url = UrlConstants.MarketplaceeVoucherUrl + "/?_d=" + UserService.GetAuthToken();
                    ViewHelper.RaiseShowUrl(url);
                    break;

                case "right":
                    DirectoryListParams param = new DirectoryListParams { MapPinTypes = MapPinTypes.Voucher };
                    // The map gets a copy of the list currently shown, which may be filtered,
                    // along with the voucher pin type.
                    NavigationService.Navigate<DirectoriesMapViewModel, DirectoriesMapParams>(new DirectoriesMapParams { ListParams = param, MerchantCredits = _walletList.ToList() });
                    break;

                case "clear":
                    // Setting the text to null runs SearchCommandPressed, which restores the full
                    // list unless a load is in progress.
                    SearchBarText = null;
                    break;

                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        public async Task LoadWalletList()
        {
            // If the fetch throws, products keeps this fresh instance and the code below runs on
            // it.
            WalletProducts products = new WalletProducts();

            try
            {
                products = await MerchantCreditService.GetMyMerchantCredits();
            }
            catch (Exception e)
            {
                HandleException(e, AppResource.Error_Unauthorized);
            }

            if (products != null)
            {
                if (products.MerchantCredits.Any())
                {
                    try
                    {
                        // Any exception while reading the location or computing distances is
                        // written to debug output and clears _location; the list is still
                        // published below.
                        _location = LocationService.GetLocation();

                        if (_location != null)
                        {
                            foreach (MerchantCredit merchant in products.MerchantCredits)
                            {
                                // Outlet distances are in kilometres, as ViewHelper.GetDistance
                                // returns them for 'K'; a merchant's Distance is its nearest outlet.
                                foreach (OutletLocation outlet in merchant.OutletLocations ?? new List<OutletLocation>())
                                {
                                    outlet.Distance = ViewHelper.GetDistance(outlet.Lat, outlet.Lon, _location.Latitude, _location.Longitude, 'K');
                                }
                                // Outlets at 2.5 km and 0.8 km give the merchant a Distance of
                                // 0.8.
                                if (merchant.OutletLocations?.Count > 0)
                                    merchant.Distance = merchant.OutletLocations.Min(x => x.Distance);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _location = null;
                        Debug.WriteLine(e.Message);
                    }
                }

                // OrderBy is stable, so merchants with equal Distance keep their server order.
                // WalletList receives this same instance until a search assigns a new list.
                _defaultWalletList = new List<MerchantCredit>(products.MerchantCredits.OrderBy(x => x.Distance));
                WalletList = _defaultWalletList;
            }
        }

        private void SearchQueryText(string query)
        {
            var filterList = new List<MerchantCredit>();
            // Nothing happens when the default list is empty. Matching is a case-insensitive
            // substring test, so "caf" matches "Corner Cafe". When nothing matches, WalletList
            // becomes null, which also disables the map button.
            if (_defaultWalletList.Any())
            {
                filterList = _defaultWalletList.Where(p => p.MerchantName.ToLower().Contains(query.ToLower())).ToList();

                if (filterList?.Count > 0)
                    WalletList = filterList;
                else
                    WalletList = null;
            }
        }

        public string SearchBarText
        {
            get => _searchBarText;
            set
            {
                SetProperty(ref _searchBarText, value);
                // Each change to the text runs the search at once, so the list filters as each
                // character is typed.
                SearchCommandPressed(value);
            }
        }

        public void SearchCommandPressed(string query)
        {
            // Searches are ignored while a load or refresh runs, or when nothing is loaded to
            // filter.
            if (IsLoadingWallet || IsRefreshing || _defaultWalletList == null || _defaultWalletList.Count == 0)
                return;

            if (string.IsNullOrWhiteSpace(query))
            {
                // Blank or whitespace text shows a copy of the full default list.
                WalletList = _defaultWalletList.ToList();
            }
            else
            {
                SearchQueryText(query);
            }
        }

        public string EmptyResultMessage
        {
            get => _emptyResultMessage; set => SetProperty(ref _emptyResultMessage, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing; set => SetProperty(ref _isRefreshing, value);
        }

        public bool IsLoadingWallet
        {
            get => _isLoadingWallet; set => SetProperty(ref _isLoadingWallet, value);
        }

        public bool IsLoadingCreditExpiry
        {
            get => _isLoadingCreditExpiry; set => SetProperty(ref _isLoadingCreditExpiry, value);
        }

        /// <summary>
        /// Flips the card at once, then fetches credit info only while it is missing; after a
        /// failed fetch CreditInfo stays null, so the next flip tries again.
        /// </summary>
        private async void FlipCard(MerchantCredit merchantCredit)
        {
            IsLoadingCreditExpiry = true;

            merchantCredit.IsFlipped = !merchantCredit.IsFlipped;

            if (merchantCredit.CreditInfo == null)
            {
                MerchantCredit merchant = null;
                try
                {
                    merchant = await MerchantCreditService.GetMerchantAccount(merchantCredit.Id);
                }
                catch (Exception e)
                {
                    HandleException(e, AppResource.Error_Other);
                }

                // cache value in temp wallet list
                if (merchant != null && !_tempWalletList.Contains(merchant))
                    _tempWalletList.Add(merchant);

                // The tapped credit takes only the fetched CreditInfo; the full account goes to
                // the cache that ShowMerchantDetails checks first.
                merchantCredit.CreditInfo = merchant?.CreditInfo;
            }

            // One flag serves every card; each flip sets it and clears it when that flip's work
            // ends.
            IsLoadingCreditExpiry = false;
        }

        private async void GoToDetails(MerchantCredit merchantCredit)
        {
            if (merchantCredit == null) return;
            await ShowMerchantDetails(merchantCredit);
        }

        private async void Reload()
        {
            // IsRefreshing stays true for the whole reload, so search input is ignored until
            // LoadWalletList finishes; the old search text is not reapplied to the new list.
            IsRefreshing = true;
            await LoadWalletList();
            IsRefreshing = false;
        }
    }
}
