/*
 * Declares the server's REST endpoints as a Refit interface, from which Refit builds the HTTP
 * client at runtime. Each method's attribute gives the HTTP verb and a path relative to the
 * client's base address. Braced placeholders are filled from the parameters of the same name, and
 * arguments marked [Body] are serialized into the request body. Every call returns the raw
 * HttpResponseMessage, so checking the status and reading the content is left to the caller.
 * IWebService.GetResponseAsync takes exactly such a pending response task and yields a typed
 * ApiResponseMessage.
 */
using System.Threading.Tasks;
using System.Net.Http;
using Refit;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Enums;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IWebApi
    {
        [Get("/Account/Details")]
        Task<HttpResponseMessage> GetAccount();

        [Get("/Dashboard")]
        Task<HttpResponseMessage> GetDashboard();

        /// <summary>
        /// Each placeholder name must match a parameter name, because Refit rejects a route with an
        /// unmatched placeholder. Renaming only the parameter or only the placeholder therefore
        /// breaks creation of the client.
        /// </summary>
        [Get("/Online/Transaction/{transactionId}")]
        Task<HttpResponseMessage> GetTransactionInfo(int transactionId);

        /// <summary>
        /// Paging is fixed in the route: only the first 99 entries (skip 0, size 99) are ever
        /// requested, and no parameter can change that.
        /// </summary>
        [Get("/AddressBook?skip=0&size=99")]
        Task<HttpResponseMessage> GetAddressBook();

        /// <summary>
        /// The language goes into the path as a plain string, so the caller must format it the way
        /// the route expects.
        /// </summary>
        [Get("/Categories/Directory/Group/Mobile/{lang}")]
        Task<HttpResponseMessage> GetAllCategories(string lang);

        [Get("/Languages")]
        Task<HttpResponseMessage> GetLanguages();

        [Get("/Countries/Operational")]
        Task<HttpResponseMessage> GetCountries();

        /// <summary>
        /// This overload narrows the offices to one country id, and the parameterless overload
        /// below requests them all.
        /// </summary>
        [Get("/EllaliaOffices/{countryId}")]
        Task<HttpResponseMessage> GetBrokerages(int countryId);

        [Get("/EllaliaOffices")]
        Task<HttpResponseMessage> GetBrokerages();

        [Get("/Online/Transaction/History")]
        Task<HttpResponseMessage> GetTransactionHistory();

        [Get("/Lookup/Country/{countryId}/location/suggestion/{search}")]
        Task<HttpResponseMessage> GetLocationSuggestions(int countryId, string search);

        [Get("/Person/{personId}/DirectoryFavourites")]
        Task<HttpResponseMessage> GetFavouriteDirectoryListings(int personId);

        /// <summary>
        /// Coordinates, the result cap and the language are path segments, while categoryId goes
        /// into the query string. The group=mobile and overrideReplacedWord=false flags are fixed
        /// in the template.
        /// </summary>
        [Get("/Search/Directory/lat/{latitude}/lon/{longitude}/top/{directoryMaxTop}/Language/{lang}?categoryId={categoryId}&group=mobile&overrideReplacedWord=false")]
        Task<HttpResponseMessage> GetDirectoryListings(double latitude, double longitude, int directoryMaxTop, string lang, int categoryId);

        [Get("/Person")]
        Task<HttpResponseMessage> GetMe();

        /// <summary>
        /// Both notification calls post the same TransactionNotification shape and differ only in
        /// their route.
        /// </summary>
        [Post("/PayMember/Notify")]
        Task<HttpResponseMessage> SendPayNotification([Body]TransactionNotification content);

        [Post("/ProcessSale/Notify")]
        Task<HttpResponseMessage> SendSaleNotification([Body] TransactionNotification content);

        [Post("/AddressBook")]
        Task<HttpResponseMessage> SaveToAddressBook([Body] AddressBook addressBook);

        [Post("/Online/Transaction/External/Create")]
        Task<HttpResponseMessage> BucqiCreateTransaction([Body] ExternalTransactionIntent externalReference);

        /// <summary>
        /// This call and CompleteManualSale send the same CurrentOnlineTransactionDto body; only
        /// the route differs.
        /// </summary>
        [Post("/Online/Transaction/Process")]
        Task<HttpResponseMessage> PayOnlineTransaction([Body] CurrentOnlineTransactionDto transaction);

        [Post("/Online/Transaction/Manual/Process")]
        Task<HttpResponseMessage> CompleteManualSale([Body] CurrentOnlineTransactionDto transaction);

        [Post("/Online/Transaction/Customer/Create")]
        Task<HttpResponseMessage> CustomerCreateTransaction([Body] CustomerTransactionIntent transaction);

        [Post("/Online/Transaction/Update")]
        Task<HttpResponseMessage> UpdateTransactionStatus([Body] CurrentOnlineTransactionDto transaction);

        [Post("/Online/Transaction/Merchant/Create")]
        Task<HttpResponseMessage> MerchantCreateTransaction([Body] MerchantTransactionIntent transaction);

        [Post("/Online/Transaction/Merchant/Manual/Create")]
        Task<HttpResponseMessage> CreateManualSale([Body] ManualTransactionIntent transaction);

        [Post("/Validate/Merchant")]
        Task<HttpResponseMessage> ValidateMerchant([Body] GBTransaction transaction);

        [Post("/Process/Transaction/PayMember")]
        Task<HttpResponseMessage> PayMember([Body] GBTransaction transaction);

        [Post("/Favourites")]
        Task<HttpResponseMessage> AddFavourite([Body] FavoriteParams directoryFavourite);

        /// <summary>
        /// The favourite to delete is named only by its id in the path, and no body is sent.
        /// </summary>
        [Delete("/Favourites/{favouriteId}")]
        Task<HttpResponseMessage> RemoveFavourite(int favouriteId);

        /// <summary>
        /// The single id string becomes the value of the ids query parameter.
        /// </summary>
        [Get("/Search?ids={id}")]
        Task<HttpResponseMessage> GetListing(string id);

        /// <summary>
        /// Search routes come in pairs, with and without the Mobile path segment. The WithSearch
        /// form adds a what= term and the fixed flags, and the WithoutSearch form sends only path
        /// segments.
        /// </summary>
        [Get("/Search/Directory/Mobile/lat/{latitude}/lon/{longitude}/top/{directoryMaxTop}/Language/{lang}?what={search}&group=mobile&overrideReplacedWord=false")]
        Task<HttpResponseMessage> GetMobileDirectoryListingsWithSearch(double latitude, double longitude, int directoryMaxTop, string lang, string search);

        [Get("/Search/Directory/Mobile/lat/{latitude}/lon/{longitude}/top/{directoryMaxTop}/Language/{lang}")]
        Task<HttpResponseMessage> GetMobileDirectoryListingsWithoutSearch(double latitude, double longitude, int directoryMaxTop, string lang);

        [Get("/Search/Directory/lat/{latitude}/lon/{longitude}/top/{directoryMaxTop}/Language/{lang}?what={search}&group=mobile&overrideReplacedWord=false")]
        Task<HttpResponseMessage> GetDirectoryListingsWithSearch(double latitude, double longitude, int directoryMaxTop, string lang, string search);

        [Get("/Search/Directory/lat/{latitude}/lon/{longitude}/top/{directoryMaxTop}/Language/{lang}")]
        Task<HttpResponseMessage> GetDirectoryListingsWithoutSearch(double latitude, double longitude, int directoryMaxTop, string lang);

        /// <summary>
        /// Here the location text is the where path segment and the country name goes into the
        /// query. This variant filters by categoryId, and the next one filters by a free-text
        /// search term.
        /// </summary>
        [Get("/Search/Directory/where/{where}/Language/{lang}?country={countryName}&categoryId={categoryId}&group=mobile&overrideReplacedWord=false")]
        Task<HttpResponseMessage> GetDirectoryListingsWithCountryName(string countryName, string where, string lang, int categoryId);

        [Get("/Search/Directory/where/{where}/Language/{lang}?country={countryName}&what={search}&group=mobile&overrideReplacedWord=false")]
        Task<HttpResponseMessage> GetDirectoryListingsWithCountryNameAndSearch(string countryName, string where, string lang, string search);

        [Get("/lookups/StatementIsMobileEnabled")]
        Task<HttpResponseMessage> IsMobileInMobileEnabled();

        [Get("/Statements/CanViewStatements")]
        Task<HttpResponseMessage> CanViewStatements();

        /// <summary>
        /// numberOfMonths is sent as a query value, whereas GetInvoiceStatement below puts its year
        /// and month into the path.
        /// </summary>
        [Get("/Statements/InvoiceSeries?numberOfMonths={numberOfMonths}")]
        Task<HttpResponseMessage> GetInvoiceSeries(int numberOfMonths);

        [Get("/Statements/mobile/{year}/{month}")]
        Task<HttpResponseMessage> GetInvoiceStatement(int year, int month);

        [Get("/Rewards/Transactions/Activity")]
        Task<HttpResponseMessage> GetbPointsTransactions();

        [Get("/Identity")]
        Task<HttpResponseMessage> GetSelectedLanguage();

        [Get("/Link/FrontPage/")]
        Task<HttpResponseMessage> GetMobileLinks();
    }
}
