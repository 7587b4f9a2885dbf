/*
 * Sets up the MvvmCross app and picks its first screen. Initialize registers the dialog singleton
 * and the lazily created services and view models, then prepares the database. On first run it
 * imports seed data and registers AppStart, which chooses the first screen from the stored token.
 * FontScale gives 0.9 on displays no larger than a small reference size for each platform, and 1
 * on larger ones. CustomMvxFormsPagePresenter closes a content page by finding, in the top
 * navigation stack, the page whose bound view model has the same ViewModelId.
 */
using Acr.UserDialogs;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.ViewModels;
using MvvmCross;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Ellalia.Mobile.AppXF
{
	public class MvxApp : MvxApplication
	{
		/// <summary>
		/// These limits are compared against MainDisplayInfo, which reports pixels, not
		/// device-independent units.
		/// </summary>
		private static readonly int smallWidthResolution = DeviceInfo.Platform == DevicePlatform.iOS ? 640 : 768; //iPhone SE: 640 | Google Pixel: 768
		private static readonly int smallHeightResolution = DeviceInfo.Platform == DevicePlatform.iOS ? 1136 : 1280; //iPhone SE: 1136 | Google Pixel: 1280

		public static ActiveProfiles ActiveProfile { get; set; }
		public static double FontScale =>  GetFontScale();

		public override void Initialize()
		{
			//Constructor Injection for UserDialogs
			Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);
			// Each creatable type whose name ends in Service is registered under its interfaces,
			// and one instance is built on first resolve.
			CreatableTypes()
				.EndingWith("Service")
				.AsInterfaces()
				.RegisterAsLazySingleton();

			CreatableTypes()
				.EndingWith("ViewModel")
				.AsTypes()
				.RegisterAsLazySingleton();

			// This runs after registration because resolving IDatabaseService depends on it, and
			// the data service is initialised before any import touches it.
			Mvx.IoCProvider.Resolve<IDatabaseService>().InitDataService();
			// MinValue means no import date has been stored yet, so the seed import runs only
			// then.
			if (Settings.DatabaseImportDate == DateTime.MinValue)
			{
				ImportDataHelper.ImportInitialData();

				// The date is saved later on the main thread, so it may still be unset when
				// Initialize returns.
				MainThread.BeginInvokeOnMainThread(() =>
				{
					var importDate = DateTime.Now.ToLocalTime();
					var timeOfDay = importDate.TimeOfDay;
					// Rebuilding the date keeps whole seconds only, so 10:15:30.987 is stored as
					// 10:15:30.
					Settings.DatabaseImportDate = new DateTime(importDate.Year, importDate.Month, importDate.Day,
						timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);
				});
			}

			RegisterCustomAppStart<AppStart>();
		}

		private static double GetFontScale()
		{
			var displayInfo = DeviceDisplay.MainDisplayInfo;
			var width = displayInfo.Width;
			var height = displayInfo.Height;
			// Both sides must be within the limits. On Android, 720x1280 gives 0.9 and 1080x1920
			// gives 1.
			if (width <= smallWidthResolution && height <= smallHeightResolution)
				return 0.9;
			return 1;
		}
	}

	public class CustomMvxFormsPagePresenter : MvxFormsPagePresenter
	{
		public CustomMvxFormsPagePresenter(IMvxFormsViewPresenter mvxFormsPagePresenter) : base(mvxFormsPagePresenter){}

		public override Task<bool> CloseContentPage(IMvxViewModel viewModel, MvvmCross.Forms.Presenters.Attributes.MvxContentPagePresentationAttribute attribute)
		{
			// Pages that are not IMvxPage are skipped. With no top navigation page the search runs
			// over an empty list and passes null to ClosePage.
			var navStack = (TopNavigationPage(null)?.Navigation?.NavigationStack
					?.Where(x => x is MvvmCross.Forms.Views.IMvxPage) ?? new System.Collections.Generic.List<Xamarin.Forms.Page>())
				.FirstOrDefault(x =>
				{
					// Pages are matched by ViewModelId, not by object reference.
					if ((((x as MvvmCross.Forms.Views.IMvxPage) as Xamarin.Forms.Page).BindingContext as MvxViewModel).ViewModelId == viewModel.ViewModelId)
						return true;
					else return false;
				});
			return ClosePage(FormsApplication.MainPage, navStack, attribute);
		}
	}

	public class AppStart : MvxAppStart
	{
		private readonly IUserService _userService;
		private readonly IResourceProviderService _resourceProviderService;

		public AppStart(IMvxApplication application, MvvmCross.Navigation.IMvxNavigationService navigationService, IUserService userService, IResourceProviderService resourceProviderService) : base(application, navigationService)
		{
			_userService = userService;
			_resourceProviderService = resourceProviderService;
		}

		public override void ResetStart()
		{
			base.ResetStart();
		}

		protected override async Task NavigateToFirstViewModel(object hint = null)
		{
			// The language is set before navigating so the first page is built in it.
			_resourceProviderService.SetAppLanguage();
			if (_userService.IsTokenValid())
				await NavigationService.Navigate<DashboardViewModel>();
			else
				await NavigationService.Navigate<LoginViewModel>();
		}
	}
}
