/*
 * Describes the app-facing service layer above the raw HTTP endpoints. Most members return
 * ApiResponseMessage<T> wrapping a typed result. GetAccount and Logout return the raw
 * HttpResponseMessage, and the two notification senders return a bare Task. GetResponseAsync turns
 * a pending HttpResponseMessage task, such as one from an IWebApi method, into an
 * ApiResponseMessage<T>. Many members share names and body types with IWebApi, while others, such
 * as the token, agreement and merchant-credit calls, have no matching route there.
 */
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IWebService
    {
        void ResetApis();

        /// <summary>
        /// T must be a reference type. So the bool-typed results declared below, such as Redeem and
        /// CanViewStatements, cannot be produced by this method with T as bool.
        /// </summary>
        Task<ApiResponseMessage<T>> GetResponseAsync<T>(Task<HttpResponseMessage> responseTask) where T : class;

        Task<HttpResponseMessage> GetAccount();
        Task<ApiResponseMessage<DashboardDTO>> GetDashboard();

        Task<ApiResponseMessage<GBTransaction>> ValidateMerchant(GBTransaction transaction);
        Task<ApiResponseMessage<GBTransaction>> PayMember(GBTransaction transaction);
        Task<ApiResponseMessage<OnlineTransactionInfo>> GetTransactionInfo(int transactionId);
        Task<ApiResponseMessage<OnlineTransactionInfo>> PayOnlineTransaction(CurrentOnlineTransactionDto transaction);
        Task<ApiResponseMessage<OnlineTransactionInfo>> MerchantCreateTransaction(MerchantTransactionIntent transaction);
        Task<ApiResponseMessage<OnlineTransactionInfo>> UpdateTransactionStatus(CurrentOnlineTransactionDto transaction);
        Task<ApiResponseMessage<OnlineTransactionInfo>> CustomerCreateTransaction(CustomerTransactionIntent transaction);
        Task<ApiResponseMessage<OnlineTransactionInfo>> BucqiCreateTransaction(ExternalTransactionIntent externalReference);
        Task<ApiResponseMessage<OnlineTransactionInfo>> CreateManualSale(ManualTransactionIntent transaction);
        Task<ApiResponseMessage<OnlineTransactionInfo>> CompleteManualSale(CurrentOnlineTransactionDto transaction);

        /// <summary>
        /// Takes an AddressBookTypes value, while IWebApi.GetAddressBook has no parameter that
        /// could carry it.
        /// </summary>
        Task<ApiResponseMessage<List<AddressBook>>> GetAddressBook(AddressBookTypes addressBookType);
        Task<ApiResponseMessage<AddressBook>> SaveToAddressBook(AddressBook addressBook);

        /// <summary>
        /// Takes a Language value, whereas the matching IWebApi call takes the language as a string
        /// path segment.
        /// </summary>
        Task<ApiResponseMessage<List<VELLELORCategory>>> GetAllCategories(Language language);

        Task<ApiResponseMessage<FavouriteResponse>> AddFavourite(FavoriteParams favoriteParams);
        Task<ApiResponseMessage<DirectoryListing>> RemoveFavourite(int favouriteId);
        Task<ApiResponseMessage<DirectoryListing>> GetListing(string id);
        /// <summary>
        /// The first two listing methods search around a GeoPoint with a result cap. The third
        /// overload instead takes a country name and a where text, like the IWebApi routes that use
        /// a country name.
        /// </summary>
        Task<ApiResponseMessage<List<DirectoryListing>>> GetNearMeDirectoryListings(Category cat, Language language, GeoPoint where, int maxTop);
        Task<ApiResponseMessage<List<DirectoryListing>>> GetDirectoryListings(Category category, Language language, GeoPoint where, int maxTop);
        Task<ApiResponseMessage<List<DirectoryListing>>> GetDirectoryListings(string countryName, Category category, Language language, string where);
        /// <summary>
        /// Takes no person id, although the matching IWebApi route requires one in its path.
        /// </summary>
        Task<ApiResponseMessage<List<DirectoryListing>>> GetFavouriteDirectoryListings();
        Task<ApiResponseMessage<List<string>>> GetLocationSuggestions(int countryId, string search);
        Task<ApiResponseMessage<List<EllaliaOfficesDto>>> GetBrokerages(int countryId);
        Task<ApiResponseMessage<List<EllaliaOfficesDto>>> GetBrokerages();
        Task<ApiResponseMessage<List<VELLELORCountry>>> GetCountries();
        Task<ApiResponseMessage<List<VELLELORLanguage>>> GetLanguages();
        Task<ApiResponseMessage<string>> GetMinimumVersion(string deviceOsString);
        Task<ApiResponseMessage<Person>> GetMe();
        Task SendPayNotification(TransactionNotification content);
        Task SendSaleNotification(TransactionNotification content);

        Task<ApiResponseMessage<WalletProducts>> GetMyMerchantCredits();
        Task<ApiResponseMessage<MerchantCredit>> GetMerchantAccount(string id);
        Task<ApiResponseMessage<List<MerchantTransaction>>> GetMerchantTransactions(string id);
        Task<ApiResponseMessage<bool>> Redeem(string id, RedeemRequest redeemRequest);


        Task<ApiResponseMessage<Auth0UserDetails>> UserInfo();
        /// <summary>
        /// Exchanges a username and password for a token response.
        /// </summary>
        Task<ApiResponseMessage<Auth0Response>> GetAuth0Token(string username, string password);
        Task<ApiResponseMessage<string>> ResetPassword(string email);
        Task<HttpResponseMessage> Logout();

        Task<ApiResponseMessage<AgreementDto>> GetAgreement(string type);
        Task<ApiResponseMessage<bool>> AddAgreement(string type);
        Task<ApiResponseMessage<bool>> AddReferral(MemberReferralDto memberReferral);

        Task<ApiResponseMessage<StatementIsEnabledResponse>> IsMobileInMobileEnabled();
        Task<ApiResponseMessage<bool>> CanViewStatements();
        /// <summary>
        /// languageCode is optional and defaults to null. IWebApi.GetInvoiceSeries takes only the
        /// month count.
        /// </summary>
        Task<ApiResponseMessage<List<InvoiceSeries>>> GetInvoiceSeries(int numberOfMonths, string languageCode = null);
        Task<ApiResponseMessage<string>> GetInvoiceStatement(int year, int month);

        Task<ApiResponseMessage<RewardActivityDto>> GetbPointsTransactions();
        Task<ApiResponseMessage<PersonLanguage>> GetSelectedLanguage();
        Task<ApiResponseMessage<List<MobileLinks>>> GetMobileLinks();

    }
}
