/*
 * Runs the main dashboard: it builds the promotion tiles and the side menu from the signed-in
 * account's country and flags, loads reference data in the background, and turns taps into page
 * navigation or URL opens. Initialize calls InitializeMainView, which, when an account name is
 * present, builds the tiles and menu and starts unawaited background loads for offices, directory
 * categories, countries, languages and the tile balance. A "dashboard" message rebuilds the menu,
 * tiles and texts. _hasLoadedDirectoryCategories links the category load to directory navigation.
 * Setting SelectedSideMenu dispatches the tapped item, and the dispatcher then sets it back to
 * null.
 */
using Ellalia.Mobile.AppXF.Constants;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class DashboardViewModel : BaseViewModel, IBaseViewModel
    {
        /// <summary>
        /// Set to true when UpdateCategories ends, including when the user cancels after a failed
        /// load. GoToDirectory reads it to decide whether to pause before navigating.
        /// </summary>
        private bool _hasLoadedDirectoryCategories;
        /// <summary>
        /// Token for the "dashboard" subscription made in the constructor. Disposing it in the
        /// logout branch of SideMenuItemSelected ends that subscription, and the field is then
        /// nulled.
        /// </summary>
        private MvxSubscriptionToken      _refreshPageToken;
        /// <summary>
        /// Backs a counter that is only ever incremented. Each change raises a property-changed
        /// notification, so a bound view reacts to the change itself rather than to a particular
        /// value.
        /// </summary>
        private int                       _showSideMenuTrigger;
        private List<Promotion>           _promotions;
        private List<SideMenuModel>       _sideMenuList;
        private SideMenuModel             _selectedSideMenu;
        /// <summary>
        /// Set once in InitializeMainView: 6 when UserService reports NZ or AU, otherwise 5.
        /// </summary>
        private int                       _menuButtonCount;

        #region Properties

        protected override string VmName => nameof(DashboardViewModel);

        public int  MenuButtonCount { get => _menuButtonCount; set => SetProperty(ref _menuButtonCount, value); }

        public int ShowSideMenuTrigger {
            get => _showSideMenuTrigger;
            set => SetProperty(ref _showSideMenuTrigger, value);
        }

        /// <summary>
        /// These getters read the resource on every call and have no backing field. Because of
        /// that, RefreshDashboardTexts must raise a change for each one so bindings pick up the new
        /// language.
        /// </summary>
        public string MenuText        => AppResource.Common_Menu;
        public string CloseText       => AppResource.CloseCaps;
        public string OptionsText     => AppResource.Common_Options;

        public string PayMemberMenuText    => AppResource.PayMember;
        public string ProcessSaleMenuText  => AppResource.ProcessSale;
        public string DirectoryMenuText    => AppResource.Common_Directory;
        public string MyAccountMenuText    => AppResource.SideMenu_MyAccount;
        public string LogoutMenuText       => AppResource.Common_Logout;
        public string bRewardsMenuText     => AppResource.bRewardsCaps;
        public string GoShoppingMenuText   => AppResource.GoShoppingCaps;
        public string NearMeMenuText       => AppResource.NearMeCaps;

        public List<Promotion> Promotions
        {
            get => _promotions;
            set => SetProperty(ref _promotions, value);
        }

        public List<SideMenuModel> SideMenuList
        {
            get => _sideMenuList;
            set => SetProperty(ref _sideMenuList, value);
        }

        /// <summary>
        /// Set to true after a side menu selection has been handled and to false after a main menu
        /// button has been handled. In both cases it is set only after the awaited action returns.
        /// </summary>
        public bool FromSideMenu { get; set; }

        public SideMenuModel SelectedSideMenu
        {
            get => _selectedSideMenu;
            // SideMenuItemSelected is async void, so this setter returns at its first await. The
            // handler later assigns null here, which re-enters the setter, and it returns at once
            // on null. This lets the same item be tapped twice in a row.
            set { SetProperty(ref _selectedSideMenu, value); SideMenuItemSelected(value); }
        }

        /// <summary>
        /// True only with a non-blank access token, loaded account details, and both PayMember
        /// flags set. GoToPay shows the feature-not-available page when this is false.
        /// </summary>
        private bool IsPayMemberEnabled
	    {
            get
            {
                if (string.IsNullOrWhiteSpace(UserService.AccessToken) || AccountDetails == null)
                    return false;

                return AccountDetails.PayMember && AccountDetails.IsPayMemberEnabled;
            }
        }

        /// <summary>
        /// Same rule as IsPayMemberEnabled, applied to the two ProcessSale flags, and used by
        /// GoToSell.
        /// </summary>
        private bool IsProcessSaleEnabled
        {
            get
            {
                if (string.IsNullOrWhiteSpace(UserService.AccessToken) || AccountDetails == null)
                    return false;

                return AccountDetails.ProcessSale && AccountDetails.IsProcessSaleEnabled;
            }
        }

        /// <summary>
        /// Unlike the two checks above, this one needs no access token. It depends only on the
        /// account's country id matching CountryEnums.Australia, so a New Zealand account gets
        /// false.
        /// </summary>
        private bool IsMemberPlusEnabled
        {
            get
            {
                if (AccountDetails == null) return false;
                
                return AccountDetails.MyCountry != null && AccountDetails.MyCountry.CountryId == (int)CountryEnums.Australia;
            }
        }

        #endregion

        public DashboardViewModel()
        {
            // Copies the saved user language into LanguageService before anything else.
            // InitializeMainView later passes that language to UpdateCategories.
            LanguageService.MyLanguage = UserSettingsService.UserLanguage;

            // The lambda is async, so ExpireApp is awaited inside the message callback. A message
            // with IsExpired false is ignored.
            _authExpiredToken = Messenger.Subscribe<AuthTokenExpiredMessage>(async message =>
            {
                if (message.IsExpired)
                    await ExpireApp();
            },
            MvxReference.Weak,
            "authTokenExpired");

            // Every "dashboard" message rebuilds the side menu and tiles and refetches the
            // balance, not just the label texts.
            _refreshPageToken = Messenger.Subscribe<DashboardMessage>((DashboardMessage message) =>
            {
                RefreshDashboardTexts();
            }, 
            MvxReference.Weak, 
            "dashboard");
        }

        /// <summary>
        /// CreateSideMenu is async void and returns at its first await, so the menu may still be
        /// building while the tiles are replaced. The balance task then reads the new Promotions
        /// list that SetPromotionsOrder just assigned.
        /// </summary>
        private void RefreshDashboardTexts()
        {
            CreateSideMenu();
            // This replaces Promotions, so the balance on the showAccount tile is fetched again.
            SetPromotionsOrder();
            // Not awaited. The balance lands in the showAccount tile later, through a main-thread
            // Promotions notification raised inside UpdateQuickBalance.
            Task.Run(() => UpdateQuickBalance());
            RaisePropertyChanged(nameof(MenuText));
            RaisePropertyChanged(nameof(CloseText));
            RaisePropertyChanged(nameof(OptionsText));
            RaisePropertyChanged(nameof(PayMemberMenuText));
            RaisePropertyChanged(nameof(ProcessSaleMenuText));
            RaisePropertyChanged(nameof(DirectoryMenuText));
            RaisePropertyChanged(nameof(MyAccountMenuText));
            RaisePropertyChanged(nameof(LogoutMenuText));
            RaisePropertyChanged(nameof(bRewardsMenuText));
            RaisePropertyChanged(nameof(GoShoppingMenuText));
            RaisePropertyChanged(nameof(NearMeMenuText));
        }

        protected override void LanguageChanged(string vmName)
        {
            // Clears the header title on every language change, whatever view model name is
            // passed.
            HeaderTitle = "";
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Location tracking is started on each appearance of the view, but only on platforms
            // other than Android.
            if (!IsAndroid)
            {
                LocationService.Start();
            }
        }

        public override Task Initialize()
        {
            // Runs before the base Initialize, and every load it starts is left running rather
            // than awaited.
            InitializeMainView();
            return base.Initialize();
        }

        private void InitializeMainView()
        {
            var accountDetail = AccountDetails;
            // Without an account name nothing is built or loaded. Promotions and SideMenuList stay
            // null, and _hasLoadedDirectoryCategories stays false, so every directory visit takes
            // the 500 ms pause.
            if (string.IsNullOrEmpty(accountDetail?.AccountName)) return;

            MenuButtonCount = UserService.IsNzOrAu ? 6 : 5;
            CanViewMyBCStatement();

            // Passes false because UpdateCountryDatabase is started separately two lines below.
            UpdateUiForNewLanguage(false);
            LoadOffices();
            // Starts with LanguageService.MyLanguage, which the constructor set from the saved
            // user language. UpdateCategories can still replace it with the AppLanguage setting.
            UpdateCategories(LanguageService.MyLanguage);
            UpdateCountryDatabase();
            UpdateLanguageDatabase();
            GetUpdatedBalanceAsync();
        }

        /// <summary>
        /// Each of these three helpers wraps a service call in Task.Run so it runs on the thread
        /// pool. InitializeMainView discards the returned tasks.
        /// </summary>
        private Task LoadOffices()
        {
            return Task.Run(() => OfficeService.GetBrokerages());
        }

        private Task UpdateCountryDatabase()
        {
            return Task.Run(() => CountryService.GetCountries());
        }

        private Task UpdateLanguageDatabase()
        {
            return Task.Run(() => LanguageService.GetLanguages());
        }

        /// <summary>
        /// The saved app language setting, when it has a value, overrides the language passed in,
        /// except for the default language of the fallback reload.
        /// </summary>
        private  Task UpdateCategories(Language language)
        {
            // Example: called with "fr" while the AppLanguage setting holds "de", the categories
            // are fetched for "de". If "de" returns none, the method calls itself with the default
            // language, which skips this override. If that also returns none, nothing further
            // happens and the flag is still set.
            return Task.Run(async () =>
                                {
                                    var languageSetting = UserSettingsService.GetSetting(SettingsTypeEnum.AppLanguage);
                                    // The default-language check is what stops the recursive call
                                    // below from being pulled back to the saved setting.
                                    if (language != ResourceProvider.DefaultLanguage && languageSetting != null && !string.IsNullOrWhiteSpace(languageSetting.Value))
                                    {
                                        var lang = languageSetting.Value;
                                        if (lang != null)
                                            language = new Language(lang);
                                    }

                                    // Starting with an empty list means a failed fetch that the
                                    // user retries falls through to the empty-result branch below.
                                    var categories = new List<VELLELORCategory>();
                                    try
                                    {
                                        // If this throws, categories stays an empty list and the
                                        // fallback below runs when the user picks Retry.
                                        categories = await CategoryService.GetAllCategories(language);
                                        
                                    }
                                    catch (Exception e)
                                    {
                                        // Only the message is written, and only to the debug
                                        // output, before the user is asked to retry or cancel.
                                        Debug.WriteLine(e.Message);
                                        // Cancel keeps the categories already stored and skips the
                                        // fallback.
                                        var result = await AlertService.ConfirmAsync(AppResource.Error_DirectoryCategoryUpdate, null, AppResource.Common_Retry, AppResource.Common_Cancel);
                                        if (!result)
                                        {
                                            // Set here too, so that GoToDirectory does not pause
                                            // after the user has declined to retry.
                                            _hasLoadedDirectoryCategories = true;
                                            return;
                                        }
                                    }

                                    // An empty result, whether from a failure or a language with
                                    // no categories, is never written to the database and triggers
                                    // one reload in the default language.
                                    if (categories.Any())
                                    {
                                        // Only a non-empty result reaches the database, so a
                                        // failed or empty fetch leaves the stored categories as
                                        // they were.
                                        CategoryService.UpdateCategoriesDB(categories);
                                    }
                                    else if (language != ResourceProvider.DefaultLanguage)
                                    {
                                        // Recursive call, once: the default language is not
                                        // overridden by the saved setting and not reloaded again.
                                        await UpdateCategories(ResourceProvider.DefaultLanguage);
                                    }

                                    // On the fallback path this runs after the inner call has
                                    // already set the flag, so it is set twice.
                                    _hasLoadedDirectoryCategories = true;
                                });
        }

        /// <summary>
        /// This is async void, so a Task.Run wrapping it completes at the first await, not when the
        /// balance arrives. The balance is written into the existing tile object in place. Raising
        /// Promotions afterwards is what makes bindings show it, and that is marshalled to the main
        /// thread because callers run this on the thread pool.
        /// </summary>
        private async void UpdateQuickBalance()
        {
            if (Promotions != null)
            {
                // SetPromotionsOrder sets tile codes as plain strings, so this finds the tile only
                // if ToStringValue for CodeEnum.showAccount yields the same text as that literal.
                var promo = Promotions.FirstOrDefault(x => x.ViewCode == CodeEnum.showAccount.ToStringValue());
                if (promo != null)
                {
                    var dashboardDTO = await UserService.GetDashboard();
                    // If no dashboard comes back, the SubTitle keeps its previous value, but the
                    // Promotions notification is still raised.
                    if (dashboardDTO != null)
                        promo.SubTitle = dashboardDTO.Balance;
                    
                    MainThread.BeginInvokeOnMainThread(() => RaisePropertyChanged(nameof(Promotions)));
                }
            }
        }

        /// <summary>
        /// The parameter order differs from the property order: buttonText comes third, before the
        /// two title lines. Every call in this class passes five arguments, so SubTitle starts
        /// empty and only the balance fetch fills it.
        /// </summary>
        private Promotion GetPromotion(string code, string backgroundImage, string buttonText, string titleLine1, string titleLine2, string subTitleLine = "")
        {
            return new Promotion
            {
                ViewCode = code,
                BackgroundImage = backgroundImage,
                TitleLine1 = titleLine1,
                TitleLine2 = titleLine2,
                SubTitle = subTitleLine,
                ButtonText = buttonText
            };
        }

        /// <summary>
        /// Reads AccountDetails.MyCountry.CountryId with no null check, so both must be set before
        /// this runs. Australia and New Zealand get seven tiles; any other id gets five, without
        /// goShopping and nearMe.
        /// </summary>
        private void SetPromotionsOrder()
        {
            var promotions = new List<Promotion>();

            // The id is cast straight to the enum. An id with no matching member lands in the
            // default branch.
            switch ((CountryEnums)AccountDetails.MyCountry.CountryId)
            {
                case CountryEnums.Australia:
                case CountryEnums.NewZealand:
                    promotions.Add(GetPromotion("rewards",
                            Images.background1,
                            AppResource.bRewardsCaps,
                            AppResource.RewardYourBusiness,
                            AppResource.YourFamilyYou));
                    promotions.Add(GetPromotion(
                            "showAccount",
                            Images.background2,
                            AppResource.MyDetailsCaps,
                            AppResource.AvailableBalance,
                            ""));
                    promotions.Add(GetPromotion(
                            "holiday",
                            Images.background3,
                            AppResource.EscapeNowCaps,
                            AppResource.FindYourNext,
                            AppResource.Getaway));
                    promotions.Add(GetPromotion(
                            "property",
                            Images.background4,
                            AppResource.FindPropertiesCaps,
                            AppResource.InvestIn,
                            AppResource.YourFuture));
                    promotions.Add(GetPromotion(
                            "goShopping",
                            Images.background5,
                            AppResource.GoShoppingCaps,
                            AppResource.ShopTil,
                            AppResource.YouDrop));
                    promotions.Add(GetPromotion(
                            "nearMe",
                            Images.background6,
                            AppResource.NearMeCaps,
                            AppResource.TradeAnywhere,
                            AppResource.Anytime));
                    promotions.Add(GetPromotion(
                            "seehow",
                            Images.background7,
                            AppResource.SeeHowCaps,
                            AppResource.ImproveYour,
                            AppResource.Cashflow));
                    break;
                default:
                    // This tile keeps the "rewards" code but shows refer-a-business text. Tapping
                    // it goes to GoToBRewardsPage, which, when UserService does not report NZ or
                    // AU, falls through to GoToReferABusiness(false) and opens the refer-business
                    // URL.
                    promotions.Add(GetPromotion(
                            "rewards",
                            Images.background1,
                            AppResource.ReferABusinessCAPS,
                            AppResource.CantFindIt,
                            AppResource.ProvideIt));
                    promotions.Add(GetPromotion(
                            "showAccount",
                            Images.background2,
                            AppResource.MyDetailsCaps,
                            AppResource.AvailableBalance,
                            ""));
                    promotions.Add(GetPromotion(
                            "holiday",
                            Images.background3,
                            AppResource.EscapeNowCaps,
                            AppResource.FindYourNext,
                            AppResource.Getaway));
                    promotions.Add(GetPromotion(
                            "property",
                            Images.background4,
                            AppResource.FindPropertiesCaps,
                            AppResource.InvestIn,
                            AppResource.YourFuture));
                    promotions.Add(GetPromotion(
                            "seehow",
                            Images.background7,
                            AppResource.SeeHowCaps,
                            AppResource.ImproveYour,
                            AppResource.Cashflow));
                    break;
            }

            // Assigning a new list drops any balance written into the previous list's showAccount
            // tile. That is why each caller starts a new balance fetch afterwards.
            Promotions = promotions;
        }

        private Task GetUpdatedBalanceAsync()
        {
            // The returned task completes as soon as UpdateQuickBalance reaches its first await,
            // because that method is async void. The task does not track the balance itself.
            return Task.Run(() =>
                            {
                                UpdateQuickBalance();
                            });
        }

        private void UpdateUiForNewLanguage(bool updateCountries)
        {
            // The tiles are built first so that the balance fetch started at the end can find the
            // new showAccount tile.
            SetPromotionsOrder();
            CreateSideMenu();
            if (updateCountries)
                UpdateCountryDatabase();

            Task.Run(() => UpdateQuickBalance());
        }

        /// <summary>
        /// Items are collected in a local list, and SideMenuList is assigned only after the awaited
        /// checks. This means bindings see one complete list. AccountDetails is read without a null
        /// check. ShowSeparator marks the last item of a group.
        /// </summary>
        private async void CreateSideMenu()
        {
            var tempSideMenuList = new List<SideMenuModel>();
            
            if (AccountDetails.IsDashboardEnabled)
            {
                tempSideMenuList.Add(
                    new SideMenuModel
                    {
                        Name = AppResource.SideMenu_MyAccount.ToUpper(),
                        Icon = Images.ic_idcard,
                        Code = CodeEnum.showAccount,
                        ShowArrowIcon = true
                    });
            }

            // The statement entry needs both async checks to pass. The second check runs only when
            // the first is true.
            if (await UserService.IsMobileInMobileEnabled())
            {
                if (await UserService.CanUserViewMyBCStatement())
                {
                    tempSideMenuList.Add(
                        new SideMenuModel
                        {
                            Name = AppResource.MyStatementCaps,
                            Icon = Images.documentation,
                            Code = CodeEnum.myStatement,
                            ShowArrowIcon = true
                        });
                }
            }

            var favoriteSideMenu = new SideMenuModel
            {
                Name = AppResource.SideMenu_MyFavourites.ToUpper(),
                Icon = Images.heart,
                Code = CodeEnum.showFavourites,
                ShowArrowIcon = true
            };

            // Read once so that every separator and item in this build agrees on whether the
            // marketplace is live.
            bool isMarketplaceAvailable = MerchantCreditService.IsMarketPlaceLive;
            favoriteSideMenu.ShowSeparator = isMarketplaceAvailable;
            tempSideMenuList.Add(favoriteSideMenu);

            var directorySideMenu = new SideMenuModel
            {
                Name = AppResource.Common_Directory.ToUpper(),
                Icon = Images.map,
                Code = CodeEnum.directory,
                ShowArrowIcon = true
            };

            // With the marketplace live, the group after Favourites is Directory, eVoucher, Near
            // Me and Go Shopping, ending with a separator. Without it, Directory alone closes the
            // group.
            if (isMarketplaceAvailable)
            {
                tempSideMenuList.Add(directorySideMenu);

                tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = AppResource.Common_eVoucher.ToUpper(),
                    Icon = Images.voucher,
                    Code = CodeEnum.wallet,
                    ShowArrowIcon = true
                });

                tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = AppResource.Common_NearMe.ToUpper(),
                    Icon = Images.gps,
                    Code = CodeEnum.search,
                    ShowArrowIcon = true
                });

                tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = AppResource.GoShoppingCaps,
                    Icon = Images.cart,
                    Code = CodeEnum.marketplace,
                    ShowArrowIcon = true,
                    ShowSeparator = true
                });
            }
            else
            {
                directorySideMenu.ShowSeparator = true;
                tempSideMenuList.Add(directorySideMenu);
            }

            // The separator here is needed only when the marketplace is off, because otherwise the
            // bRewards item follows and closes the group.
            if (IsMemberPlusEnabled)
            {
                tempSideMenuList.Add(
                    new SideMenuModel
                    {
                        Name = MenuLinks.MembersPlus.ToLinkText(),
                        Icon = Images.add,
                        Code = CodeEnum.showMembersPLUS,
                        ShowArrowIcon = true,
                        ShowSeparator = !isMarketplaceAvailable
                    });
            }

            if (isMarketplaceAvailable)
            {
                tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = AppResource.bRewardsCaps,
                    Icon = Images.earn,
                    Code = CodeEnum.bRewards,
                    ShowArrowIcon = true,
                    ShowSeparator = true
                });
            }


            tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = AppResource.Education_BannerTitle.ToUpper(),
                    Icon = Images.mortarboard,
                    Code = CodeEnum.showEducation,
                    ShowArrowIcon = true
                });

            // The What's On item is added only when the URL is non-blank. It and the three link
            // items below all share CodeEnum.blank, so SideMenuItemSelected tells them apart by
            // Name.
            var whatsOnUrl = UrlHelper.GetWhatsOnUrl();
            if (!string.IsNullOrWhiteSpace(whatsOnUrl))
            {
                tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = MenuLinks.WhatsOn.ToLinkText(),
                    Icon = Images.calendardate,
                    Code = CodeEnum.blank,
                    ShowArrowIcon = true
                });
            }

            tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = AppResource.ReferABusinessCAPS,
                    Icon = Images.introduction_logo,
                    Code = CodeEnum.referABusiness,
                    ShowArrowIcon = true
                });

            tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = AppResource.Common_Offices.ToUpper(),
                    Icon = Images.business,
                    Code = CodeEnum.showOffices,
                    ShowArrowIcon = true,
                    ShowSeparator = true
                });

            // This one's display text must match MenuLinks.TermsAndConditions.ToLinkText(),
            // because that text is what the default branch of SideMenuItemSelected compares
            // against.
            tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = MenuLinks.TermsAndConditions.ToLinkText(),
                    Icon = Images.documentation,
                    Code = CodeEnum.blank,
                    ShowArrowIcon = true,
                    ShowSeparator = true
                });

            tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = MenuLinks.Travel.ToLinkText(),
                    Icon = Images.travel,
                    Code = CodeEnum.blank,
                    ShowArrowIcon = true
                });

            tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = MenuLinks.RealEstate.ToLinkText(),
                    Icon = Images.fields,
                    Code = CodeEnum.blank,
                    ShowArrowIcon = true,
                    ShowSeparator = true
                });

            tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = AppResource.Settings_BannerTitle.ToUpper(),
                    Icon = Images.settings,
                    Code = CodeEnum.showSettings,
                    ShowArrowIcon = true
                });

            tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = AppResource.About_BannerTitle.ToUpper(),
                    Icon = Images.info,
                    Code = CodeEnum.showAbout,
                    ShowArrowIcon = true,
                    ShowSeparator = true
                });

            // The logout item is the only entry without an arrow icon.
            tempSideMenuList.Add(
                new SideMenuModel
                {
                    Name = AppResource.Common_Logout,
                    Icon = Images.ic_lock,
                    Code = CodeEnum.logout
                });

            SideMenuList = tempSideMenuList;
        }

        /// <summary>
        /// Dispatches on the item's Code. On non-Android platforms most branches increment
        /// ShowSideMenuTrigger before acting. Members Plus, Near Me, marketplace and the blank-code
        /// links do not, refer-a-business does so only for NZ or AU, and logout does so on every
        /// platform.
        /// </summary>
        private async void SideMenuItemSelected(SideMenuModel setting)
        {
            // This return is reached when the reset at the end assigns null back through
            // SelectedSideMenu.
            if (setting == null) return;

            switch (setting.Code)
            {
                case CodeEnum.referABusiness:
                    if (UserService.IsNzOrAu && !IsAndroid)
                    {
                        ShowSideMenuTrigger++;
                    }
                    // For NZ or AU this leads into GoToBRewardsPage. Otherwise it opens the
                    // refer-business URL.
                    await GoToReferABusiness(UserService.IsNzOrAu);
                    break;
                case CodeEnum.showAccount:
                    if (!IsAndroid)
                    {
                        ShowSideMenuTrigger++;
                    }
                    await GoToAccount();
                    break;
                case CodeEnum.myStatement:
                    if (!IsAndroid)
                    {
                        ShowSideMenuTrigger++;
                    }
                    await GoToMyStatement();
                    break;
                case CodeEnum.bRewards:
                    if (!IsAndroid)
                    {
                        ShowSideMenuTrigger++;
                    }
                    await GoToBRewardsPage();
                    break;
                case CodeEnum.showMembersPLUS:
                    GoToMembersPlusUrl();
                    break;
                case CodeEnum.showEducation:
                    if (!IsAndroid)
                    {
                        ShowSideMenuTrigger++;
                    }
                    await GoToEducation();
                    break;
                case CodeEnum.showSettings:
                    if (!IsAndroid)
                    {
                        ShowSideMenuTrigger++;
                    }
                    await GoToSettings();
                    break;
                case CodeEnum.showFavourites:
                    if (!IsAndroid)
                    {
                        ShowSideMenuTrigger++;
                    }
                    // Not awaited, so FromSideMenu and the selection reset run without waiting for
                    // the favourites page.
                    GoToFavourites();
                    break;
                case CodeEnum.showOffices:
                    if (!IsAndroid)
                    {
                        ShowSideMenuTrigger++;
                    }
                    await GoToOffices();
                    break;
                case CodeEnum.showAbout:
                    if (!IsAndroid)
                    {
                        ShowSideMenuTrigger++;
                    }
                    await GoToAbout();
                    break;
                case CodeEnum.search:
                    GoToNearMe();
                    break;
                case CodeEnum.marketplace:
                    GoToShoppingUrl();
                    break;
                case CodeEnum.logout:
                    // The toast appears before the subscription is disposed and before GoToLogout
                    // is awaited.
                    AlertService.Toast(AppResource.LoggingOutUser);

                    ShowSideMenuTrigger++;
                    // Disposed before logout so the rebuild handler cannot run against cleared
                    // account details; a second logout finds it already gone.
                    _refreshPageToken?.Dispose();
                    _refreshPageToken = null;
                    await GoToLogout(this);
                    break;
                case CodeEnum.directory:
                    if (!IsAndroid)
                    {
                        ShowSideMenuTrigger++;
                    }
                    await GoToDirectory();
                    break;
                case CodeEnum.wallet:
                    if (!IsAndroid)
                    {
                        ShowSideMenuTrigger++;
                    }
                    await GoToeVouchers();
                    break;
                default:
                    // These items all have CodeEnum.blank, so the match is on the display Name,
                    // compared against the same ToLinkText values that CreateSideMenu used. A name
                    // that matches none of them does nothing.
                    if (setting.Name == MenuLinks.WhatsOn.ToLinkText())
                    {
                        ViewHelper.RaiseShowUrl(UrlHelper.GetWhatsOnUrl());
                    }
                    else if (setting.Name == MenuLinks.TermsAndConditions.ToLinkText())
                    {
                        ViewHelper.RaiseShowUrl(UrlHelper.GetTermsAndConditionsUrl());
                    }
                    else if (setting.Name == MenuLinks.Travel.ToLinkText())
                    {
                        ViewHelper.RaiseShowUrl(UrlHelper.GetTravelUrl());
                    }
                    else if (setting.Name == MenuLinks.RealEstate.ToLinkText())
                    {
                        ViewHelper.RaiseShowUrl(UrlHelper.GetRealEstateUrl());
                    }
                    break;
            }

            // Runs only after the chosen branch's awaited navigation or dialog has finished.
            FromSideMenu = true;
            SelectedSideMenu = null;
        }

        /// <summary>
        /// The string codes match the ViewCode values of the promotion tiles plus a few button
        /// codes. Any unlisted code is passed to the base implementation. This is async void, so
        /// awaited steps finish after the caller returns.
        /// </summary>
        public override async void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "logout":
                    await GoToLogout(this);
                    break;
                case "close":
                    // Goes to the Close override below, which clears credentials and opens the
                    // login page.
                    Close(this);
                    break;
                case "holiday":
                    GoToTravelUrl();
                    break;
                case "property":
                    GoToRealEstateUrl();
                    break;
                case "seehow":
                    GoToSeeHowUrl();
                    break;
                case "goShopping":
                    GoToShoppingUrl();
                    break;
                case "rewards":
                    await GoToBRewardsPage();
                    break;
                case "sideMenuTrigger":
                    ShowSideMenuTrigger++;
                    break;
                case "showAccount":
                    await GoToAccount();
                    break;
                case "pay":
                    await GoToPay();
                    break;
                case "sell":
                    await GoToSell();
                    break;
                case "directory":
                    await GoToDirectory();
                    break;
                case "wallet":
                    await GoToeVouchers();
                    break;
                case "nearMe":
                    GoToNearMe();
                    break;
                case "referABusiness":
                    await GoToReferABusiness(UserService.IsNzOrAu);
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }

            // Set only after the awaited action finishes, the opposite value of the one set by the
            // side menu handler.
            FromSideMenu = false;
        }

        private void GoToSeeHowUrl()
        {
            ViewHelper.RaiseShowUrl(UrlHelper.GetSeeHowUrl());
        }

        private void GoToRealEstateUrl()
        {
            ViewHelper.RaiseShowUrl(UrlHelper.GetRealEstateUrl());
        }

        public void GoToTravelUrl()
        {
            ViewHelper.RaiseShowUrl(UrlHelper.GetTravelUrl());
        }

        private void GoToMembersPlusUrl()
        {
            ViewHelper.RaiseShowUrl(UrlHelper.GetMembersPlusUrl());
        }

        private void GoToShoppingUrl()
        {
            // The auth token from GetAuthToken(false) is appended as the _d query parameter of the
            // marketplace URL.
            var url = UrlConstants.MarketplaceGoShoppingUrl + "/?_d=" + UserService.GetAuthToken(false);
            ViewHelper.RaiseShowUrl(url, false);
        }

        private async Task GoToAbout()
        {
            await NavigationService.Navigate<AboutAppViewModel>();
        }

        private async Task GoToOffices()
        {
            await NavigationService.Navigate<OfficesListViewModel>();
        }

        private async void GoToNearMe()
        {
            // Builds the marketplace search URL with the same token parameter and opens it in the
            // in-app browser, titled with the Near Me text.
            var url = UrlConstants.MarketplaceSearchUrl + "/?_d=" + UserService.GetAuthToken(false);
            ViewHelper.ShowInAppBrowser(url, AppResource.NearMeCaps);
        }

        private async Task GoToSettings()
        {
            await NavigationService.Navigate<SettingsViewModel>();
        }

        private async Task GoToEducation()
        {
            await NavigationService.Navigate<EducationListViewModel>();
        }

        private async Task GoToPay()
        {
            // When pay is not allowed, the user sees the feature-not-available page with the pay
            // feature's name instead of the pay page.
            if (!IsPayMemberEnabled)
            {
                await GoToFeatureNotAvailablePage(AppResource.FeatureNotAvailable_PayMemberFeature);
            }
            else
            {
                await NavigationService.Navigate<PayMemberViewModel>();
            }
        }

        private async Task GoToSell()
        {
            if (!IsProcessSaleEnabled)
            {
                await GoToFeatureNotAvailablePage(AppResource.FeatureNotAvailable_SaleFeature);
            }
            else
            {
                await NavigationService.Navigate<ProcessSaleViewModel>();
            }
        }

        private async Task GoToDirectory()
        {
            // A single fixed 500 ms pause rather than a wait for the load to finish. Navigation
            // happens whether or not the categories have loaded by then.
            if (!_hasLoadedDirectoryCategories)
                await Task.Delay(500);

            await NavigationService.Navigate<DirectoryMainCategoryListViewModel>();
        }

        private async Task GoToeVouchers()
        {
            // Checks the marketplace flag at tap time, so the result can differ from the one used
            // when the menu was built.
            if (MerchantCreditService.IsMarketPlaceLive)
                await NavigationService.Navigate<VouchersViewModel>();
            else
                await GoToFeatureNotAvailablePage(AppResource.WalletView_BannerTitle);
        }

        private async Task GoToReferABusiness(bool isNzOrAu)
        {
            // Calls GoToBRewardsPage, which checks IsNzOrAu again. If that check fails, it calls
            // back here with false, so the chain stops at the URL.
            if (isNzOrAu)
            {
                await GoToBRewardsPage();
            }
            else
            {
                ViewHelper.RaiseShowUrl(UrlHelper.GetReferBusinessUrl());
            }
        }


        private async Task GoToAccount()
        {
            await NavigationService.Navigate<AccountDetailViewModel>();
        }

        private async Task GoToMyStatement()
        {
            // The loading overlay stays up across the fetch, the minimum wait and the navigation.
            // Progress reports complete only after navigation returns.
            await AlertService.ShowLoading(AppResource.Common_Loading, async progress =>
            {
                // aim to be in this loader mode for at least 0.5s
                var watch = Stopwatch.StartNew();

                await MyStatementService.GetInvoiceSeries(24);

                watch.Stop();
                var elapsedMs = watch.ElapsedMilliseconds;

                // Example: a 120 ms fetch adds a 380 ms delay, giving 500 ms in total. A fetch of
                // 500 ms or more adds no delay.
                if (elapsedMs < 500)
                    await Task.Delay(500 - (int)elapsedMs);

                await NavigationService.Navigate<MyStatementViewModel>();
                progress.Report(1d);
            });
        }

        private void GoToFavourites()
        {
            // CategoryId 0 together with ShowFavourites true is the parameter set the listing page
            // is given for the favourites view.
            var param = new DirectoryListParams
            {
                BannerImageName = Images.heart,
                SearchDisplayText = AppResource.Common_Favourites.ToUpper(),
                ShowFavourites = true,
                CategoryId = 0
            };
            // The returned task is not awaited, so this method returns before navigation
            // completes.
            NavigationService.Navigate<DirectoryListingListViewModel, DirectoryListParams>(param);
        }

        private async Task GoToBRewardsPage()
        {
            if (UserService.IsNzOrAu) 
            {
                // The agreement and the points transactions are fetched one after the other under
                // the loading overlay. Both are awaited before any navigation happens.
                await AlertService.ShowLoading(AppResource.Common_Loading, async progress =>
                {
                    await CanViewMyBCStatement();
                    var agreement = await bRewardsService.GetAgreement();
                    var rewardActivityDto = await bRewardsService.GetbPointsTransactions();

                    // Navigation needs only the agreement. The transactions are passed as they
                    // came back, even if null. A missing agreement shows a general error alert
                    // instead.
                    if (agreement != null)
                    {
                        await NavigationService.Navigate<BRewardsViewModel, BRewardsParams>(new BRewardsParams { AgreementDto = agreement, RewardActivity = rewardActivityDto });
                    }
                    else
                    {
                        AlertService.Alert(AppResource.Error_Other);
                    }
                    progress.Report(1d);
                });
            }
            else
            {
                await GoToReferABusiness(false);
            }
        }

        private async Task GoToFeatureNotAvailablePage(string title)
        {
            // The title string is passed through as the feature name resource string shown by that
            // page.
            await NavigationService.Navigate<FeatureNotAvailableViewModel, FeatureNotAvailableParams>(
                new FeatureNotAvailableParams
                {
                    FeatureNameResourceString = title
                });
        }

        public override void Close(MvxViewModel mvxViewModel)
        {
            // Credentials are cleared before the login page is requested. The navigation is not
            // awaited, and this view model is closed right after.
            UserService.ResetCredentials();
            NavigationService.Navigate<LoginViewModel>();
            base.Close(this);
        }
    }
}
