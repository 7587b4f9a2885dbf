/*
 * Lists directory listings near the device's position and shows details for the one the user
 * picks. The constructor starts the location service and listens for GPS permission changes, which
 * clear results and refresh the banner. Typing into SearchText is debounced: each change cancels
 * the previous 500 ms wait, and only a wait that completes runs SetDefaultListings, which queries
 * the directory service and appends new listings to LocationsSuggestionList. SetListingDetails
 * copies a chosen listing into the detail properties, and the call, email, map and website actions
 * of MainMenuButtonPressed read those properties. SetBannerDetails runs again after each of these
 * steps to pick the banner text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class NearMeViewModel : BaseViewModel
    {
        protected override string VmName
        {
            get { return "NearMeViewModel"; }
        }

        /// <summary>
        /// Holds the source for the pending debounce wait. It is swapped atomically on each search
        /// change so that the previous wait can be cancelled.
        /// </summary>
        CancellationTokenSource throttleCts = new CancellationTokenSource();

        /// <summary>
        /// Holds the last reply of the directory query. SetBannerDetails reads its count to choose
        /// between "no result" and "search for listings".
        /// </summary>
        private List<DirectoryListing> tempLocations = null;

        public NearMeViewModel()
        {
            LeftImageHeader = OtherResources.Images.info;
            SetBannerDetails();
            StartLocationService();
            // The handler stays subscribed until ViewDestroy runs with viewFinishing set.
            LocationService.GPSAvailabilityChangedEvent += LocationService_GPSAvailabilityChangedEvent;
        }

        /// <summary>
        /// The service is started here only on platforms other than Android.
        /// </summary>
        private void StartLocationService()
        {
            if (!IsAndroid)
                LocationService.Start();
        }

        /// <summary>
        /// On Unknown, results are cleared and location tracking restarts. Denied and Declined only
        /// clear the results, and any other value leaves them alone. The banner is recomputed in
        /// every case.
        /// </summary>
        private void LocationService_GPSAvailabilityChangedEvent(object sender, GPSPermissionEnums gpsPermission)
        {
            switch (gpsPermission)
            {
                case GPSPermissionEnums.Unknown:
                    LocationsSuggestionList?.Clear();
                    tempLocations?.Clear();
                    StartLocationService();
                    break;
                case GPSPermissionEnums.Denied:
                case GPSPermissionEnums.Declined:
                    LocationsSuggestionList?.Clear();
                    tempLocations?.Clear();
                    break;
            }
            SetBannerDetails();
        }

        /// <summary>
        /// The position is read fresh on each call. Disabled GPS or no fix gives the error banner
        /// and a null CurrentPosition. Otherwise the neutral prompt appears when the last query
        /// found something or no text is typed, and "no result" appears only when text was searched
        /// and nothing came back.
        /// </summary>
        private void SetBannerDetails()
        {
            CurrentPosition = LocationService.GetLocation();
            if (!LocationService.IsGPSEnabled)
            {
                SetLocationUnavailable();
            }
            else
            {
                if (CurrentPosition == null)
                {
                    SetLocationUnavailable();
                }
                else
                {
                    if (tempLocations?.Count > 0 || string.IsNullOrWhiteSpace(SearchText))
                    {
                        SetBannerStatus(AppResource.SearchForListings, false);
                    }
                    else
                    {
                        SetBannerStatus(AppResource.NoResultFound, false);
                    }
                }
            }
        }

        /// <summary>
        /// When viewFinishing is false, the GPS handler stays subscribed, so permission changes
        /// still reach this instance.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            if (viewFinishing)
                LocationService.GPSAvailabilityChangedEvent -= LocationService_GPSAvailabilityChangedEvent;
        }

        private void SetLocationUnavailable()
        {
            CurrentPosition = null;
            SetBannerStatus(AppResource.Error_LocationPositionUnavailable, true);
        }

        private void SetBannerStatus(string bannerText, bool showErrorBanner)
        {
            BannerText = bannerText;
            ShowErrorBanner = showErrorBanner;
        }

        #region Fields
        private bool _showInfoScreen;
        public bool ShowInfoScreen
        {
            get => _showInfoScreen;
            set => SetProperty(ref _showInfoScreen, value);
        }

        private bool _goToCurrentPosition;
        public bool GoToCurrentPosition
        {
            get => _goToCurrentPosition;
            set => SetProperty(ref _goToCurrentPosition, value);
        }

        private bool _refreshSearch;
        public bool RefreshSearch
        {
            get => _refreshSearch;
            set => SetProperty(ref _refreshSearch, value);
        }

        private bool _showErrorBanner;
        public bool ShowErrorBanner
        {
            get => _showErrorBanner;
            set => SetProperty(ref _showErrorBanner, value);
        }

        /// <summary>
        /// Private and set only from a selected listing, for the showMemberLocation map action.
        /// </summary>
        private double _latitude;
        private double Latitude
        {
            get => _latitude;
            set => SetProperty(ref _latitude, value);
        }

        private double _longitude;
        private double Longitude
        {
            get => _longitude;
            set => SetProperty(ref _longitude, value);
        }

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            // Each assignment schedules a debounced query, even when the value is unchanged, and
            // that includes the "" set by the clear action.
            set
            {
                SetProperty(ref _searchText, value);
                SearchChanged();
            }
        }

        private string _bannerText;
        public string BannerText
        {
            get => _bannerText;
            set => SetProperty(ref _bannerText, value);
        }

        private string _displayImage;
        public string DisplayImage
        {
            get => _displayImage;
            set => SetProperty(ref _displayImage, value);
        }

        private string _shopName;
        public string ShopName
        {
            get => _shopName;
            set => SetProperty(ref _shopName, value);
        }

        private string _description;
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        private string _address;
        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        private string _contactName;
        public string ContactName
        {
            get => _contactName;
            set => SetProperty(ref _contactName, value);
        }

        private string _contactPhone;
        public string ContactPhone
        {
            get => _contactPhone;
            set => SetProperty(ref _contactPhone, value);
        }

        private string _phone;
        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }

        private string _otherPhone;
        public string OtherPhone
        {
            get => _otherPhone;
            set => SetProperty(ref _otherPhone, value);
        }

        private string _fax;
        public string Fax
        {
            get => _fax;
            set => SetProperty(ref _fax, value);
        }

        private string _email;
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private string _webUrl;
        public string WebUrl
        {
            get => _webUrl;
            set => SetProperty(ref _webUrl, value);
        }

        private DirectoryListing _selectedLocation;
        public DirectoryListing SelectedLocation
        {
            get => _selectedLocation;
            set => SetProperty(ref _selectedLocation, value);
        }

        private ObservableCollection<DirectoryListing> _locationsSuggestionList;
        public ObservableCollection<DirectoryListing> LocationsSuggestionList
        {
            get { return _locationsSuggestionList; }
            set { SetProperty(ref _locationsSuggestionList, value); }
        }

        private List<LocalCategory> _memberCategoriesList;
        public List<LocalCategory> MemberCategoriesList
        {
            get { return _memberCategoriesList; }
            set { SetProperty(ref _memberCategoriesList, value); }
        }

        private GeoPoint _currentPosition;
        public GeoPoint CurrentPosition
        {
            get => _currentPosition;
            set => SetProperty(ref _currentPosition, value);
        }

        #endregion
        #region Commands

        /// <summary>
        /// Codes not listed below fall through to the base view model.
        /// </summary>
        public override void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "clear":
                    SearchText = "";
                    break;
                case "currentLocation":
                    GoToCurrentPosition = true;
                    break;
                case "closeInfo":
                    ShowInfoScreen = false;
                    break;
                case "callPhone":
                    // Spaces are stripped before the checks, so a number made only of spaces
                    // counts as missing.
                    string phone = (Phone ?? "").Replace(" ", "");
                    string otherPhone =(OtherPhone ?? "").Replace(" ", "");
                    // When both numbers exist, the user is offered both without the contact name.
                    // With one number, it is dialled along with the contact name. With neither,
                    // nothing happens.
                    if (!string.IsNullOrWhiteSpace(phone) && !string.IsNullOrWhiteSpace(otherPhone))
                    {
                        string[] phones = new string[] { phone, otherPhone };
                        ViewHelper.RaiseMakeCall(phones);
                    }
                    else if (!string.IsNullOrWhiteSpace(phone))
                    {
                        ViewHelper.RaiseMakeCall(ContactName, phone);
                    }
                    else if (!string.IsNullOrWhiteSpace(otherPhone))
                    {
                        ViewHelper.RaiseMakeCall(ContactName, otherPhone);
                    }
                    break;
                case "email":
                    ViewHelper.RaiseSendEmail(Email);
                    break;
                case "showMemberLocation":
                    ViewHelper.RaiseFindOnMap(Latitude, Longitude, Address);
                    break;
                case "website":
                    OpenWebsite();
                    break;
                // Back closes the info panel first if it is open, and closes the page only when no
                // panel is shown.
                case "back":
                    if (ShowInfoScreen)
                        ShowInfoScreen = false;
                    else
                        Close(this);
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        private async void OpenWebsite()
        {
            // Several sites can be stored in one string joined by " or ", so "A or B" splits into
            // two entries and shows a chooser. A single entry opens the WebUrl text as it is,
            // untrimmed.
            string[] separator = new string[] { " or " };
            string[] webUrls = WebUrl.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if (webUrls?.Length > 1)
            {
                string selectedUrl = (await AlertService.ActionSheetAsync(AppResource.SelectWebsite, AppResource.Common_Cancel, null, null, webUrls))?.Trim();
                // The action sheet returns the cancel caption as its result, so it is compared
                // against that text; a sheet dismissed without a choice gives null.
                if (selectedUrl != null && !selectedUrl.Equals(AppResource.Common_Cancel))
                    ViewHelper.RaiseShowUrl(selectedUrl, true);
            }
            else
            {
                ViewHelper.RaiseShowUrl(WebUrl, true);
            }
        }

        /// <summary>
        /// Without GPS, this only refreshes the banner. With an empty search and listings already
        /// present, it returns early, so the default nearby set is fetched once and kept. A search
        /// sends its text in a category with CategoryId 0; with no text, only CategoryId 0 is sent.
        /// </summary>
        private async Task SetDefaultListings()
        {
            if (!LocationService.IsGPSEnabled)
            {
                SetBannerDetails();
                return;
            }
            if (LocationsSuggestionList == null)
                LocationsSuggestionList = new ObservableCollection<DirectoryListing>();
            if (LocationsSuggestionList.Count > 0 && string.IsNullOrWhiteSpace(SearchText))
                return;
            Category category = !string.IsNullOrWhiteSpace(SearchText) ? new Category { CategoryId = 0, SearchString = SearchText } : new Category { CategoryId = 0 };
            GeoPoint location = LocationService.GetLocation();
            tempLocations = await DirectoryService.GetNearMeDirectoryListings(category, LanguageService.MyLanguage, location, 10);

            // Results are merged, not replaced. Listings whose ReferenceId is already shown are
            // skipped, and nothing is removed, so results from earlier searches stay in the
            // collection. New items are collected first and appended afterwards, so two entries
            // with the same ReferenceId in one reply are both added.
            if (tempLocations?.Count > 0)
            {
                var tempListings = new List<DirectoryListing>();
                foreach (DirectoryListing tempLocation in tempLocations)
                    if (LocationsSuggestionList.FirstOrDefault(p => p.ReferenceId == tempLocation.ReferenceId) == null)
                        tempListings.Add(tempLocation);
                foreach (DirectoryListing tempListing in tempListings)
                    LocationsSuggestionList.Add(tempListing);

                // RefreshSearch is raised when any shown name contains the typed text, with both
                // sides trimmed and lowercased, so "Cafe" matches "Corner CAFE". It is set true
                // here and is not reset anywhere in this class.
                if (!string.IsNullOrWhiteSpace(SearchText) && LocationsSuggestionList.FirstOrDefault(p => p.DisplayName.Trim().ToLower().Contains(SearchText.Trim().ToLower())) != null)
                {
                    RefreshSearch = true;
                }
            }
            SetBannerDetails();
        }

        /// <summary>
        /// The old source is cancelled after the new one is in place, so the Token read below
        /// belongs to this call's wait. For example, three keystrokes 200 ms apart cancel the first
        /// two waits, and only the third runs a query, 500 ms after it.
        /// </summary>
        async Task DelayedQueryForKeyboardTypingSearches()
        {
            try
            {
                Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();
                // The continuation runs only if the delay completed uncancelled, and on the
                // captured UI context because it updates bound collections. Unwrap awaits the
                // query itself, so a failed one is alerted; a cancelled wait is swallowed.
                await Task.Delay(TimeSpan.FromMilliseconds(500), throttleCts.Token)
                    .ContinueWith(
                        async task => await SetDefaultListings(),
                        CancellationToken.None,
                        TaskContinuationOptions.OnlyOnRanToCompletion,
                        TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                // Query failures reach this handler through the unwrapped continuation and are
                // shown as an alert.
                HandleException(e, AppResource.Error_Other, error => AlertService.Alert(error));
            }
        }

        /// <summary>
        /// Declared async void so the SearchText setter can start the debounce without waiting for
        /// it.
        /// </summary>
        private async void SearchChanged()
        {
            await DelayedQueryForKeyboardTypingSearches().ConfigureAwait(false);
        }

        #endregion

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.Common_NearMe;
        }

        /// <summary>
        /// A reference id of "CurrentLocation" is ignored and opens no panel. Otherwise the panel
        /// is shown before the lookup, and an id not in LocationsSuggestionList leaves the previous
        /// details in place.
        /// </summary>
        public void SetListingDetails(string referenceId)
        {
            if (referenceId == "CurrentLocation") return;
            ShowInfoScreen = true;
            if (!ShowInfoScreen) return;

            var selectedListing = LocationsSuggestionList.FirstOrDefault(p => p.ReferenceId == referenceId);
            if (selectedListing != null)
            {
                Latitude = selectedListing.Latitude;
                Longitude = selectedListing.Longitude;
                DisplayImage = selectedListing.DisplayAdThumbnail ?? OtherResources.Images.open_shop;
                ShopName = selectedListing.DisplayName;
                Description = selectedListing.Description;
                Address = selectedListing.Address;
                ContactName = selectedListing.ContactName;
                Phone = selectedListing.Phone;
                OtherPhone = selectedListing.OtherPhone;
                Fax = selectedListing.Fax;
                Email = selectedListing.Email;
                WebUrl = selectedListing.WebUrl;
                // ContactPhone is rebuilt on each call. With contact "Ann", phone "123" and other
                // phone "456", it becomes "Ann 123 / 456". With only the other phone it is "Ann
                // 456", and with neither it stays null.
                ContactPhone = null;
                if (!string.IsNullOrWhiteSpace(Phone))
                    ContactPhone = ContactName + " " + Phone;
                if (!string.IsNullOrWhiteSpace(OtherPhone))
                {
                    if (!string.IsNullOrWhiteSpace(ContactPhone))
                        ContactPhone = ContactPhone + " / " + OtherPhone;
                    else
                        ContactPhone = ContactName + " " + OtherPhone;
                }
                
                MemberCategoriesList = selectedListing.Categories;
            }
        }
    }
}
