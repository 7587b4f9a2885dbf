/*
 * These tests walk the directory feature on the simulated phone: the helpers chain sign-in, the
 * dashboard's Directory tile, the category screen, a what/where search, the results list and a
 * listing's detail, each waiting with WaitForTop for the next activity. The phone's GPS fix is set
 * through LocationServices.Position and LocationEnabled; it stays in place across tests until
 * another test changes it. Outcomes are read from recorders on the simulated platform:
 * PhoneDialer.DialedNumbers, Browser.OpenedUrls, PhotoBrowser.Shown, Map.Opened, the external
 * intents and UserDialogs.Shown. Action sheets are answered in advance through
 * UserDialogs.NextActionSheetAnswer. Seed data edited on the simulated server (phone numbers,
 * person ids) is set back at the end of the test.
 */
using System.Linq;
using Acr.UserDialogs;
using Android.Gms.Location;
using Ellalia.Mobile.AppXF.Controls;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Activities;
using Stormlion.PhotoBrowser;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using FormsMap = Xamarin.Forms.Maps.Map;

namespace Ellalia.Tests
{
    public class JobsDirectoryTests
    {
        // The phone's GPS fix, as the location client reports it.
        private static void PhoneAt(double latitude, double longitude) =>
            LocationServices.Position = new Android.Locations.Location("gps") { Latitude = latitude, Longitude = longitude };

        /// <summary>
        /// Keeps the list order, so the assertions built on it also check the sorting.
        /// </summary>
        private static string[] Names(DirectoryListingListViewModel list) => list.DirectoryListingsList.Select(l => l.DisplayName).ToArray();

        // Signs in and taps the dashboard's Directory tile.
        private static (Page Page, DirectoryMainCategoryListViewModel Vm) OpenDirectory(string user = "nz@ellalia.test", string password = "Kiwi123!")
        {
            // Returns the dashboard activity that sign-in leaves on top.
            var dashboard = TestPhone.SignIn(user, password);
            // The dashboard waits only briefly for its first category download before opening the directory.
            TestPhone.WaitFor(() => MvvmCross.Mvx.IoCProvider.Resolve<Ellalia.Mobile.AppXF.Services.ICategoryService>().GetCategoriesDB(0).Count > 0);
            TestPhone.Tap(TestPhone.PageOf(dashboard), "directory");
            // Page and view model are both taken from the activity that is now on top.
            var top = TestPhone.WaitForTop<DirectoryMainCategoryListActivity>();
            return (TestPhone.PageOf(top), TestPhone.ViewModelOf<DirectoryMainCategoryListViewModel>(top));
        }

        // Types the where text and taps "search"; the results screen then loads.
        private static (Page Page, DirectoryListingListViewModel Vm) Search(string what, string where)
        {
            // Every search begins with a fresh sign-in as the nz member and a newly opened
            // directory.
            var directory = OpenDirectory();
            // Each property is set on the main thread, as a binding from the entry would set it.
            TestPhone.OnMain(() => directory.Vm.WhatSearch = what);
            TestPhone.OnMain(() => directory.Vm.LocationSearchText = where);
            TestPhone.Tap(directory.Page, "search");
            var top = TestPhone.WaitForTop<DirectoryListingListActivity>();
            var list = TestPhone.ViewModelOf<DirectoryListingListViewModel>(top);
            // The message is set just after LoadedListings clears.
            TestPhone.WaitFor(() => !list.LoadedListings && list.EmptyResultMessage != null);
            return (TestPhone.PageOf(top), list);
        }

        private static (Page Page, DirectoryDetailViewModel Vm) OpenFirstListing()
        {
            // Searching everything in Auckland ranks Kiwi Traders first (see Job21), so the opened
            // listing is Kiwi Traders.
            var results = Search("", "Auckland");
            // Selecting an item navigates to its detail, as a tap on the row would.
            TestPhone.OnMain(() => results.Vm.SelectedDirectoryListing = results.Vm.DirectoryListingsList[0]);
            var top = TestPhone.WaitForTop<DirectoryDetailActivity>();
            return (TestPhone.PageOf(top), TestPhone.ViewModelOf<DirectoryDetailViewModel>(top));
        }

        // The category names the listing's screen shows.
        private static string[] ShownCategories(Page page) => TestPhone.OnMain(() =>
            TestPhone.Find<StackLayout>(page, s => BindableLayout.GetItemsSource(s) != null).Children.Select(l => ((Label)l).Text).ToArray());

        [Fact]
        public void Job18_BrowseTheDirectoryByCategory()
        {
            // Sets a fix near Auckland before the directory opens.
            PhoneAt(-36.85, 174.76);
            var directory = OpenDirectory();
            TestPhone.WaitFor(() => directory.Vm.TopCategories?.Count == 5);
            // Server category names are shown upper-cased; the fifth comes from the app's
            // resources.
            Assert.Equal(new[] { "FOOD & DRINK", "SERVICES", "HOME & GARDEN", "HEALTH & BEAUTY", AppResource.Common_Travel.ToUpper() }, directory.Vm.TopCategories.Select(c => c.DisplayName));

            // A category without subcategories lists none, also when its search is cleared.
            TestPhone.OnMain(() => directory.Vm.SelectedCategory = directory.Vm.TopCategories[3]);
            // Index 3 is HEALTH & BEAUTY, the category without subcategories.
            var top = TestPhone.WaitForTop<DirectorySubcategoryListActivity>();
            var empty = TestPhone.ViewModelOf<DirectorySubcategoryListViewModel>(top);
            // Clearing the filter does not build a list where there are no subcategories.
            TestPhone.OnMain(() => empty.CategorySearchText = "");
            Assert.Null(empty.CategoriesList);
            TestPhone.Tap(TestPhone.PageOf(top), "back");
            TestPhone.WaitForTop<DirectoryMainCategoryListActivity>();

            // Index 0 is FOOD & DRINK, which has subcategory groups.
            TestPhone.OnMain(() => directory.Vm.SelectedCategory = directory.Vm.TopCategories[0]);
            var subPage = TestPhone.PageOf(TestPhone.WaitForTop<DirectorySubcategoryListActivity>());
            var sub = (DirectorySubcategoryListViewModel)subPage.BindingContext;
            Assert.Equal(new[] { "Cafes", "Restaurants" }, sub.CategoriesList.Select(g => g.Name));
            // Each group starts with an ALL entry that is followed by the group's subcategories.
            Assert.Equal(new[] { "ALL", "Coffee roasters" }, sub.CategoriesList[0].Select(c => c.DisplayName));

            // The filter "roast" leaves one group holding only Coffee roasters, and even the ALL
            // entry is dropped.
            TestPhone.OnMain(() => sub.CategorySearchText = "roast");
            Assert.Equal("Coffee roasters", Assert.Single(Assert.Single(sub.CategoriesList)).DisplayName);
            // A filter with no match gives a null list plus the no-result message.
            TestPhone.OnMain(() => sub.CategorySearchText = "zebra");
            Assert.Null(sub.CategoriesList);
            Assert.Equal(AppResource.NoResultFound, sub.ErrorMessage);

            // Clear restores both groups.
            TestPhone.Tap(subPage, "clear");
            Assert.Equal(2, sub.CategoriesList.Count);
            // The ALL entry of Cafes lists every cafe under the header Cafes.
            TestPhone.OnMain(() => sub.SelectedCategory = sub.CategoriesList[0][0]);
            var list = TestPhone.ViewModelOf<DirectoryListingListViewModel>(TestPhone.WaitForTop<DirectoryListingListActivity>());
            TestPhone.WaitFor(() => !list.LoadedListings);
            Assert.Equal("Cafes", list.HeaderTitle);
            Assert.Equal(new[] { "Ponsonby Cafe", "Harbour Cafe" }, Names(list));
        }

        [Fact]
        public void Job19_SearchByWhatAndWhereWithPlaceSuggestions()
        {
            var directory = OpenDirectory();
            TestPhone.OnMain(() => directory.Vm.WhatSearch = "bistro");
            TestPhone.OnMain(() => directory.Vm.LocationSearchText = "Wel");
            // Suggestions are read on the main thread, and polled because they arrive after the
            // typed text.
            TestPhone.WaitFor(() => TestPhone.OnMain(() => directory.Vm.LocationsSuggestionList.Any(s => s.DisplayName == "Wellington")));
            Assert.True(directory.Vm.RefreshSearch);

            // The user taps "Wellington" in the suggestions under the where field.
            TestPhone.OnMain(() =>
            {
                // Finds the ListView bound to the suggestions and selects an item the way a tap
                // would; the assignment's value is what OnMain returns.
                var suggestions = TestPhone.Find<ListView>(directory.Page, l => l.ItemsSource == directory.Vm.LocationsSuggestionList);
                return suggestions.SelectedItem = directory.Vm.LocationsSuggestionList.First(s => s.DisplayName == "Wellington");
            });
            Assert.Equal("Wellington", directory.Vm.LocationSearchText);
            TestPhone.Tap(directory.Page, "search");
            var list = TestPhone.ViewModelOf<DirectoryListingListViewModel>(TestPhone.WaitForTop<DirectoryListingListActivity>());
            TestPhone.WaitFor(() => !list.LoadedListings);

            // The header joins what, the localized "in" and where, all upper-cased.
            Assert.Equal($"BISTRO {AppResource.Common_In} Wellington".ToUpper(), list.HeaderTitle);
            Assert.Equal(new[] { "Wellington Bistro" }, Names(list));
            // After the search the what field goes back to "" but the where field to null.
            Assert.Equal("", directory.Vm.WhatSearch);
            Assert.Null(directory.Vm.LocationSearchText);
        }

        [Fact]
        public void Job20_ChooseTheCountryToSearchIn()
        {
            var directory = OpenDirectory();
            // A freshly opened directory has "" as its where text.
            Assert.Equal("", directory.Vm.LocationSearchText);
            TestPhone.Tap(directory.Page, "selectCountry");
            var countries = TestPhone.ViewModelOf<CountriesListViewModel>(TestPhone.WaitForTop<CountriesListActivity>());
            Assert.Contains("Australia", countries.CountriesList.Select(c => c.Name));

            // Picking a country returns to the directory, which takes it as both the selected
            // country and the where text.
            TestPhone.OnMain(() => countries.SelectedCountry = countries.CountriesList.First(c => c.Name == "Australia"));

            TestPhone.WaitForTop<DirectoryMainCategoryListActivity>();
            Assert.Equal("Australia", directory.Vm.SelectedCountry.Name);
            Assert.Equal("Australia", directory.Vm.LocationSearchText);
        }

        [Fact]
        public void Job21_ResultsNearMeInAPlaceSortedByDistance()
        {
            var inPlace = Search("", "Auckland");
            // An empty what reads as ALL in the header.
            Assert.Equal($"{AppResource.Common_All} {AppResource.Common_In} Auckland".ToUpper(), inPlace.Vm.HeaderTitle);
            // Measured from Auckland; Kiwi Traders' thumbnail ranks it first.
            Assert.Equal(new[] { "Kiwi Traders", "Ponsonby Cafe", "Tui Garden Supplies", "Wellington Bistro" }, Names(inPlace.Vm));
            // Distance is a string, and the last listing measured from Auckland must fall between
            // 480 and 500.
            Assert.InRange(double.Parse(inPlace.Vm.DirectoryListingsList[3].Distance), 480, 500);

            PhoneAt(-41.29, 174.78);
            // An empty where searches near the phone's fix instead of a place.
            var nearMe = Search("cafe", "");
            Assert.Equal($"CAFE {AppResource.Directory_NearBy}".ToUpper(), nearMe.Vm.HeaderTitle);
            Assert.Equal(new[] { "Ponsonby Cafe", "Harbour Cafe" }, Names(nearMe.Vm));

            // The phone moves to Sydney; a pull to refresh measures from there.
            PhoneAt(-33.86, 151.21);
            // Runs the pull-to-refresh command on the main thread after the fix has moved to
            // Sydney.
            TestPhone.OnMain(() => { nearMe.Vm.ReloadCommand.Execute(null); return true; });
            TestPhone.WaitFor(() => !nearMe.Vm.IsRefreshing);
            // Measuring from the new fix reverses the order of the two cafes.
            Assert.Equal(new[] { "Harbour Cafe", "Ponsonby Cafe" }, Names(nearMe.Vm));
        }

        [Fact]
        public void Job22_ListingsOnAMapAndAPinOpensTheListing()
        {
            var results = Search("", "Auckland");
            // The map opens with all four Auckland results as pins.
            TestPhone.Tap(results.Page, "showMap");
            var page = TestPhone.PageOf(TestPhone.WaitForTop<DirectoriesMapActivity>());
            var map = TestPhone.Find<FormsMap>(page, m => true);
            // Polls until both the pins and the visible region have been set.
            TestPhone.WaitFor(() => map.Pins.Count == 4 && map.VisibleRegion != null);

            Assert.Equal(1000, map.VisibleRegion.Radius.Kilometers);
            Assert.Equal(-36.847, map.VisibleRegion.Center.Latitude);
            // Tapping a pin's info window opens that listing's detail, whose shop name is
            // upper-cased.
            TestPhone.OnMain(() => map.Pins.First(p => p.Label == "Tui Garden Supplies").SendInfoWindowClick());
            var detail = TestPhone.ViewModelOf<DirectoryDetailViewModel>(TestPhone.WaitForTop<DirectoryDetailActivity>());
            Assert.Equal("TUI GARDEN SUPPLIES", detail.ShopName);
        }

        [Fact]
        public void Job23_NearMeOnALiveMap()
        {
            PhoneAt(-36.85, 174.76);
            TestPhone.Tap(OpenDirectory().Page, "nearMe");
            var page = TestPhone.PageOf(TestPhone.WaitForTop<NearMeActivity>());
            var nearMe = (NearMeViewModel)page.BindingContext;
            var map = TestPhone.Find<CustomMap>(page, m => true);
            // Waits for the search prompt before typing.
            TestPhone.WaitFor(() => nearMe.BannerText == AppResource.SearchForListings);

            // With a second number the member picks one to dial; Cancel dials nothing.
            var cafe = TestPhone.Server.State.Seed.Listings.First(l => l.Name == "Ponsonby Cafe");
            // Adds a second number to the shared seed; it is cleared again further down.
            cafe.OtherPhone = "09 777 7777";
            TestPhone.OnMain(() => nearMe.SearchText = "cafe");
            TestPhone.WaitFor(() => TestPhone.OnMain(() => map.Pins.Any(p => p.Label == "Ponsonby Cafe")));
            // A marker tap opens the info panel with the listing's description.
            TestPhone.OnMain(() => map.Pins.First(p => p.Label == "Ponsonby Cafe").SendMarkerClick());
            Assert.True(nearMe.ShowInfoScreen);
            Assert.Equal("Coffee and brunch.", nearMe.Description);
            // Counts the numbers dialed so far, so the check below finds exactly one new dial.
            var dialed = PhoneDialer.DialedNumbers.Count;
            // The first tap answers the action sheet with Cancel, so nothing is dialed.
            UserDialogs.NextActionSheetAnswer = AppResource.Common_Cancel;
            TestPhone.Tap(page, "callPhone");
            // The second tap picks the number with its spaces removed, and only that one is
            // dialed.
            UserDialogs.NextActionSheetAnswer = "097777777";
            TestPhone.Tap(page, "callPhone");
            TestPhone.WaitFor(() => PhoneDialer.DialedNumbers.LastOrDefault() == "097777777");
            Assert.Equal(dialed + 1, PhoneDialer.DialedNumbers.Count);
            cafe.OtherPhone = null;
            TestPhone.Tap(page, "closeInfo");
            Assert.False(nearMe.ShowInfoScreen);
            // Recenters the map on the fix set at the start of this test.
            TestPhone.Tap(page, "currentLocation");
            Assert.Equal(-36.85, map.VisibleRegion.Center.Latitude);
            // The member moves on: the next search puts their pin where they are now.
            PhoneAt(-36.86, 174.77);
            // A different text starts a new search, which uses the moved fix.
            TestPhone.OnMain(() => nearMe.SearchText = "caf");
            TestPhone.WaitFor(() => TestPhone.OnMain(() => map.Pins.OfType<CustomPin>().Single(p => p.IsCurrentLocation).Position.Latitude == -36.86));
            // Clear sets the search text to "" rather than null.
            TestPhone.Tap(page, "clear");
            Assert.Equal("", nearMe.SearchText);

            // The user turns location off: the service reports it declined and the list empties.
            LocationServices.LocationEnabled = false;
            try
            {
                TestPhone.WaitFor(() => nearMe.BannerText == AppResource.Error_LocationPositionUnavailable);
                Assert.Empty(nearMe.LocationsSuggestionList);
            }
            finally
            {
                // Turns location back on even if an assertion failed, since later tests rely on
                // it.
                LocationServices.LocationEnabled = true;
            }
        }

        [Fact]
        public void Job24_ViewAListingStepThroughAndSeeTheFullImage()
        {
            var detail = OpenFirstListing();
            Assert.Equal("KIWI TRADERS", detail.Vm.ShopName);
            Assert.Equal("3-0", detail.Vm.EndingIndexString);

            // The category labels are read from the StackLayout that has a bindable items source.
            Assert.Equal(new[] { "Printing" }, ShownCategories(detail.Page));

            // Each stepped-to listing shows its own categories and contact, or none.
            TestPhone.Tap(detail.Page, "nextListing");
            Assert.Equal("PONSONBY CAFE", detail.Vm.ShopName);
            Assert.Equal("0-1", detail.Vm.StartingIndexString);
            Assert.Equal(new[] { "Cafes" }, ShownCategories(detail.Page));
            // Ponsonby Cafe has no contact name, so the previous listing's contact is not carried
            // over.
            Assert.Null(detail.Vm.ContactName);
            TestPhone.Tap(detail.Page, "previousListing");
            Assert.Equal("KIWI TRADERS", detail.Vm.ShopName);
            Assert.Equal($"{AppResource.Common_Contact} Anna Smith".ToUpper(), detail.Vm.ContactName);

            // The tappable image is the only Image with a gesture recognizer; its command is run
            // with its parameter, as a tap would run it.
            var image = (TapGestureRecognizer)TestPhone.Find<Image>(detail.Page, i => i.GestureRecognizers.Count > 0).GestureRecognizers[0];
            TestPhone.OnMain(() => { image.Command.Execute(image.CommandParameter); return true; });
            // The last browser call shows exactly one photo, the listing's image.
            Assert.Equal("https://img.ellalia.test/d1.png", PhotoBrowser.Shown.Last().Single().URL);
        }

        [Fact]
        public void Job25_ContactABusiness()
        {
            var detail = OpenFirstListing();
            TestPhone.Tap(detail.Page, "callPhone");
            // The number is dialed once a Confirm dialog, checked next, has been shown.
            TestPhone.WaitFor(() => PhoneDialer.DialedNumbers.LastOrDefault() == "091111111");
            Assert.Equal("Confirm", UserDialogs.Shown.Last().Kind);
            TestPhone.Tap(detail.Page, "email");
            // Email goes out as an external send intent.
            TestPhone.WaitFor(() => Android.App.Application.ExternalIntents.LastOrDefault()?.Action == Android.Content.Intent.ActionSend);
            TestPhone.Tap(detail.Page, "showMemberLocation");
            // The map is opened with the listing's address as the place name.
            Assert.Equal("10 Queen St, Auckland", Xamarin.Essentials.Map.Opened.Last().Options.Name);
            TestPhone.Tap(detail.Page, "website");
            TestPhone.WaitFor(() => Browser.OpenedUrls.LastOrDefault() == "http://kiwitraders.test");

            // Ponsonby Cafe has two websites: the user picks one.
            TestPhone.Tap(detail.Page, "nextListing");
            UserDialogs.NextActionSheetAnswer = "cafe.test";
            TestPhone.Tap(detail.Page, "website");
            TestPhone.WaitFor(() => Browser.OpenedUrls.LastOrDefault() == "http://cafe.test");
        }

        [Fact]
        public void Job26_AddAListingToFavouritesAndRemoveIt()
        {
            var detail = OpenFirstListing();
            // Favourites live on the simulated server and are checked there directly.
            var favourites = TestPhone.Server.State.Seed.Favourites;
            Assert.False(detail.Vm.IsFavourite);

            // One button adds and, on the second tap, removes the favourite; both are awaited
            // because the server call runs asynchronously.
            TestPhone.Tap(detail.Page, "updateFavourite");
            TestPhone.WaitFor(() => detail.Vm.IsFavourite);
            Assert.Contains(favourites, f => f.PersonId == 101 && f.DirectoryId == "d1");

            TestPhone.Tap(detail.Page, "updateFavourite");
            TestPhone.WaitFor(() => !detail.Vm.IsFavourite);
            Assert.DoesNotContain(favourites, f => f.PersonId == 101 && f.DirectoryId == "d1");
        }

        [Fact]
        public void Job27_ViewMyFavourites()
        {
            var dashboard = TestPhone.ViewModelOf<DashboardViewModel>(TestPhone.SignIn());
            TestPhone.WaitFor(() => dashboard.SideMenuList != null);
            // Choosing the menu entry opens the same results screen, filled with favourites.
            TestPhone.OnMain(() => dashboard.SelectedSideMenu = dashboard.SideMenuList.First(m => m.Code == CodeEnum.showFavourites));
            var list = TestPhone.ViewModelOf<DirectoryListingListViewModel>(TestPhone.WaitForTop<DirectoryListingListActivity>());
            TestPhone.WaitFor(() => !list.LoadedListings && list.EmptyResultMessage != null);

            Assert.Equal(AppResource.Common_Favourites.ToUpper(), list.HeaderTitle);
            Assert.Equal(new[] { "Ponsonby Cafe" }, Names(list));
            // When there are results the message is "" rather than null, which is why the wait
            // above checks for non-null.
            Assert.Equal("", list.EmptyResultMessage);
        }

        [Fact]
        public void EmptyResultsNoPositionAndNoFavouritesShowTheirMessages()
        {
            // A search with no match shows the empty directory message.
            Assert.Equal(AppResource.DirectoryListing_EmptyDirectory, Search("zebra", "Auckland").Vm.EmptyResultMessage);

            // With no fix at all, a near-me search shows the not-enabled message.
            LocationServices.Position = null;
            Assert.Equal(AppResource.Error_LocationNotEnabled, Search("", "").Vm.EmptyResultMessage);

            // Favourites of a member with none, and of an account without a person (M11).
            var member = TestPhone.Member("basic@ellalia.test");
            // The member's person id is changed before the try so that the finally block always
            // sets it back to 104.
            member.PersonId = 0;
            try
            {
                // 104 is a person with no favourites and 0 an account without a person; both must
                // show the empty favourites message.
                foreach (var personId in new[] { 104, 0 })
                {
                    member.PersonId = personId;
                    var directory = OpenDirectory("basic@ellalia.test", "Tui123!");
                    // Favourites here are reached from the directory screen instead of the side
                    // menu.
                    TestPhone.Tap(directory.Page, "favourites");
                    var list = TestPhone.ViewModelOf<DirectoryListingListViewModel>(TestPhone.WaitForTop<DirectoryListingListActivity>());
                    TestPhone.WaitFor(() => !list.LoadedListings && list.EmptyResultMessage != null);
                    Assert.Equal(AppResource.DirectoryListing_EmptyFavourites, list.EmptyResultMessage);
                }
            }
            finally
            {
                // Restores the seed's person id for later sign-ins.
                member.PersonId = 104;
            }
        }
    }
}
