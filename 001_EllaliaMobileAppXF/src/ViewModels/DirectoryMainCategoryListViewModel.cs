/*
 * Drives the directory start screen: what and where search fields, a grid of top categories and a
 * country choice. The constructor subscribes to CountryMessage and applies the account's own
 * country through the same CountrySelected handler, which resets the where text and the
 * suggestions. Each set of LocationSearchText starts a 500 ms debounce that ends in SetWhereList
 * adding server suggestions. Search, a category tap and favourites each build a
 * DirectoryListParams and navigate: search and favourites go to DirectoryListingListViewModel, and
 * a category goes to DirectorySubcategoryListViewModel. Close disposes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Converters;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross.Plugin.Messenger;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class DirectoryMainCategoryListViewModel : BaseViewModel, IBaseViewModel
    {
        /// <summary>
        /// Kept so that Close can dispose the CountryMessage subscription.
        /// </summary>
        private readonly MvxSubscriptionToken _token;
        /// <summary>
        /// Replaced on each debounce call; the replaced source is cancelled, which ends any pending
        /// wait.
        /// </summary>
        private CancellationTokenSource throttleCts = new CancellationTokenSource();
        private string _whereSearch = string.Empty;
        private string _searchButtonText;
        private string _whatHeading;
        private string _whatHelp;
        private string _whereHeading;
        private string _whereHelp;
        private string _whatSearch;
        private string _locationSearchText;
        private bool _searchPressed;
        private bool _refreshSearch;
        private ObservableCollection<SimpleDisplay> _locationsSuggestionList;
        private List<VELLELORCategory> _topCategories;
        private List<VELLELORCategory> _categoriesSuggestionList;
        private VELLELORCategory _selectedCategory;
        private VELLELORCategory _selectedSuggestedCategory;
        private VELLELORCountry _selectedCountry;

        protected override string VmName => "DirectoryMainCategoryListViewModel";

        public DirectoryMainCategoryListViewModel()
        {
            LeftImageHeader = Images.map;
            _searchPressed = false;

            // Subscribing and then calling CountrySelected with AccountDetails.MyCountry makes the
            // start state match a user picking their own country: the CountryIds match, so
            // WhereSearch is empty.
            _token = Messenger.Subscribe<CountryMessage>(CountrySelected);

            CountryService.SearchCountry = CountryService.GetSearchCountryDB(AccountDetails.MyCountry.CountryId);
            CountrySelected(new CountryMessage(this, AccountDetails.MyCountry));
        }

        public override void Close(MvvmCross.ViewModels.MvxViewModel mvxViewModel)
        {
            base.Close(mvxViewModel);
            _token.Dispose();
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = Resources.AppResource.Common_Directory;
            SearchButtonText = Resources.AppResource.Common_Search.ToUpper();
            WhatHeading = Resources.AppResource.Common_What.ToUpper();
            WhatHelp = Resources.AppResource.Directory_WhatHelp.ToLower();
            WhereHeading = Resources.AppResource.Common_Where.ToUpper();
            WhereHelp = Resources.AppResource.Directory_WhereHelp.ToLower();
            RightButtonText = Resources.AppResource.Common_Favourites.ToUpper();
            RightMenuEnabled = true;
            RightButtonParameter = "favourites";
        }

        /// <summary>
        /// The Task.Run body is not awaited, so base.Initialize completes first. The categories
        /// appear later through the property setters, which run on a thread-pool thread.
        /// </summary>
        public override Task Initialize()
        {
            Task.Run(() =>
            {
                // Built in full before it is published, so the view sees one finished list.
                var topCategories = CategoryService.GetCategoriesDB(0);
                // CategoriesSuggestionList is published at once with the result for an empty
                // string.
                CategoriesSuggestionList = CategoryService.GetCategoriesDB("");

                // With fewer than 12 categories, a Travel tile with CategoryId -1 is appended, and
                // CategorySelected opens a URL for that id instead of navigating. For example, 11
                // categories become 12 with Travel last, while 12 or more get no Travel tile.
                if (topCategories.Count < 12)
                {
                    topCategories.Add(new VELLELORCategory
                    {
                        CategoryId = -1,
                        DisplayName = Resources.AppResource.Common_Travel,
                        GroupName = Resources.AppResource.Common_Travel,
                        ImageUrl = Images.travel,
                        GroupId = 0,
                        ParentCategoryId = 0,
                        SortOrder = 99
                    });
                }

                // Runs after Travel is added, so every tile is uppercased. The uppercased name
                // later becomes SearchWhatText in CategorySelected.
                topCategories.ForEach(p => p.DisplayName = p.DisplayName.ToUpper());
                TopCategories = topCategories;
            });
            return base.Initialize();
        }

        /// <summary>
        /// Called from the SelectedCategory setter. The final SelectedCategory = null re-enters
        /// that setter, which calls this method with null, and the first check returns.
        /// </summary>
        public void CategorySelected(VELLELORCategory topLevelCategory)
        {
            if (topLevelCategory == null)
                return;

            if (topLevelCategory.CategoryId == -1)
            {
                var url = UrlHelper.GetTravelUrl();
                ViewHelper.RaiseShowUrl(url, true);
            }
            else
            {
                _selectedCategory = topLevelCategory;
                var categoryParam = new DirectoryListParams
                {
                    SearchWhatText = _selectedCategory.DisplayName,
                    SearchWhereText = string.IsNullOrWhiteSpace(WhereSearch) ? LocationSearchText : WhereSearch,
                    SearchDisplayText = _selectedCategory.DisplayName,
                    BannerImageName = new CategoryImageConverter().GetCategoryHeaderImage(_selectedCategory.ImageUrl),
                    CountryName = _selectedCountry.Name
                };

                var param = new DirectoriesListParams
                {
                    DirectoryListParams = categoryParam,
                    ParentCategory = topLevelCategory
                };

                // Carries the tapped category as the parent alongside the list parameters.
                NavigationService.Navigate<DirectorySubcategoryListViewModel, DirectoriesListParams>(param);
            }

            SelectedCategory = null;
        }

        private async Task SetWhereList()
        {
            if (LocationsSuggestionList == null)
            {
                LocationsSuggestionList = new ObservableCollection<SimpleDisplay>();
            }

            // The first clause adds nothing: the method returns whenever LocationSearchText is
            // null or whitespace, whatever the list holds.
            if ((LocationsSuggestionList.Count > 0 && string.IsNullOrWhiteSpace(LocationSearchText)) || string.IsNullOrWhiteSpace(LocationSearchText))
                return;


            // A null result becomes an empty list.
            var tempLocations = await DirectoryService.GetLocationSuggestions(_selectedCountry.CountryId, LocationSearchText) ?? new List<string>();

            if (tempLocations?.Count > 0)
            {
                // Takes at most the first 30 results and skips names already present. Nothing is
                // removed here, so the list grows across keystrokes until CountrySelected replaces
                // it.
                foreach (var tempLocation in tempLocations.Take(30))
                {
                    if (LocationsSuggestionList.FirstOrDefault(p => p.DisplayName == tempLocation) == null)
                    {
                        LocationsSuggestionList.Add(new SimpleDisplay { DisplayName = tempLocation });
                    }
                }

                // Set true when any suggestion contains the typed text after trimming and
                // lowercasing; for example, a typed " Ban" matches "Bangkok".
                if (!string.IsNullOrWhiteSpace(LocationSearchText) &&
                    LocationsSuggestionList.FirstOrDefault(p => p.DisplayName.Trim().ToLower().Contains(LocationSearchText.Trim().ToLower())) != null)
                {
                    RefreshSearch = true;
                }
            }
        }

        /// <summary>
        /// Each call restarts a 500 ms wait. With keystrokes 200 ms apart, each new call cancels
        /// the earlier wait, so only the last one runs SetWhereList, 500 ms after typing stops.
        /// </summary>
        private async Task DelayedQueryForKeyboardTypingSearches()
        {
            try
            {
                // Exchange installs the new source and returns the old one, which is cancelled.
                // The Delay below reads the field afterwards, so it waits on the new token.
                Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();
                // OnlyOnRanToCompletion skips the lookup after cancellation. It runs on the
                // captured context, so the collection changes on that context. Unwrap awaits the
                // lookup itself; the cancellation exception is swallowed below and a failed
                // lookup is alerted.
                await Task.Delay(TimeSpan.FromMilliseconds(500), throttleCts.Token)
                          .ContinueWith(async task =>  
                          {  
                              await SetWhereList();
                          }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                HandleException(e, Resources.AppResource.Error_Other, error => AlertService.Alert(error));
            }
        }

        /// <summary>
        /// async void, so the setter that calls it does not wait. Exceptions from the debounce are
        /// caught inside it.
        /// </summary>
        private async void WhereTextChanged()
        {
            await DelayedQueryForKeyboardTypingSearches().ConfigureAwait(false);
        }

        private void CountrySelected(CountryMessage countryMessage)
        {
            SelectedCountry = countryMessage.SelectedCountry;
            // Also set in the constructor; the listing screen's typed-place query reads the search
            // country's name.
            CountryService.SearchCountry = CountryService.GetSearchCountryDB(SelectedCountry.CountryId);
            // For the account's own country WhereSearch is emptied; otherwise it takes the search
            // country's name.
            WhereSearch = (SelectedCountry.CountryId == AccountDetails.MyCountry.CountryId) ? string.Empty : CountryService.SearchCountry.Name;
            // Starts a debounced lookup for that text against the fresh suggestion list created
            // next.
            LocationSearchText = WhereSearch;
            LocationsSuggestionList = new ObservableCollection<SimpleDisplay>();
            RefreshSearch = true;
        }

        public override void MainMenuButtonPressed(string code)
        {
            // Created for every code, but only the search case fills and sends it.
            var categoryParam = new DirectoryListParams();
            switch (code)
            {
                case "selectCountry":
                    NavigationService.Navigate<CountriesListViewModel>();
                    break;
                case "search":
                    categoryParam.CountryName = _selectedCountry.Name;
                    string whatDisplayText = string.IsNullOrEmpty(WhatSearch) ? Resources.AppResource.Common_All : WhatSearch;
                    string whereDisplayText = string.Empty;
                    // A non-null LocationSearchText wins, even when it is empty; WhereSearch is
                    // kept only when LocationSearchText is null.
                    WhereSearch = LocationSearchText ?? WhereSearch;
                    // An empty what with a place becomes "ALL", and with no place it stays empty.
                    // For example, what "" and where "X" send SearchWhatText "ALL" and display
                    // Common_All, Common_In and "X", uppercased.
                    if (string.IsNullOrEmpty(WhatSearch))
                        WhatSearch = string.IsNullOrEmpty(WhereSearch) ? string.Empty : "ALL";
                    whereDisplayText = !string.IsNullOrEmpty(WhereSearch) ? Resources.AppResource.Common_In + " " + WhereSearch : Resources.AppResource.Directory_NearBy ?? "";
                    categoryParam.SearchWhatText = WhatSearch;
                    categoryParam.SearchWhereText = WhereSearch ?? string.Empty;
                    
                    // For th-TH with neither field filled, a fixed literal replaces the uppercased
                    // concatenation.
                    if (LanguageService.MyLanguage.Code == "th-TH"
                        && whatDisplayText.Equals(Resources.AppResource.Common_All)
                        && whereDisplayText.Equals(Resources.AppResource.Directory_NearBy))
                    {
                        categoryParam.SearchDisplayText = "บริเวณใกล้เคียง";
                    }
                                        
                    else
                    {
                        categoryParam.SearchDisplayText = (whatDisplayText + " " + whereDisplayText).ToUpper();
                    }
                    
                    categoryParam.BannerImageName = new CategoryImageConverter().GetCategoryImage("", false);
                    categoryParam.CategoryId = 0;
                    // Fields are cleared before navigating. The null LocationSearchText still
                    // starts a debounce, whose lookup returns at the blank check.
                    WhatSearch = string.Empty;
                    WhereSearch = string.Empty;
                    LocationSearchText = null;
                    NavigationService.Navigate<DirectoryListingListViewModel, DirectoryListParams>(categoryParam);
                    break;
                // Both "right" and "favourites", the RightButtonParameter from LanguageChanged,
                // open favourites.
                case "right":
                case "favourites":
                    ShowFavourites();
                    break;
                case "nearMe":
                    NavigationService.Navigate<NearMeViewModel>();
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        /// <summary>
        /// ShowFavourites makes the listing screen run its favourites query whatever the other
        /// fields hold; no where text or country is set.
        /// </summary>
        private void ShowFavourites()
        {
            var categoryParam = new DirectoryListParams
            {
                SearchDisplayText = Resources.AppResource.Common_Favourites.ToUpper(),
                ShowFavourites = true,
                BannerImageName = Images.heart,
                CategoryId = 0
            };

            NavigationService.Navigate<DirectoryListingListViewModel, DirectoryListParams>(categoryParam);
        }

        public string SearchButtonText
        {
            get => _searchButtonText;
            set => SetProperty(ref _searchButtonText, value, nameof(SearchButtonText));
        }

        public string WhatHeading
        {
            get => _whatHeading;
            set => SetProperty(ref _whatHeading, value, nameof(WhatHeading));
        }

        public string WhatHelp
        {
            get => _whatHelp;
            set => SetProperty(ref _whatHelp, value, nameof(WhatHelp));
        }

        public string WhereHeading
        {
            get => _whereHeading;
            set => SetProperty(ref _whereHeading, value, nameof(WhereHeading));
        }

        public string WhereHelp
        {
            get => _whereHelp;
            set => SetProperty(ref _whereHelp, value, nameof(WhereHelp));
        }

        public string WhereSearch
        {
            get => _whereSearch;
            set => SetProperty(ref _whereSearch, value, nameof(WhereSearch));
        }

        public string WhatSearch
        {
            get => _whatSearch;
            set => SetProperty(ref _whatSearch, value, nameof(WhatSearch));
        }

        public string LocationSearchText
        {
            get => _locationSearchText;
            set
            {
                // Every set starts the debounced lookup, even when the value is unchanged or null.
                SetProperty(ref _locationSearchText, value, nameof(LocationSearchText));
                WhereTextChanged();
            }
        }

        public bool SearchPressed
        {
            get => _searchPressed;
            set
            {
                // Setting true runs the search at once. The value is not stored, so the getter
                // keeps returning the constructor's false, and the raised change lets a bound view
                // read that back.
                if (value)
                {
                    MainMenuButtonPressed("search");
                }

                RaisePropertyChanged(() => SearchPressed);
            }
        }

        public bool RefreshSearch
        {
            get => _refreshSearch;
            set => SetProperty(ref _refreshSearch, value, nameof(RefreshSearch));
        }

        public ObservableCollection<SimpleDisplay> LocationsSuggestionList
        {
            get => _locationsSuggestionList;
            set => SetProperty(ref _locationsSuggestionList, value, nameof(LocationsSuggestionList));
        }

        public List<VELLELORCategory> TopCategories
        {
            get => _topCategories;
            set => SetProperty(ref _topCategories, value, nameof(TopCategories));
        }

        public List<VELLELORCategory> CategoriesSuggestionList
        {
            get => _categoriesSuggestionList;
            set => SetProperty(ref _categoriesSuggestionList, value, nameof(CategoriesSuggestionList));
        }

        public VELLELORCategory SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                // Every set, null included, runs CategorySelected, so a category tap arrives here.
                SetProperty(ref _selectedCategory, value, nameof(SelectedCategory));
                CategorySelected(_selectedCategory);
            }
        }

        public VELLELORCountry SelectedCountry
        {
            get => _selectedCountry;
            set => SetProperty(ref _selectedCountry, value, nameof(SelectedCountry));
        }

        public VELLELORCategory SelectedSuggestedCategory
        {
            get => _selectedSuggestedCategory;
            set => SetProperty(ref _selectedSuggestedCategory, value, nameof(SelectedSuggestedCategory));
        }
    }
}
