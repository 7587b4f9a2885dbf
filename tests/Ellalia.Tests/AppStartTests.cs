using System;
using System.IO;
using System.Threading;
using Ellalia.Mobile.AppXF;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ellalia.Tests
{
    public class AppStartTests
    {
        /// <summary>
        /// One install for the whole run, as on a phone: the app keeps process-wide state
        /// (settings, the import helper's database) across its starts.
        /// </summary>
        private static readonly string DataFolder = Directory.CreateTempSubdirectory("ellalia-").FullName;

        /// <summary>
        /// Builds the app as the setup does.
        /// </summary>
        internal static void UseDataFolder()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Environment.SetEnvironmentVariable("ELLALIA_DATA_DIR", DataFolder);
        }

        internal static MvxApp InitializeApp()
        {
            TestPhone.BackOut();
            UseDataFolder();
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessenger());
            var app = ioc.IoCConstruct<MvxApp>();
            ioc.RegisterSingleton<IMvxApplication>(app);
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            app.Initialize();
            return app;
        }

        [Fact]
        public void InitializeRegistersTheServicesAndImportsTheInitialDataOnce()
        {
            InitializeApp();

            Assert.IsType<AppStart>(Mvx.IoCProvider.Resolve<IMvxAppStart>());
            Assert.Same(Mvx.IoCProvider.Resolve<IUserService>(), Mvx.IoCProvider.Resolve<IUserService>());
            var database = Mvx.IoCProvider.Resolve<IDatabaseService>();
            Assert.Equal(5, database.Count<VELLELORLanguage>());
            Assert.Equal(7, database.Count<VELLELORCountry>());
            TestPhone.WaitFor(() => Settings.DatabaseImportDate != DateTime.MinValue);

            // A later start on the same install keeps what the first one left.
            database.RecreateTable<VELLELORLanguage>();
            InitializeApp();
            Assert.Equal(0, Mvx.IoCProvider.Resolve<IDatabaseService>().Count<VELLELORLanguage>());
            ImportDataHelper.ImportInitialData();
            // Every seeded country shows the time with its seconds and AM/PM mark.
            Assert.All(Mvx.IoCProvider.Resolve<IDatabaseService>().GetAll<VELLELORCountry>(), c => Assert.Equal("hh:mm:ss a", c.DefaultTimeFormat));
        }

        [Fact]
        public void TheAccountCountryIsReadFromCharactersSixAndSevenOfTheAccountNumber()
        {
            InitializeApp();

            Assert.Equal("New Zealand", new Account { AccountNumber = "100001640001" }.MyCountry.Name);
            Assert.Equal(0, new Account { AccountNumber = "1000" }.MyCountry.CountryId);
            Assert.Equal(0, new Account().MyCountry.CountryId);
        }
    }
}
