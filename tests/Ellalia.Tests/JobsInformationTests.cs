/*
 * Tests that sign a member in on the test phone, open a screen from the dashboard's side menu and
 * check the view model bound to its page: the statement months and the HTML of the picked month,
 * the distance and language settings, the offices grouped by state, the education links, the about
 * screen, and the placeholders shown when there is nothing to list. Each test waits for the wanted
 * activity to reach the top of the stack, reads its page's binding context, and changes controls
 * only inside TestPhone.OnMain. Server seed flags and user settings are shared by every test on
 * the install, so tests that change them put them back in finally blocks.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Activities;
using MvvmCross;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Ellalia.Tests
{
    public class JobsInformationTests
    {
        [Fact]
        public void MyStatementListsTheMonthsAndShowsThePickedMonthsStatement()
        {
            var dashboard = TestPhone.SignIn();
            // A list cached in this month a year ago is stale: the months are fetched anew, this one current.
            var database = Mvx.IoCProvider.Resolve<IDatabaseService>();
            // Recreating the table empties the cached series, so the one row inserted next is all
            // the cache holds.
            database.RecreateTable<InvoiceSeriesData>();
            // The seeded row is marked current but has no SeriesName, so the check at the end of
            // the wait below can pass only on a list fetched from the server.
            database.Insert(new InvoiceSeriesData { InvoiceSeriesId = 1, DisplayName = "last year", DisplayNameThai = "last year", IsCurrent = true });
            Settings.InvoicesLastRequestDate = DateTime.Now.AddYears(-1);

            TestPhone.PickSideMenu(dashboard, m => m.Code == CodeEnum.myStatement);

            var page = TestPhone.PageOf(TestPhone.WaitForTop<MyStatementActivity>());
            var statement = (MyStatementViewModel)page.BindingContext;
            // The test waits for the count of 24 rather than for a non-null list, because the
            // stale one-row list may be bound first.
            TestPhone.WaitFor(() => statement.MonthYearList?.Count == 24);
            // Formatting with the invariant culture gives the Gregorian year and a two-digit
            // month, so the expected name does not follow the phone's culture.
            Assert.Equal(DateTime.Now.ToString("yyyyMM", System.Globalization.CultureInfo.InvariantCulture), statement.MonthYearList.Single(m => m.IsCurrent).SeriesName);
            // The predicate accepts any picker, so this takes the first one on the page; index 1
            // is the second month in the list.
            TestPhone.OnMain(() => TestPhone.Find<Picker>(page, _ => true).SelectedIndex = 1);
            TestPhone.WaitFor(() => statement.StatementHtml != null);
            Assert.Contains("Kiwi Traders Ltd (100001640001)", statement.StatementHtml);
            Assert.DoesNotContain("/#/directory/Search", statement.StatementHtml);
            Assert.False(statement.ShowPlaceholder);
        }

        // The dashboard's pay button and its side menu's settings entry, then the settings screen
        // opened from it, which is left open.
        private static void ShowsCaptions(Android.App.Activity dashboard, string pay, string settingsEntry, string languageLabel)
        {
            var page = TestPhone.PageOf(dashboard);
            // The button tree is read inside OnMain, and the wait repeats until a button with the
            // given caption has been rendered.
            TestPhone.WaitFor(() => TestPhone.OnMain(() => TestPhone.Find<Button>(page, b => b.Text == pay) != null));
            // Matching both the code and the caption checks the settings entry's text as well as
            // picking it.
            TestPhone.PickSideMenu(dashboard, m => m.Code == CodeEnum.showSettings && m.Name == settingsEntry);
            var settings = TestPhone.PageOf(TestPhone.WaitForTop<SettingsActivity>());
            Assert.NotNull(TestPhone.OnMain(() => TestPhone.Find<Label>(settings, l => l.Text == languageLabel)));
        }

        [Fact]
        public void SettingsChangeTheDistanceUnitsAndTheLanguage()
        {
            var dashboard = TestPhone.SignIn();
            var settingsService = Mvx.IoCProvider.Resolve<IUserSettingsService>();
            try
            {
                TestPhone.PickSideMenu(dashboard, m => m.Code == CodeEnum.showSettings);
                var page = TestPhone.PageOf(TestPhone.WaitForTop<SettingsActivity>());
                var settings = (SettingsViewModel)page.BindingContext;
                // The units are listed in this order, so index 0 below is kilometres.
                Assert.Equal(new[] { "km", "mi" }, settings.DistanceTypeList.Select(d => d.ShortName));
                Assert.Contains(settings.LanguageList, l => l.Code == "th-TH");
                var languagePicker = TestPhone.Find<Picker>(page, p => p.ItemsSource == settings.LanguageList);
                var distancePicker = TestPhone.Find<Picker>(page, p => p.ItemsSource == settings.DistanceTypeList);

                TestPhone.OnMain(() => distancePicker.SelectedIndex = 0);
                // With kilometres chosen, 3.0 is formatted with no decimals and no space: "3km".
                Assert.Equal("3km", 3.0.FormatDistance());

                // This keeps a reference to the current promotion tiles, so that a later reload
                // shows up as a different list instance.
                var tiles = TestPhone.ViewModelOf<DashboardViewModel>(dashboard).Promotions;
                // The English captions are captured before the switch, to prove that they change
                // and to check them again after switching back.
                var english = (Pay: AppResource.PayMember, Settings: AppResource.Settings_Language, Menu: AppResource.Settings_BannerTitle.ToUpper());
                TestPhone.OnMain(() => languagePicker.SelectedIndex = settings.LanguageList.FindIndex(l => l.Code == "th-TH"));
                // Choosing a language returns the app to the dashboard.
                TestPhone.WaitForTop<DashboardActivity>();
                Assert.Equal("th-TH", settingsService.GetSetting(SettingsTypeEnum.AppLanguage).Value);
                Assert.Equal("th-TH", settingsService.UserLanguage.Code);
                // The resource culture is the neutral "th", although the stored setting is
                // "th-TH".
                Assert.Equal("th", AppResource.Culture.Name);
                TestPhone.WaitFor(() => TestPhone.ViewModelOf<DashboardViewModel>(dashboard).Promotions != tiles);

                // The dashboard, its side menu and the settings screen read Thai, and English again once chosen.
                Assert.True(english.Pay != AppResource.PayMember && english.Settings != AppResource.Settings_Language && english.Menu != AppResource.Settings_BannerTitle.ToUpper());
                // The captions are read from AppResource now that it is in Thai. This call leaves
                // the settings screen open for the switch back.
                ShowsCaptions(dashboard, AppResource.PayMember, AppResource.Settings_BannerTitle.ToUpper(), AppResource.Settings_Language);
                // The settings screen is a new activity, so its view model and picker are looked
                // up again instead of reusing the earlier references.
                settings = (SettingsViewModel)TestPhone.PageOf(TestPhone.WaitForTop<SettingsActivity>()).BindingContext;
                languagePicker = TestPhone.Find<Picker>(TestPhone.PageOf(Android.App.Application.TopActivity), p => p.ItemsSource == settings.LanguageList);
                TestPhone.OnMain(() => languagePicker.SelectedIndex = settings.LanguageList.FindIndex(l => l.Code == "en-NZ"));
                TestPhone.WaitForTop<DashboardActivity>();
                // These are the English captions saved before the switch.
                ShowsCaptions(dashboard, english.Pay, english.Menu, english.Settings);
            }
            finally
            {
                // The install keeps the member's settings for the other tests: back to their own.
                settingsService.SetSetting(SettingsTypeEnum.AppLanguage, "en-NZ");
                settingsService.SetSetting(SettingsTypeEnum.DistanceType, "2");
                // This runs after both settings are written, so it applies the en-NZ setting just
                // stored.
                Mvx.IoCProvider.Resolve<IResourceProviderService>().SetAppLanguage();
            }
        }

        [Fact]
        public void OfficesOfTheMembersCountryAreGroupedByStateAndCalled()
        {
            // This member is the one whose country has offices in the two states checked below.
            var dashboard = TestPhone.SignIn("au@ellalia.test", "Roo123!");

            TestPhone.PickSideMenu(dashboard, m => m.Code == CodeEnum.showOffices);

            var offices = TestPhone.ViewModelOf<OfficesListViewModel>(TestPhone.WaitForTop<OfficesListActivity>());
            // The list is read only after LoadedOffices has gone false.
            TestPhone.WaitFor(() => !offices.LoadedOffices);
            // The groups come in this order, with their names in capitals.
            Assert.Equal(new[] { "NEW SOUTH WALES", "VICTORIA" }, offices.OfficeList.Select(g => g.Name));
            // Single also checks that the first group holds exactly one office.
            var sydney = offices.OfficeList[0].Single();
            // The lambda returns true because OnMain here takes a function that returns a value,
            // and Execute returns nothing.
            TestPhone.OnMain(() => { offices.OfficeSelectedCommand.Execute(sydney); return true; });
            TestPhone.WaitFor(() => UserDialogs.Shown.LastOrDefault()?.Title == "Ellalia Sydney");
            TestPhone.OnMain(() => { offices.CallOfficeCommand.Execute(sydney); return true; });
            // Calling is checked through the dialer's record of dialed numbers, not through a real
            // call.
            TestPhone.WaitFor(() => PhoneDialer.DialedNumbers.LastOrDefault() == "0290000000");
        }

        [Fact]
        public void EducationLinksOpenInTheBrowserWithTheThaiVariants()
        {
            // The member signed in here is the one who gets the Thai variants.
            var dashboard = TestPhone.SignIn("th@ellalia.test", "Siam123!");

            TestPhone.PickSideMenu(dashboard, m => m.Code == CodeEnum.showEducation);

            var page = TestPhone.PageOf(TestPhone.WaitForTop<EducationListActivity>());
            var education = (EducationListViewModel)page.BindingContext;
            // The first category is titled with the English trade-rules caption, in capitals.
            Assert.Equal(AppResource.TradeRulesInEnglish.ToUpper(), education.CategoriesList[0].DisplayName);
            // Seven links are expected in this order, two of them pointing to the same "th/tips"
            // page.
            Assert.Equal(new[] { "trade-rules", "th/tips", "th/tips", "about", "blog", "magazine", "privacy" }.Select(p => "https://www.ellalia.test/" + p),
                education.CategoriesList.Select(c => c.Url));
            // Selecting the second list item opens its link, which the browser records.
            TestPhone.OnMain(() => TestPhone.Find<ListView>(page, _ => true).SelectedItem = education.CategoriesList[1]);
            TestPhone.WaitFor(() => Browser.OpenedUrls.LastOrDefault() == "https://www.ellalia.test/th/tips");
        }

        [Fact]
        public void AboutShowsTheAppVersionAndTheTestingProfile()
        {
            var dashboard = TestPhone.SignIn();

            TestPhone.PickSideMenu(dashboard, m => m.Code == CodeEnum.showAbout);

            var about = TestPhone.ViewModelOf<AboutAppViewModel>(TestPhone.WaitForTop<AboutAppActivity>());
            // The version is the version number followed by the build number in parentheses.
            Assert.Equal("1.0.0 (1)", about.Version);
            Assert.Equal(AppResource.About_ProfileTest.ToUpper(), about.TestingProfile);
        }

        [Fact]
        public void NoStatementAndNoOfficesShowTheirPlaceholders()
        {
            // The seed member is fetched so that the test can switch off its statements once the
            // month list has loaded.
            var member = TestPhone.Server.State.Seed.Members.Single(m => m.Username == "basic@ellalia.test");
            var dashboard = TestPhone.SignIn("basic@ellalia.test", "Tui123!");
            TestPhone.PickSideMenu(dashboard, m => m.Code == CodeEnum.myStatement);
            var statement = TestPhone.ViewModelOf<MyStatementViewModel>(TestPhone.WaitForTop<MyStatementActivity>());
            TestPhone.WaitFor(() => statement.MonthYearList != null);
            // This flag is switched off only after the months are listed, so the list still
            // arrives and only the statement request comes back empty.
            member.Statements = false;
            try
            {
                var month = statement.MonthYearList[0];
                TestPhone.OnMain(() => statement.SelectedMonthYear = month);
                TestPhone.WaitFor(() => statement.ShowPlaceholder && !statement.IsLoadingStatement);
                // The series name is year then month, so Substring(4) is the month and int.Parse
                // drops a leading zero: a month part of "07" becomes 7 in the message.
                Assert.Equal(string.Format(AppResource.NoStatementFoundFor, int.Parse(month.SeriesName.Substring(4)), month.SeriesName.Substring(0, 4)), statement.Placeholder);
            }
            finally
            {
                // The flag goes back on even if the check fails, since the seed is shared with the
                // other tests.
                member.Statements = true;
            }

            // Thailand has no office.
            dashboard = TestPhone.SignIn("th@ellalia.test", "Siam123!");
            TestPhone.PickSideMenu(dashboard, m => m.Code == CodeEnum.showOffices);
            var offices = TestPhone.ViewModelOf<OfficesListViewModel>(TestPhone.WaitForTop<OfficesListActivity>());
            // The wait also needs the message, because loading can end before the empty message is
            // set.
            TestPhone.WaitFor(() => !offices.LoadedOffices && offices.EmptyResultMessage != null);
            Assert.Empty(offices.OfficeList);
            Assert.Equal(AppResource.OfficeList_NoOfficesFound.ToUpper(), offices.EmptyResultMessage);
        }
    }
}
