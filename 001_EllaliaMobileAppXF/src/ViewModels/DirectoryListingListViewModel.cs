/*
 * Loads and shows directory listings for the parameters handed to Prepare. Prepare stores them and
 * starts UpdateDirectory without awaiting it. UpdateDirectory picks one query, and BuildListing
 * then computes distances, sorts the listings and publishes them to DirectoryListingsList and
 * DirectoryService.PreselectedDirectoryListings. UpdateDirectory sets _location and
 * DirectoryService.UseSearchOrigin before BuildListing reads them. Setting
 * SelectedDirectoryListing opens the detail screen, and the map button and ReloadCommand reuse the
 * stored parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross.Commands;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class DirectoryListingListViewModel : BaseViewModel<DirectoryListParams>, IBaseViewModel
    {
        private DirectoryListParams _directoryListParams;
        private GeoPoint _location;
        private ICommand _listingSelectedCommand;
        private ICommand _reloadCommand;
        private string _emptyResultMessage;
        private string _directoryProgressLabel;
        /// <summary>
        /// Starts true and is set false when a load ends, on every path of UpdateDirectory,
        /// including the missing-location return and a caught exception.
        /// </summary>
        private bool _loadedListings = true;
        private bool _isRefreshing;
        private DirectoryListing _selectedDirectoryListing;
        private List<DirectoryListing> _directoryListingsList;

        protected override string VmName => "DirectoryListingListViewModel";

        public override async Task Initialize()
        {
            await base.Initialize();
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = Resources.AppResource.DirectoryList_BannerTitle;
            DirectoryProgressLabel = Resources.AppResource.DirectoryList_DirectoryProgress;
            RightButtonText = Resources.AppResource.Common_Map.ToUpper();
            RightButtonParameter = "showMap";
        }

        public override void Prepare()
        {
        }

        /// <summary>
        /// The header prefers SearchDisplayText and falls back to SearchWhatText. Because
        /// UpdateDirectory is not awaited, Prepare returns before the listings arrive through the
        /// property setters.
        /// </summary>
        public override void Prepare(DirectoryListParams parameter)
        {
            _directoryListParams = parameter;
            var bannerText = parameter.SearchDisplayText ?? parameter.SearchWhatText;
            HeaderTitle = bannerText;
            LeftImageHeader = _directoryListParams.BannerImageName;
            UpdateDirectory();
        }

        /// <summary>
        /// StartNew with an async lambda yields a Task&lt;Task&gt;. Unwrap returns a task that
        /// completes only when the inner load finishes, and Reload awaits that task.
        /// </summary>
        private Task UpdateDirectory()
        {
            return Task.Factory.StartNew(async () =>
            {
                var listings = new List<DirectoryListing>();
                _location = LocationService.GetLocation();
                // Reset on every load, so BuildListing measures from the device position unless
                // the typed-place branch below sets it true.
                DirectoryService.UseSearchOrigin = false;
                try
                {
                    // Branch order decides the query: ShowFavourites wins over SearchWhereText,
                    // which wins over the device location.
                    if (_directoryListParams.ShowFavourites)
                        listings = await DirectoryService.GetFavouriteDirectoryListings() ?? new List<DirectoryListing>();
                    else if (!string.IsNullOrEmpty(_directoryListParams.SearchWhereText))
                    {
                        DirectoryService.UseSearchOrigin = true;
                        var category = new Category { SearchString = _directoryListParams.SearchWhatText, CategoryId = _directoryListParams.CategoryId };
                        listings = await DirectoryService.GetDirectoryListings(CountryService.SearchCountry?.Name, category, 
                                                                               LanguageService.MyLanguage, _directoryListParams.SearchWhereText);
                    }
                    else
                    {
                        // With no typed place and no location, the location error becomes the
                        // message, and the return skips BuildListing and the empty-result
                        // assignment at the end.
                        if (_location == null)
                        {
                            LoadedListings = false;
                            EmptyResultMessage = Resources.AppResource.Error_LocationNotEnabled;
                            return;
                        }
                        var category = new Category { SearchString = _directoryListParams.SearchWhatText, CategoryId = _directoryListParams.CategoryId };
                        listings = await DirectoryService.GetDirectoryListings(category, LanguageService.MyLanguage, _location, 200);
                    }

                    BuildListing(listings);
                }
                catch (Exception e)
                {
                    // An exception from a query leaves listings as the empty list created above,
                    // so the empty-result message is still set below and DirectoryListingsList
                    // keeps its previous value.
                    Debug.WriteLine(e.Message);
                }

                LoadedListings = false;
                // For example, favourites returning 0 listings give
                // DirectoryListing_EmptyFavourites, a search returning 0 gives
                // DirectoryListing_EmptyDirectory, and 3 listings give string.Empty.
                EmptyResultMessage = listings.Count < 1
                                         ? _directoryListParams.ShowFavourites
                                               ? Resources.AppResource.DirectoryListing_EmptyFavourites
                                               : Resources.AppResource.DirectoryListing_EmptyDirectory
                                         : string.Empty;
            }).Unwrap();
        }

        /// <summary>
        /// Changes each listing in place: its distance type, a fresh Category and its distance from
        /// origin. It then filters, sorts and publishes the list, and treats a null argument as an
        /// empty list.
        /// </summary>
        private void BuildListing(List<DirectoryListing> listings)
        {
            // A copy of the device position, or a new GeoPoint without one. With UseSearchOrigin
            // set, its coordinates come from the search origin, so the device position stays.
            var origin = _location != null ? new GeoPoint(_location.Latitude, _location.Longitude) : new GeoPoint();
            if (DirectoryService.UseSearchOrigin)
            {
                // A null SearchOrigin keeps the coordinate already held in origin.
                origin.Latitude = DirectoryService.SearchOrigin?.Latitude ?? origin.Latitude;
                origin.Longitude = DirectoryService.SearchOrigin?.Longitude ?? origin.Longitude;
            }

            if (listings == null) listings = new List<DirectoryListing>();
            foreach (var listing in listings)
            {
                // Entries with AccountNumber "RefineSearch" get no distance, and the published
                // list below drops them.
                if (listing.AccountNumber == "RefineSearch")
                    continue;
                // CalculateDistance takes its listing by ref, and a foreach variable cannot be
                // passed by ref, so a local copy is used. A reassignment made by the call does not
                // replace the element in listings.
                var tempListing = listing;
                listing.DistanceType = UserSettingsService.UserDistanceType;
                listing.Category = new Category();
                ViewHelper.CalculateDistance(ref tempListing, origin);
            }

            // The sort key is the parsed Distance, or 1 when Distance is empty, times 0.7 with a
            // DisplayAdThumbnail and 0.9 without. Distance 10 with a thumbnail scores 7 and
            // distance 8 without scores 7.2, so the thumbnail listing comes first.
            DirectoryListingsList = listings.Where(p => p.AccountNumber != "RefineSearch")
                                            .OrderBy(x => x.AccountNumber == "RefineSearch" ? 0 : (!string.IsNullOrEmpty(x.Distance) ? double.Parse(x.Distance) : 1)
                                                          * ((x.DisplayAdThumbnail != null) ? 0.7 : 0.9)).ToList();
            // The service receives the same list instance that the view binds to.
            DirectoryService.PreselectedDirectoryListings = DirectoryListingsList;

            if (DirectoryListingsList.Count > 0)
            {
                // Only the first listing's DisplayAdImage is touched: a null becomes an empty
                // string and any other value stays.
                var imgSource = DirectoryListingsList.FirstOrDefault().DisplayAdImage;
                DirectoryListingsList.FirstOrDefault().DisplayAdImage = imgSource ?? "";
            }
        }

        public override void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                // "showMap" is the RightButtonParameter set in LanguageChanged; other codes go to
                // the base handler.
                case "showMap":
                    ShowMap();
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        /// <summary>
        /// Navigation passes the entry found by ReferenceId in DirectoryListingsList. Writing null
        /// back to SelectedDirectoryListing re-enters its setter, which calls this method with
        /// null, and the first check returns.
        /// </summary>
        private void SelectListing(DirectoryListing directoryListing)
        {
            if (directoryListing == null)
                return;

            var selectedListing = DirectoryListingsList.FirstOrDefault(x => x.ReferenceId == directoryListing.ReferenceId);

            if (selectedListing != null && selectedListing.AccountNumber != "RefineSearch")
            {
                var directoryParam = new DirectoryDetailsParams
                {
                    DirectoryListParam = _directoryListParams,
                    DirectoryListing = selectedListing
                };

                NavigationService.Navigate<DirectoryDetailViewModel, DirectoryDetailsParams>(directoryParam);
                SelectedDirectoryListing = null;
            }
        }

        public async void ShowMap()
        {
            if (string.IsNullOrWhiteSpace(RightButtonText))
                return;

            // Written onto the stored parameter object, so the change stays in
            // _directoryListParams, which the detail screen also receives.
            _directoryListParams.MapPinTypes = Enums.MapPinTypes.Directory;
            await NavigationService.Navigate<DirectoriesMapViewModel, DirectoriesMapParams>(new DirectoriesMapParams
            {
                DirectoryListings = DirectoryListingsList,
                ListParams = _directoryListParams
            });
        }

        /// <summary>
        /// IsRefreshing stays true until the unwrapped load task completes, including after a
        /// caught exception.
        /// </summary>
        private async void Reload()
        {
            IsRefreshing = true;
            await UpdateDirectory();
            IsRefreshing = false;
        }

        private void UpdateDirectoryListing(DirectoryListing listing)
        {
            var dbListing = DirectoryListingsList.Find(x => x.AccountNumber == listing.AccountNumber);
        }

        /// <summary>
        /// Created on first read and cached, so bindings and the SelectedDirectoryListing setter
        /// share one instance.
        /// </summary>
        public ICommand ListingSelectedCommand => _listingSelectedCommand = _listingSelectedCommand ?? new MvxCommand<DirectoryListing>(SelectListing);

        public ICommand ReloadCommand => _reloadCommand = _reloadCommand ?? new MvxCommand(Reload);

        public string EmptyResultMessage
        {
            get => _emptyResultMessage;
            set
            {
                // The base ErrorMessage mirrors every empty-result message, including string.Empty
                // after a non-empty load.
                ErrorMessage = value;
                SetProperty(ref _emptyResultMessage, value, nameof(EmptyResultMessage));
            }
        }

        public string DirectoryProgressLabel
        {
            get => _directoryProgressLabel;
            set => SetProperty(ref _directoryProgressLabel, value, nameof(DirectoryProgressLabel));
        }

        public bool LoadedListings
        {
            get => _loadedListings;
            set => SetProperty(ref _loadedListings, value, nameof(LoadedListings));
        }

        public virtual bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value, nameof(IsRefreshing));
        }

        public DirectoryListing SelectedDirectoryListing
        {
            get => _selectedDirectoryListing;
            set
            {
                SetProperty(ref _selectedDirectoryListing, value, nameof(SelectedDirectoryListing));
                // Each selection runs the command, which navigates.
                if (ListingSelectedCommand.CanExecute(value))
                    ListingSelectedCommand?.Execute(value);
            }
        }

        public List<DirectoryListing> DirectoryListingsList
        {
            get => _directoryListingsList;
            set
            {
                SetProperty(ref _directoryListingsList, value, nameof(DirectoryListingsList));
                // A null list gives false because null?.Count > 0 is false, so the right menu is
                // enabled only for a non-empty list.
                RightMenuEnabled = value?.Count > 0;
            }
        }
    }
}
