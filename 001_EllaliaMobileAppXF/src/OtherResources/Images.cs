/*
 * Builds each platform's image file names once, at type initialization, from
 * Device.RuntimePlatform. Most fields go through GetResourceLocation, which picks the Android name
 * on Android and the other name on every other platform, each with its own extension. Fields given
 * a single name use the same file on every platform with a .png extension. If a file is renamed in
 * one platform's resources, the matching argument here must change too.
 */
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.OtherResources
{
    public class Images
    {
        /// <summary>
        /// Built directly rather than through GetResourceLocation, because the file is .json and
        /// only non-Android platforms add the Assets/ folder.
        /// </summary>
        public static string web_loading = Device.RuntimePlatform == Device.Android ? "web_loading.json" : "Assets/web_loading.json";
        /// <summary>
        /// Category images use a CategoryImages/ folder path outside Android and a flat name with a
        /// cat_ prefix on Android. For example, aboutus is cat_about.png on Android and
        /// CategoryImages/AboutUs.png elsewhere.
        /// </summary>
        public static string aboutus = GetResourceLocation("CategoryImages/AboutUs", "cat_about");
        public static string blog = GetResourceLocation("CategoryImages/Blog", "cat_blog");
        public static string magazine = GetResourceLocation("CategoryImages/Magazine", "cat_magazine");
        public static string privacy = GetResourceLocation("CategoryImages/Privacy", "cat_privacy");
        public static string rules = GetResourceLocation("CategoryImages/Rules", "cat_rules");
        public static string tips = GetResourceLocation("CategoryImages/Tips", "cat_tips");
        /// <summary>
        /// The two entries that pass their own extensions use png outside Android and jpg on
        /// Android. So loginBackground is background07.jpg on Android and LoginBackground.png
        /// elsewhere.
        /// </summary>
        public static string background01 = GetResourceLocation("Background0", "background01", "png", "jpg");
        public static string loginBackground = GetResourceLocation("LoginBackground", "background07", "png", "jpg");
        /// <summary>
        /// Capitalized names outside Android and lowercase names on Android, with png on both.
        /// background7 resolves to background7.png, a different Android file from the
        /// background07.jpg used by loginBackground.
        /// </summary>
        public static string background1 = GetResourceLocation("Background1", "background1");
        public static string background2 = GetResourceLocation("Background2", "background2");
        public static string background3 = GetResourceLocation("Background3", "background3");
        public static string background4 = GetResourceLocation("Background4", "background4");
        public static string background5 = GetResourceLocation("Background5", "background5");
        public static string background6 = GetResourceLocation("Background6", "background6");
        public static string background7 = GetResourceLocation("Background7", "background7");
        /// <summary>
        /// Single-name form: limegreenseparator.png on every platform.
        /// </summary>
        public static string limegreenseparator = GetResourceLocation("limegreenseparator");
        /// <summary>
        /// ButtonImages/ folder paths outside Android versus flat names on Android, mostly with an
        /// ic_ prefix. For instance, credit_card is ic_creditcard.png on Android and
        /// ButtonImages/creditcard.png elsewhere.
        /// </summary>
        public static string bPoints_icon = GetResourceLocation("ButtonImages/bPoints_icon", "bPoints_icon");
        public static string left = GetResourceLocation("ButtonImages/left", "ic_left");
        public static string info_circle = GetResourceLocation("ButtonImages/info_circle", "ic_info_circle");
        public static string ellalia = GetResourceLocation("ButtonImages/ellalia", "ic_ellalia");
        public static string credit_card = GetResourceLocation("ButtonImages/creditcard", "ic_creditcard");
        public static string selected_circle = GetResourceLocation("ButtonImages/selected_circle", "selected_circle");
        public static string unselected_circle = GetResourceLocation("ButtonImages/unselected_circle", "unselected_circle");
        public static string graySquare = GetResourceLocation("GraySquare");
        public static string ellalia_placeholder = GetResourceLocation("ellalia_placeholder");
        public static string greenTick = GetResourceLocation("GreenTick", "ic_greentick");

        /// <summary>
        /// The same file name on every platform.
        /// </summary>
        public static string your_business_banner = GetResourceLocation("your_business_banner");
        public static string lock_icon = GetResourceLocation("lock_icon");
        public static string gift_icon = GetResourceLocation("gift_icon");
        public static string star_icon = GetResourceLocation("star_icon");
        public static string activities_icon = GetResourceLocation("ButtonImages/activities_icon", "activities_icon");
        public static string next = GetResourceLocation("ButtonImages/next", "ic_next");
        public static string back = GetResourceLocation("ButtonImages/back", "ic_back");
        public static string current_location_marker = GetResourceLocation("ButtonImages/current_location_marker", "current_location_marker");
        public static string current_location = GetResourceLocation("ButtonImages/current_location", "current_location");
        public static string markers_soft_shadow = GetResourceLocation("ButtonImages/markers_soft_shadow", "markers_soft_shadow");
        /// <summary>
        /// ic_idcard.png on Android and ButtonImages/idcard.png elsewhere.
        /// </summary>
        public static string ic_idcard = GetResourceLocation("ButtonImages/idcard", "ic_idcard");
        


        /// <summary>
        /// The same name on all platforms, unlike the ButtonImages entries that follow.
        /// </summary>
        public static string dark_gray_circle = GetResourceLocation("dark_gray_circle");
        public static string disclosure = GetResourceLocation("ButtonImages/disclosure", "ic_disclosure");
        public static string addressbook = GetResourceLocation("ButtonImages/addressbook", "ic_addressbook");
        public static string heart = GetResourceLocation("ButtonImages/heart", "ic_heart");
        public static string heartsolid = GetResourceLocation("ButtonImages/heartsolid", "ic_heartsolid");
        public static string internet = GetResourceLocation("ButtonImages/internet", "ic_internet");
        public static string map = GetResourceLocation("ButtonImages/map", "ic_map");
        public static string phone = GetResourceLocation("ButtonImages/phone", "ic_phone");
        public static string shop = GetResourceLocation("ButtonImages/shop", "ic_shop");
        public static string bag = GetResourceLocation("ButtonImages/bag", "ic_bag");
        public static string info = GetResourceLocation("ButtonImages/info", "ic_info");
        public static string user = GetResourceLocation("ButtonImages/user", "ic_user");
        public static string fax = GetResourceLocation("ButtonImages/fax", "ic_fax");
        public static string mail = GetResourceLocation("ButtonImages/mail", "ic_mail");
        public static string mortarboard = GetResourceLocation("ButtonImages/mortarboard", "ic_mortarboard");
        public static string business = GetResourceLocation("ButtonImages/business", "ic_business");
        public static string settings = GetResourceLocation("ButtonImages/settings", "ic_settings");
        public static string menu = GetResourceLocation("ButtonImages/menu", "ic_menu");
        public static string cross = GetResourceLocation("ButtonImages/cross", "ic_cross");
        public static string voucher = GetResourceLocation("ButtonImages/voucher", "ic_voucher");
        public static string gps = GetResourceLocation("ButtonImages/gps", "ic_gps");
        public static string cart = GetResourceLocation("ButtonImages/cart", "ic_cart");
        public static string add = GetResourceLocation("ButtonImages/add", "ic_add");
        public static string earn = GetResourceLocation("ButtonImages/earn", "earn");
        public static string calendardate = GetResourceLocation("ButtonImages/calendardate", "ic_calendardate");
        /// <summary>
        /// The non-Android name has a hyphen, introduction-logo.png under ButtonImages/, while
        /// Android uses introduction_logo.png.
        /// </summary>
        public static string introduction_logo = GetResourceLocation("ButtonImages/introduction-logo", "introduction_logo");
        public static string documentation = GetResourceLocation("ButtonImages/documentation", "ic_documentation");
        public static string travel = GetResourceLocation("ButtonImages/travel", "ic_travel");
        public static string fields = GetResourceLocation("ButtonImages/fields", "ic_fields");
        public static string ic_lock = GetResourceLocation("ButtonImages/lock", "ic_lock");
        public static string archive = GetResourceLocation("ButtonImages/archive", "ic_archive");
        public static string search = GetResourceLocation("ButtonImages/search", "ic_search");
        public static string invoice = GetResourceLocation("ButtonImages/invoice", "ic_invoice");
        /// <summary>
        /// No folder and no prefix: HorizontalLogoBlack.png on every platform.
        /// </summary>
        public static string horizontalLogoBlack = GetResourceLocation("HorizontalLogoBlack");

        /// <summary>
        /// Mixed-case membersPLUS/ folder paths outside Android and flat lowercase names on
        /// Android, for example exportplus.png.
        /// </summary>
        public static string membersplusheader = GetResourceLocation("membersPLUS/membersPLUS", "membersplusheader");
        public static string exportplus = GetResourceLocation("membersPLUS/exportPLUS", "exportplus");
        public static string travelplus = GetResourceLocation("membersPLUS/travelPLUS", "travelplus");
        public static string financeplus = GetResourceLocation("membersPLUS/financePLUS", "financeplus");

        public static string earnbanner = GetResourceLocation("EarnBanner");
        /// <summary>
        /// Both names are equal, so this gives open_shop.png everywhere, the same result as the
        /// single-name form.
        /// </summary>
        public static string open_shop = GetResourceLocation("open_shop", "open_shop");
        /// <summary>
        /// The same long name on both platforms, but still under ButtonImages/ outside Android.
        /// </summary>
        public static string btn_apple = GetResourceLocation("ButtonImages/apple_white_logo_masked_rounded_rect", "apple_white_logo_masked_rounded_rect");
        public static string btn_facebook = GetResourceLocation("btn_facebook");
        public static string btn_microsoft = GetResourceLocation("btn_microsoft");
        public static string btn_google = GetResourceLocation("btn_google");

        /// <summary>
        /// Compares only against Device.Android, so iOS and any other platform take the first name
        /// and extension; both extensions default to png. ("ButtonImages/left", "ic_left") gives
        /// ic_left.png on Android and ButtonImages/left.png elsewhere.
        /// </summary>
        static string GetResourceLocation(string iosResource, string androidResource, string iosExtension = "png", string androidExtension = "png")
        {
            return Device.RuntimePlatform == Device.Android ? $"{androidResource}.{androidExtension}" : $"{iosResource}.{iosExtension}";
        }

        /// <summary>
        /// Chosen for single-argument calls, because the other overload needs two names. It appends
        /// .png with no platform check, and a call with no argument yields just ".png".
        /// </summary>
        static string GetResourceLocation(string defaultResource = null)
        {
            return $"{defaultResource}.png";
        }
    }
}
