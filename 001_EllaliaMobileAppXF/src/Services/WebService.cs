/*
 * Wraps the app's REST back ends behind IWebService. Most public methods call a Refit-generated
 * endpoint and turn the result into an ApiResponseMessage that holds the content, an error text
 * and an authorization flag. GetHttpClient builds the Refit clients for the main, rewards,
 * marketplace, anonymous and login services on first use. It sets their auth token and, for some,
 * an Accept-Language header as default headers. The clients stay cached in fields until ResetApis
 * clears them, or until the user service's reset flag forces the main and rewards clients to be
 * rebuilt. Typed calls go through GetResponseAsync, where ResolveResponse turns non-success
 * statuses into exceptions, the body is deserialised with Newtonsoft, and a 401 publishes an
 * AuthTokenExpiredMessage over the MvvmCross messenger; several methods then reshape server DTOs,
 * such as directory entries, into app models.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Constants;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Refit;
using Xamarin.Essentials;

namespace Ellalia.Mobile.AppXF.Services
{
    /// <summary>
    /// Resolves every collaborator from the MvvmCross IoC container when it is used rather than
    /// through a constructor, so those services only need to be registered by the time of the first
    /// call.
    /// </summary>
    public class WebService : IWebService
    {
        #region Fields and Properties
        /// <summary>
        /// Language code sent instead of any code starting with "th" when the user's English
        /// override for Thai is on, e.g. "th-TH" becomes "en-AU".
        /// </summary>
        const string defaultLanguage = "en-AU";
        /// <summary>
        /// Cached Refit clients, each null until first use and again after ResetApis. Their auth
        /// and language headers are fixed when the client is built, so a changed token only takes
        /// effect once the client is rebuilt.
        /// </summary>
        IAuthLoginApi _authLoginApi;
        IMarketplaceApi _marketplaceApi;
        IAnonymousWebApi _anonymousWebApi;
        IWebApi _webApi;
        IBRewardsApi _bRewardsApi;

        /// <summary>
        /// Resolved from the container on every access, not cached, so each read sees the current
        /// registration.
        /// </summary>
        IUserService UserService => Mvx.IoCProvider.Resolve<IUserService>();

		IUserSettingsService UserSettingsService => Mvx.IoCProvider.Resolve<IUserSettingsService>();
		IDirectoryService DirectoryService => Mvx.IoCProvider.Resolve<IDirectoryService>();
		ILanguageService LanguageService => Mvx.IoCProvider.Resolve<ILanguageService>();
		IDeviceLocale DeviceLocale => Mvx.IoCProvider.Resolve<IDeviceLocale>();

        /// <summary>
        /// Reads the setting live on each access; the directory and category methods read the same
        /// setting directly from UserSettingsService.
        /// </summary>
        bool EnglishThaiOverride
        {
            get
            {
                return UserSettingsService.EnglishThaiOverride;
            }
        }

		#endregion

		#region Actual web service methods being consumed

		/// <summary>
		/// Passes the server's office list through unchanged; the overload below calls the endpoint
		/// without a country id.
		/// </summary>
		public async Task<ApiResponseMessage<List<EllaliaOfficesDto>>> GetBrokerages(int countryId)
        {
            return await GetResponseAsync<List<EllaliaOfficesDto>>(WebApi.GetBrokerages(countryId));
		}
        public async Task<ApiResponseMessage<List<EllaliaOfficesDto>>> GetBrokerages()
        {
            return await GetResponseAsync<List<EllaliaOfficesDto>>(WebApi.GetBrokerages());
        }
        /// <summary>
        /// Returns the raw HTTP response without GetResponseAsync, so status checks, 401 handling
        /// and recording the token date are left to the caller.
        /// </summary>
        public Task<HttpResponseMessage> GetAccount()
        {
            return WebApi.GetAccount();
        }

        public async Task<ApiResponseMessage<DashboardDTO>> GetDashboard()
        {
            return await GetResponseAsync<DashboardDTO>(WebApi.GetDashboard());
        }


        /// <summary>
        /// ValidateMerchant and PayMember send the same GBTransaction shape and return the server's
        /// copy, deserialised into that type.
        /// </summary>
        public async Task<ApiResponseMessage<GBTransaction>> ValidateMerchant(GBTransaction transaction)
        {
            return await GetResponseAsync<GBTransaction>(WebApi.ValidateMerchant(transaction));
        }

        public async Task<ApiResponseMessage<GBTransaction>> PayMember(GBTransaction transaction)
        {
            return await GetResponseAsync<GBTransaction>(WebApi.PayMember(transaction));
        }

        /// <summary>
        /// Both manual-sale calls return the server's OnlineTransactionInfo unchanged, without the
        /// ErrorMessage clean-up that the create methods further down apply.
        /// </summary>
        public async Task<ApiResponseMessage<OnlineTransactionInfo>> CreateManualSale(ManualTransactionIntent transaction)
        {
            return await GetResponseAsync<OnlineTransactionInfo>(WebApi.CreateManualSale(transaction));
        }


        public async Task<ApiResponseMessage<OnlineTransactionInfo>> CompleteManualSale(CurrentOnlineTransactionDto transaction)
        {
            return await GetResponseAsync<OnlineTransactionInfo>(WebApi.CompleteManualSale(transaction));
        }

		/// <summary>
		/// The server answers a removal with a list of favourites; only the first of them, mapped
		/// to a DirectoryListing, becomes Content, which stays null when the call fails or the list
		/// is empty.
		/// </summary>
		public async Task<ApiResponseMessage<DirectoryListing>> RemoveFavourite(int favouriteId)
		{
            var apiDirectoryFavoritesResponse = await GetResponseAsync<List<ApiDirectoryFavourite>>(WebApi.RemoveFavourite(favouriteId));
            var apiResponse = new ApiResponseMessage<DirectoryListing>
            {
                ErrorMessage = apiDirectoryFavoritesResponse.ErrorMessage,
                IsAuthorized = apiDirectoryFavoritesResponse.IsAuthorized
            };

            var apiDirectoryFavorites = apiDirectoryFavoritesResponse.Content;
			if (apiDirectoryFavorites != null)
			{
				foreach (var dir in apiDirectoryFavorites)
                {
                    // Copies the favourite record's own id onto the entry so GetFavoriteListings
                    // can use it as the listing Id, e.g. Id "42" gives 42, while null or
                    // non-numeric text such as "abc" gives 0.
                    dir.DirectoryEntry.ParentId = int.TryParse(dir.Id, out int parentId) ? parentId : 0;
				}
				// Passing true marks the result as IsFavourite.
				apiResponse.Content = GetFavoriteListings(apiDirectoryFavorites.Select(p => p.DirectoryEntry).ToArray(), true).FirstOrDefault();

			}

			return apiResponse;
		}

        public async Task<ApiResponseMessage<FavouriteResponse>> AddFavourite(FavoriteParams favoriteParams)
		{
            return await GetResponseAsync<FavouriteResponse>(WebApi.AddFavourite(favoriteParams));
		}

		/// <summary>
		/// Maps the first entry of the response array. ParentId is not set here, so the listing Id
		/// is whatever value the entry already carried.
		/// </summary>
		public async Task<ApiResponseMessage<DirectoryListing>> GetListing(string id)
		{
            var listingResponse = await GetResponseAsync<ResponseArray>(WebApi.GetListing(id));
            var apiResponse = new ApiResponseMessage<DirectoryListing>
            {
                ErrorMessage = listingResponse.ErrorMessage,
                IsAuthorized = listingResponse.IsAuthorized
            };
            var listing = listingResponse.Content;
            if (listing != null)
                apiResponse.Content = GetFavoriteListings(listing.Response).FirstOrDefault();

            return apiResponse;
		}

        /// <summary>
        /// Picks between the two mobile endpoints on SearchString alone; CategoryId is not
        /// consulted here, unlike GetDirectoryListings.
        /// </summary>
        public async Task<ApiResponseMessage<List<DirectoryListing>>> GetNearMeDirectoryListings(Category cat, Language language, GeoPoint where, int maxTop)
        {
            // With the override on, "th-TH" is sent as "en-AU"; with it off, or for a code such as
            // "en-GB", the code is sent unchanged. StartsWith is case-sensitive, so "TH-th" is not
            // replaced.
            string lang = (UserSettingsService.EnglishThaiOverride && language.Code.StartsWith("th")) ? defaultLanguage : language.Code;

            var latitude = where.Latitude;
            var longitude = where.Longitude;

            // An empty or whitespace-only search selects the no-search endpoint. Other text is
            // URL-encoded before it reaches Refit, e.g. "coffee shop" becomes "coffee+shop".
            var httpResponseMessage = string.IsNullOrWhiteSpace(cat.SearchString) ?
                                      WebApi.GetMobileDirectoryListingsWithoutSearch(latitude, longitude, maxTop, lang) :
                                      WebApi.GetMobileDirectoryListingsWithSearch(latitude, longitude, maxTop, lang, WebUtility.UrlEncode(cat.SearchString));

            // The error text and authorization flag are copied even when Content stays null, so
            // callers can always read ErrorMessage.
            var apiDirectoriesResponse = await GetResponseAsync<ApiDirectoryWithNearbyArray>(httpResponseMessage);
            var apiResponse = new ApiResponseMessage<List<DirectoryListing>>
            {
                ErrorMessage = apiDirectoriesResponse.ErrorMessage,
                IsAuthorized = apiDirectoriesResponse.IsAuthorized
            };
            var apiDirectories = apiDirectoriesResponse.Content;
            if (apiDirectories != null)
            {
                // Also replaces DirectoryService.SearchOrigin as a side effect; see
                // DeserialiseDirectoryResultsV2.
                apiResponse.Content = DeserialiseDirectoryResultsV2(apiDirectories);
            }
            return apiResponse;
        }

        public async Task<ApiResponseMessage<List<DirectoryListing>>> GetDirectoryListings(Category cat, Language language, GeoPoint where, int maxTop)
		{
            string lang = (UserSettingsService.EnglishThaiOverride && language.Code.StartsWith("th")) ? defaultLanguage : language.Code;

			var latitude = where.Latitude;
			var longitude = where.Longitude;

			Task<HttpResponseMessage> httpResponseMessage;
            // A positive CategoryId takes priority and the search string is then ignored; only for
            // a CategoryId of 0 or below does SearchString choose between the search and no-search
            // endpoints.
            if (cat.CategoryId > 0)
            {
                httpResponseMessage = WebApi.GetDirectoryListings(latitude, longitude, maxTop, lang, cat.CategoryId);
            	
			} else {
                httpResponseMessage = string.IsNullOrWhiteSpace(cat.SearchString) ?
									  WebApi.GetDirectoryListingsWithoutSearch(latitude, longitude, maxTop, lang) :
									  WebApi.GetDirectoryListingsWithSearch(latitude, longitude, maxTop, lang, WebUtility.UrlEncode(cat.SearchString));

            }

			var apiDirectoriesResponse = await GetResponseAsync<ApiDirectoryWithNearbyArray>(httpResponseMessage);
			var apiResponse = new ApiResponseMessage<List<DirectoryListing>>
			{
				ErrorMessage = apiDirectoriesResponse.ErrorMessage,
				IsAuthorized = apiDirectoriesResponse.IsAuthorized
			};
			var apiDirectories = apiDirectoriesResponse.Content;
			if (apiDirectories != null)
			{
                apiResponse.Content = DeserialiseDirectoryResultsV2(apiDirectories);
			}
			return apiResponse;
		}

		/// <summary>
		/// Variant keyed by a country name and a place string. Unlike the geo variant, a CategoryId
		/// of 0 or below always uses the search endpoint, even when SearchString is empty.
		/// </summary>
		public async Task<ApiResponseMessage<List<DirectoryListing>>> GetDirectoryListings(string countryName, Category category, Language language, string where)
		{
			string lang = (UserSettingsService.EnglishThaiOverride && language.Code.StartsWith("th")) ? defaultLanguage : language.Code;

			var apiResponse = new ApiResponseMessage<List<DirectoryListing>>();

			ApiResponseMessage<ApiDirectoryWithNearbyArray> apiDirectoriesResponse;
            if (category.CategoryId > 0)
            {
                apiDirectoriesResponse = await GetResponseAsync<ApiDirectoryWithNearbyArray>(WebApi.GetDirectoryListingsWithCountryName(countryName, where, lang, category.CategoryId));
            }
			else
			{
				// WebUtility.UrlEncode returns null for a null SearchString, so null is passed on
				// to the endpoint.
				apiDirectoriesResponse = await GetResponseAsync<ApiDirectoryWithNearbyArray>(WebApi.GetDirectoryListingsWithCountryNameAndSearch(countryName, where, lang, WebUtility.UrlEncode(category.SearchString)));
			}

			apiResponse.ErrorMessage = apiDirectoriesResponse.ErrorMessage;
            apiResponse.IsAuthorized = apiDirectoriesResponse.IsAuthorized;
                
            var apiDirectories = apiDirectoriesResponse.Content;
			if (apiDirectories != null)
			{
                apiResponse.Content = DeserialiseDirectoryResultsV2(apiDirectories);
			}
			return apiResponse;
		}

		/// <summary>
		/// Maps each entry through GetFavoriteListing and overwrites the listing Id with the
		/// entry's ParentId. isFromFavorites only ever sets IsFavourite to true; nothing here
		/// assigns false.
		/// </summary>
		List<DirectoryListing> GetFavoriteListings(DirectoryEntry[] directoryEntries, bool isFromFavorites = false)
		{
			var favorites = new List<DirectoryListing>();

			foreach (var item in directoryEntries)
			{
                var favorite = GetFavoriteListing(item, isFromFavorites);
                favorite.Id = item.ParentId;
                favorites.Add(favorite);
			}

			return favorites;
		}

        /// <summary>
        /// Flattens one DirectoryEntry into a DirectoryListing, taking the address and coordinates
        /// from the first of the spiel's Locations. With no spiel or an empty Locations list,
        /// Address is null and Latitude and Longitude are 0.
        /// </summary>
        DirectoryListing GetFavoriteListing(DirectoryEntry directoryEntry, bool isFromFavorites = false)
		{
            var spiel = directoryEntry.Spiel;
			var location = spiel?.Locations?.Count > 0 ? spiel.Locations.FirstOrDefault() : null;
			var mainContact = directoryEntry.MainContact;
			var displayAd = directoryEntry.DisplayAd;

            // Distance is always the string "0" here. ReferenceId keeps the entry's own Id, while
            // Id is set afterwards by GetFavoriteListings.
            var directoryListing = new DirectoryListing
            {
                AccountNumber = directoryEntry.AccountNumber,
                ReferenceId = directoryEntry.Id,
                AccountName = directoryEntry.DirectoryName,
                Address = location?.Address,
                ContactName = directoryEntry?.ContactName,
                Phone = mainContact?.Phone,
                OtherPhone = mainContact?.OtherPhone,
                Fax = mainContact?.Fax,
                Email = mainContact?.Email,
                WebUrl = mainContact?.WebUrl,
                Description = spiel?.Content,
                Distance = "0",
                Latitude = location != null ? location.GeoLocation.lat : 0,
                Longitude = location != null ? location.GeoLocation.lon : 0,
                DisplayAdImage = displayAd?.ImageUrl,
                DisplayAdThumbnail = displayAd?.ThumbnailUrl,
                FavouriteId = directoryEntry.FavouriteId,
                Categories = spiel?.LocalCategories
            };
            if (isFromFavorites)
                directoryListing.IsFavourite = true;
            return directoryListing;
		}

		/// <summary>
		/// Returns null, not an error wrapper, when there is no account or its PersonId is 0 or
		/// less, so callers must check for null before reading ErrorMessage.
		/// </summary>
		public async Task<ApiResponseMessage<List<DirectoryListing>>> GetFavouriteDirectoryListings()
		{
			if (UserService.AccountDetails?.PersonId > 0)
			{
                var apiDirectoryFavoritesResponse = await GetResponseAsync<List<ApiDirectoryFavourite>>(WebApi.GetFavouriteDirectoryListings(UserService.AccountDetails.PersonId));

                var apiResponse = new ApiResponseMessage<List<DirectoryListing>>
                {
                    ErrorMessage = apiDirectoryFavoritesResponse.ErrorMessage,
                    IsAuthorized = apiDirectoryFavoritesResponse.IsAuthorized
                };
                
                var apiDirectoryFavorites = apiDirectoryFavoritesResponse.Content;
				if (apiDirectoryFavorites != null)
				{
					var entryList = new List<DirectoryEntry>();
					foreach (var dir in apiDirectoryFavorites)
					{
                        // Same id-to-ParentId copy as in RemoveFavourite; a non-numeric id gives
                        // 0.
                        dir.DirectoryEntry.ParentId = int.TryParse(dir.Id, out int parentId) ? parentId : 0;
						entryList.Add(dir.DirectoryEntry);
					}
					apiResponse.Content = GetFavoriteListings(entryList.ToArray(), true);
                }
				return apiResponse;
			}

			return null;
		}

		/// <summary>
		/// Only an ApiDirectoryWithNearbyArray is unpacked; any other ApiBaseDirectory gives a null
		/// list. In every case DirectoryService.SearchOrigin is replaced with the reference point
		/// the server searched from, or with 0,0 when none came back, so SearchOrigin always
		/// reflects the latest search.
		/// </summary>
		List<DirectoryListing> DeserialiseDirectoryResultsV2(ApiBaseDirectory apiDirectory)
		{
			List<DirectoryListing> directories = null;

            LocationSearchedReferencePoint locationSearchedReferencePoint = null;

            if (apiDirectory is ApiDirectoryWithNearbyArray)
            {
                var nearbyDirectory = (ApiDirectoryWithNearbyArray)apiDirectory;
                locationSearchedReferencePoint = nearbyDirectory.LocationSearchedReferencePoint;
                directories = GetFavoriteListings(nearbyDirectory.Nearby.Response);
            }

            DirectoryService.SearchOrigin = new GeoPoint();
            DirectoryService.SearchOrigin.Latitude = locationSearchedReferencePoint?.Latitude ?? 0;
            DirectoryService.SearchOrigin.Longitude = locationSearchedReferencePoint?.Longitude ?? 0;

			// With more than 200 results a marker entry goes in at index 0, so 201 listings become
			// 202 items with the marker first, while exactly 200 are left as they are. Code that
			// counts or iterates the listings must allow for this extra item.
			if (directories != null && directories.Count > 200)
			{
				// Inserting an item with AccountNumber "RefineSearch" into list at first position to show the local search null view
				directories.Insert(0, new DirectoryListing { AccountNumber = "RefineSearch" });
			}

			return directories;
		}



        public async Task<ApiResponseMessage<OnlineTransactionInfo>> GetTransactionInfo(int transactionId)
        {
            return await GetResponseAsync<OnlineTransactionInfo>(WebApi.GetTransactionInfo(transactionId));
        }

        /// <summary>
        /// A payment counts as approved when AuthNumber has a value. ErrorMessage is then cleared
        /// to "", e.g. AuthNumber 1234 together with a server message still yields "". A null
        /// AuthNumber keeps the server's text, which may itself be null.
        /// </summary>
        public async Task<ApiResponseMessage<OnlineTransactionInfo>> PayOnlineTransaction(CurrentOnlineTransactionDto transaction)
        {
            var apiResponse = await GetResponseAsync<OnlineTransactionInfo>(WebApi.PayOnlineTransaction(transaction));
            var transactionInfo = apiResponse.Content;

			if (transactionInfo != null)
                apiResponse.Content.ErrorMessage = transactionInfo.AuthNumber.HasValue ? "" : transactionInfo.ErrorMessage;

            return apiResponse;
		}
        /// <summary>
        /// Here success means a TransactionId above 0; for 0 or less the server's ErrorMessage is
        /// kept and may be null.
        /// </summary>
        public async Task<ApiResponseMessage<OnlineTransactionInfo>> MerchantCreateTransaction(MerchantTransactionIntent transaction)
        {
            var apiResponse = await GetResponseAsync<OnlineTransactionInfo>(WebApi.MerchantCreateTransaction(transaction));
            var transactionInfo = apiResponse.Content;

			if (transactionInfo != null)
			{
                apiResponse.Content.ErrorMessage = transactionInfo.TransactionId > 0 ? "" : transactionInfo.ErrorMessage;
			}

			return apiResponse;
		}

        /// <summary>
        /// Stamps TrxType as PayMember on whatever transaction comes back, replacing the server's
        /// value.
        /// </summary>
        public async Task<ApiResponseMessage<OnlineTransactionInfo>> UpdateTransactionStatus(CurrentOnlineTransactionDto transaction)
        {
            var transactionInfoResponse = await GetResponseAsync<OnlineTransactionInfo>(WebApi.UpdateTransactionStatus(transaction));
			if (transactionInfoResponse.Content != null)
                transactionInfoResponse.Content.TrxType = OnlineTransactionType.PayMember;

			return transactionInfoResponse;
		}

        /// <summary>
        /// Same TransactionId rule as MerchantCreateTransaction, but a missing error text becomes
        /// "", so ErrorMessage is never null whenever Content exists.
        /// </summary>
        public async Task<ApiResponseMessage<OnlineTransactionInfo>> CustomerCreateTransaction(CustomerTransactionIntent transaction)
        {
            var transactionInfoResponse = await GetResponseAsync<OnlineTransactionInfo>(WebApi.CustomerCreateTransaction(transaction));
            var transactionInfo = transactionInfoResponse.Content;

            if (transactionInfo != null)
            {
                transactionInfo.ErrorMessage = transactionInfo.TransactionId > 0 ? "" : transactionInfo.ErrorMessage ?? "";
            }

            return transactionInfoResponse;
        }

        /// <summary>
        /// Sends the external reference as given and stamps the returned transaction PayMember, as
        /// UpdateTransactionStatus does.
        /// </summary>
        public async Task<ApiResponseMessage<OnlineTransactionInfo>> BucqiCreateTransaction(ExternalTransactionIntent externalReference)
        {
            var transactionInfoResponse = await GetResponseAsync<OnlineTransactionInfo>(WebApi.BucqiCreateTransaction(externalReference));

            var transactionInfo = transactionInfoResponse.Content;
            if (transactionInfo != null)
                transactionInfo.TrxType = OnlineTransactionType.PayMember;

            return transactionInfoResponse;
        }

		/// <summary>
		/// Downloads the whole address book and filters it locally, keeping entries whose
		/// AddressBookTypeId equals the enum's integer value, ordered by MemberName. No match gives
		/// an empty list, and missing Results gives null Content.
		/// </summary>
		public async Task<ApiResponseMessage<List<AddressBook>>> GetAddressBook(AddressBookTypes addressBookType)
        {
            var addressBookResponse = await GetResponseAsync<ApiAddressBookResponse>(WebApi.GetAddressBook());
            var apiResponse = new ApiResponseMessage<List<AddressBook>>
            {
                ErrorMessage = addressBookResponse.ErrorMessage,
                IsAuthorized = addressBookResponse.IsAuthorized
            };

            var addressBook = addressBookResponse?.Content?.Results;
			if (addressBook != null)
			{
                apiResponse.Content = addressBook.Where(x => x.AddressBookTypeId == (int)addressBookType).OrderBy(o => o.MemberName).ToList();

			}

            return apiResponse;
		}

		public async Task<ApiResponseMessage<AddressBook>> SaveToAddressBook(AddressBook addressBook)
		{
            return await GetResponseAsync<AddressBook>(WebApi.SaveToAddressBook(addressBook));
        }

		/// <summary>
		/// The country id is converted with ToDBCountryId before sending, and the search text is
		/// URL-encoded, e.g. "St Kilda" becomes "St+Kilda".
		/// </summary>
		public async Task<ApiResponseMessage<List<string>>> GetLocationSuggestions(int countryId, string search)
        {
            return await GetResponseAsync<List<string>>(WebApi.GetLocationSuggestions(countryId.ToDBCountryId(), WebUtility.UrlEncode(search)));
        }

        /// <summary>
        /// Applies the same Thai override to the category language, then maps each DTO to a
        /// VELLELORCategory.
        /// </summary>
        public async Task<ApiResponseMessage<List<VELLELORCategory>>> GetAllCategories(Language language)
        {
            string lang = (UserSettingsService.EnglishThaiOverride && language.Code.StartsWith("th")) ? defaultLanguage : language.Code;

            var tempCategoriesResponse = await GetResponseAsync<List<DirectoryCategoryDto>>(WebApi.GetAllCategories(lang));
            var apiResponse = new ApiResponseMessage<List<VELLELORCategory>>
            {
                ErrorMessage = tempCategoriesResponse.ErrorMessage,
                IsAuthorized = tempCategoriesResponse.IsAuthorized
            };

            var tempCategories = tempCategoriesResponse.Content;
			try
			{
				// A null or empty list leaves Content null. A null parent id maps to 0 and a null
				// icon path maps to an empty string.
				if (tempCategories?.Count > 0)
				{

					var categories = tempCategories.Select(x => new VELLELORCategory()
					{
						CategoryId = x.DirectoryCategoryId,
						ParentCategoryId = x.DirectoryParentCategoryId ?? 0,
						GroupId = x.DirectoryGroupId,
						GroupName = x.DirectoryGroupName,
						GroupIndiciesId = x.DirectoryGroupIndiciesId,
						DisplayName = x.Text,
						SortOrder = x.SortOrder,
                        ImageUrl = x.IconPath ?? string.Empty

					}).ToList();

					apiResponse.Content = categories;
				}
            }
			catch (Exception ex)
			{
				// A mapping failure is only logged: Content stays null, and the error fields keep
				// the values from the call itself.
				Debug.WriteLine(ex.Message);
			}

			return apiResponse;
        }

		/// <summary>
		/// CountryId is taken from the entry's Code, not from the nested Country.
		/// </summary>
		public async Task<ApiResponseMessage<List<VELLELORCountry>>> GetCountries()
		{
            var tempCountriesResponse = await GetResponseAsync<List<ApiCountry>>(WebApi.GetCountries());
            var apiResponse = new ApiResponseMessage<List<VELLELORCountry>>
            {
                ErrorMessage = tempCountriesResponse.ErrorMessage,
                IsAuthorized = tempCountriesResponse.IsAuthorized
            };

            var tempCountries = tempCountriesResponse.Content;

			if (tempCountries?.Count > 0)
			{
                // Drops three countries by their lower-cased Name, so "France" and "FRANCE" are
                // both removed before mapping.
                tempCountries = tempCountries.Where(p => !new string[] { "france", "united states", "israel" }.Contains(p.Country.Name.ToLower())).ToList();

                var opCountries = tempCountries.Select(x => new VELLELORCountry()
				{
					CountryId = x.Code,
					DisplayName = x.Country.DisplayName,
					Name = x.Country.Name,
					SaleLimit = x.SaleLimit,
					FeaturedFee = x.FeaturedFee,
                    DefaultDateFormat = x.DefaultDateFormat,
                    DefaultTimeFormat = x.DefaultTimeFormat

                }).ToList();

                apiResponse.Content = opCountries;
            }

			return apiResponse;
		}

		public async Task<ApiResponseMessage<List<VELLELORLanguage>>> GetLanguages()
		{
            var languageListResponse = await GetResponseAsync<List<VELLELORLanguage>>(WebApi.GetLanguages());
            var apiResponse = new ApiResponseMessage<List<VELLELORLanguage>>
            {
                ErrorMessage = languageListResponse.ErrorMessage,
                IsAuthorized = languageListResponse.IsAuthorized
            };

            var languageList = languageListResponse.Content;
            if (languageList != null)
            {
                // Drops three language codes case-insensitively, e.g. "EN-US". Unlike
                // GetCountries, an empty remaining list still becomes Content.
                var languages = languageList.Where(p => !new string[] { "en-us", "fr-fr", "he-il" }.Contains(p.Code.ToLower())).ToList();

                apiResponse.Content = languages;
            }

            return apiResponse;
		}

		/// <summary>
		/// Uses the anonymous client, which sends no authorization header. The OS match is exact
		/// and case-sensitive, and with no matching entry Content is null.
		/// </summary>
		public async Task<ApiResponseMessage<string>> GetMinimumVersion(string deviceOsString)
		{
            var versionListResponse = await GetResponseAsync<List<AppVersion>>(AnonymousWebApi.GetMinimumVersion());
            var apiResponse = new ApiResponseMessage<string>
            {
                ErrorMessage = versionListResponse.ErrorMessage,
                IsAuthorized = versionListResponse.IsAuthorized
            };

			var versionList = versionListResponse.Content;
			if (versionList != null)
			{
				apiResponse.Content = versionList.FirstOrDefault(v => v.OperatingSystem == deviceOsString)?.MinimumVersion;

			}

			return apiResponse;
		}

		public async Task<ApiResponseMessage<Person>> GetMe()
        {
            return await GetResponseAsync<Person>(WebApi.GetMe());
        }

        /// <summary>
        /// The notification calls skip GetResponseAsync: the response status is not checked, and an
        /// exception from the request reaches the caller.
        /// </summary>
        public async Task SendPayNotification(TransactionNotification content)
        {
            await WebApi.SendPayNotification(content);
        }

        public async Task SendSaleNotification(TransactionNotification content)
        {
            await WebApi.SendSaleNotification(content);
        }

        /// <summary>
        /// Marketplace calls use the marketplace client, which carries the auth header but no
        /// Accept-Language.
        /// </summary>
        public async Task<ApiResponseMessage<WalletProducts>> GetMyMerchantCredits()
        {
            return await GetResponseAsync<WalletProducts>(MarketplaceApi.GetMyMerchantCredits());
        }

        public async Task<ApiResponseMessage<MerchantCredit>> GetMerchantAccount(string id)
        {
            return await GetResponseAsync<MerchantCredit>(MarketplaceApi.GetMerchantAccount(id));
        }

        public async Task<ApiResponseMessage<List<MerchantTransaction>>> GetMerchantTransactions(string id)
        {
            return await GetResponseAsync<List<MerchantTransaction>>(MarketplaceApi.GetMerchantTransactions(id));
        }

        /// <summary>
        /// Uses the raw-text overload, so the body is not deserialised. The result is true when a
        /// body came back with no error text; when the call fails Content is null and the bool
        /// keeps its default of false.
        /// </summary>
        public async Task<ApiResponseMessage<bool>> Redeem(string id, RedeemRequest redeemRequest)
        {
            var redeemResponse = await GetResponseAsync(MarketplaceApi.Redeem(id, redeemRequest));
            var apiResponse = new ApiResponseMessage<bool>
			{
                ErrorMessage = redeemResponse.ErrorMessage,
                IsAuthorized = redeemResponse.IsAuthorized
            };
            if (redeemResponse.Content != null)
                apiResponse.Content = string.IsNullOrWhiteSpace(redeemResponse.ErrorMessage);

            return apiResponse;
        }

        public async Task<ApiResponseMessage<AgreementDto>> GetAgreement(string type)
        {
            return await GetResponseAsync<AgreementDto>(BRewardsApi.GetAgreement(type));
		}
		/// <summary>
		/// Unlike Redeem, this uses the generic overload, so the body must be valid JSON for a
		/// string, such as a quoted value. A bare word fails to deserialise, ends in the catch and
		/// leaves the result false.
		/// </summary>
		public async Task<ApiResponseMessage<bool>> AddAgreement(string type)
        {
            var agreementResponse = await GetResponseAsync<string>(BRewardsApi.AddAgreement(type));
            var apiResponse = new ApiResponseMessage<bool>
            {
                ErrorMessage = agreementResponse.ErrorMessage,
                IsAuthorized = agreementResponse.IsAuthorized
            };
            if (agreementResponse.Content != null)
                apiResponse.Content = string.IsNullOrWhiteSpace(agreementResponse.ErrorMessage);

            return apiResponse;
        }

        /// <summary>
        /// Same success rule as AddAgreement.
        /// </summary>
        public async Task<ApiResponseMessage<bool>> AddReferral(MemberReferralDto memberReferral)
        {
            var referralResponse = await GetResponseAsync<string>(BRewardsApi.AddReferral(memberReferral));
            var apiResponse = new ApiResponseMessage<bool>
            {
                ErrorMessage = referralResponse.ErrorMessage,
                IsAuthorized = referralResponse.IsAuthorized
            };
            if (referralResponse.Content != null)
                apiResponse.Content = string.IsNullOrWhiteSpace(referralResponse.ErrorMessage);

            return apiResponse;
        }

        public async Task<ApiResponseMessage<StatementIsEnabledResponse>> IsMobileInMobileEnabled()
        {
            return await GetResponseAsync<StatementIsEnabledResponse>(WebApi.IsMobileInMobileEnabled());
        }

        /// <summary>
        /// Parses the raw body with bool.TryParse, so "true" or "True" give true. Anything else,
        /// including true wrapped in JSON quote marks, leaves canView false.
        /// </summary>
        public async Task<ApiResponseMessage<bool>> CanViewStatements()
        {
            var canViewResponse = await GetResponseAsync(WebApi.CanViewStatements());
            var apiResponse = new ApiResponseMessage<bool>
            {
                ErrorMessage = canViewResponse.ErrorMessage,
                IsAuthorized = canViewResponse.IsAuthorized
            };
            if (canViewResponse.Content != null)
            {
                bool.TryParse(canViewResponse.Content, out bool canView);
                apiResponse.Content = canView;
            }
            return apiResponse;
        }
        /// <summary>
        /// A null languageCode means this one-off client sends no Accept-Language at all, unlike
        /// the cached main client, which always sends one built from the user's or the device's
        /// language.
        /// </summary>
        public async Task<ApiResponseMessage<List<InvoiceSeries>>> GetInvoiceSeries(int numberOfMonths, string languageCode = null)
        {
            // Builds a one-off client rather than the cached one so this call can carry its own
            // Accept-Language; it is disposed with its handler once the call ends.
            using var invoiceClient = GetHttpClient(UrlConstants.MyBcBaseUrl, languageCode);
            // Uses the same Newtonsoft serializer settings as the cached clients, so responses
            // parse the same way.
            var invoiceApi = RestService.For<IWebApi>(invoiceClient, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            return await GetResponseAsync<List<InvoiceSeries>>(invoiceApi.GetInvoiceSeries(numberOfMonths));
		}

		/// <summary>
		/// Returns the statement body as raw text without deserialising it.
		/// </summary>
		public async Task<ApiResponseMessage<string>> GetInvoiceStatement(int year, int month)
        {
            return await GetResponseAsync(WebApi.GetInvoiceStatement(year, month));
        }

        public async Task<ApiResponseMessage<RewardActivityDto>> GetbPointsTransactions()
        {
            return await GetResponseAsync<RewardActivityDto>(WebApi.GetbPointsTransactions());
        }

        public async Task<ApiResponseMessage<PersonLanguage>> GetSelectedLanguage()
        {
            return await GetResponseAsync<PersonLanguage>(WebApi.GetSelectedLanguage());
        }

        // Auth0 calls
        public async Task<ApiResponseMessage<Auth0UserDetails>> UserInfo()
        {
            // Runs on the login client, which carries the stored token if one existed when that
            // client was built.
            return await GetResponseAsync<Auth0UserDetails>(AuthLoginApi.UserInfo());
        }

        /// <summary>
        /// Builds a password-grant request with the configured client id and a fixed audience and
        /// scope.
        /// </summary>
        public async Task<ApiResponseMessage<Auth0Response>> GetAuth0Token(string username, string password)
        {
            var authParams = new Auth0Params
            {
                GrantType = "password",
                ClientId = UrlConstants.Auth0ClientId,
                Audience = "https://mybc/api",
                Username = username,
                Password = password,
                Scope = "openid email profile user_metadata app_metadata picture"
            };

            return await GetResponseAsync<Auth0Response>(AuthLoginApi.GetAuth0Token(authParams));
        }

		/// <summary>
		/// Sends a fixed connection name with the email and returns the raw response text.
		/// </summary>
		public async Task<ApiResponseMessage<string>> ResetPassword(string email)
		{
            return await GetResponseAsync(AuthLoginApi.ResetPassword(new ResetPasswordParams { Email = email, Connection = "MyBC" }));
		}
		/// <summary>
		/// Like GetAccount, returns the raw response with no status handling.
		/// </summary>
		public Task<HttpResponseMessage> Logout()
        {
            return AuthLoginApi.Logout();
        }

        public async Task<ApiResponseMessage<List<MobileLinks>>> GetMobileLinks()
        {
            return await GetResponseAsync<List<MobileLinks>>(WebApi.GetMobileLinks());
        }

        #endregion


        /// <summary>
        /// Each read goes through a getter that builds the client on first use; AnonymousWebApi is
        /// the only one exposed publicly.
        /// </summary>
        IAuthLoginApi AuthLoginApi => GetAuthApi();
        IWebApi WebApi => GetWebApi();
        IBRewardsApi BRewardsApi => GetbRewardsApi();
        IMarketplaceApi MarketplaceApi => GetMarketplaceApi();
        public IAnonymousWebApi AnonymousWebApi => GetAnonymousWebApi();


        /// <summary>
        /// Calls UserService.GetAuthToken(true) on every read, so the value is never cached here.
        /// </summary>
        string AuthToken
        {
            get
            {
                return UserService.GetAuthToken(true);
            }
        }

        /// <summary>
        /// Creates a new HttpClient with the diagnostics handler. With includeLanguage, the header
        /// uses the user's chosen language, or the device culture when none is chosen, with English
        /// as a lower-weight fallback, e.g. "th-TH" gives "th-TH,en;q=0.5" with the override off
        /// and "en-AU,en;q=0.5" with it on.
        /// </summary>
        HttpClient GetHttpClient(string url, bool includeAuthToken = true, bool includeLanguage = false)
        {
			var httpClient = new HttpClient(new HttpClientDiagnosticsHandler(new HttpClientHandler()))
			{
				BaseAddress = new Uri(url)
			};

			if (includeAuthToken && !string.IsNullOrWhiteSpace(AuthToken))
                httpClient.DefaultRequestHeaders.Add("authorization", AuthToken);

            if (includeLanguage)
            {
                var lang = LanguageService.MyLanguage == null ? DeviceLocale.GetCurrentCultureInfo().Name : LanguageService.MyLanguage.Code;
                string languageCode = (UserSettingsService.EnglishThaiOverride && lang.StartsWith("th")) ? defaultLanguage : lang;
                httpClient.DefaultRequestHeaders.Add("Accept-Language", $"{languageCode},en;q=0.5");
            }

            return httpClient;
        }

        /// <summary>
        /// Overload for a caller-chosen language: a null code leaves out Accept-Language, and no
        /// Thai override is applied.
        /// </summary>
        HttpClient GetHttpClient(string url, string languageCode, bool includeAuthToken = true)
        {
			var httpClient = new HttpClient(new HttpClientDiagnosticsHandler(new HttpClientHandler()))
			{
				BaseAddress = new Uri(url)
			};

			if (includeAuthToken && !string.IsNullOrWhiteSpace(AuthToken))
                httpClient.DefaultRequestHeaders.Add("authorization", AuthToken);

            if (languageCode != null)
            {
                httpClient.DefaultRequestHeaders.Add("Accept-Language", $"{languageCode},en;q=0.5");
            }

            return httpClient;
        }

        /// <summary>
        /// Login client over HTTPS to the configured domain, with the token but no language header.
        /// </summary>
        IAuthLoginApi GetAuthApi()
        {
			if (_authLoginApi == null)
			{
				_authLoginApi = RestService.For<IAuthLoginApi>(GetHttpClient($"https://{UrlConstants.Auth0Domain}", true, false), new RefitSettings(new NewtonsoftJsonContentSerializer()));
			}

			return _authLoginApi;
        }

        IMarketplaceApi GetMarketplaceApi()
        {
            if (_marketplaceApi == null)
            {
                _marketplaceApi = RestService.For<IMarketplaceApi>(GetHttpClient(UrlConstants.MarketplaceBaseUrl, true, false), new RefitSettings(new NewtonsoftJsonContentSerializer()));
            }

            return _marketplaceApi;
        }

        /// <summary>
        /// Same base address as the main client, but it never sends the token or a language.
        /// </summary>
        IAnonymousWebApi GetAnonymousWebApi()
        {
            if (_anonymousWebApi == null)
            {
                _anonymousWebApi = RestService.For<IAnonymousWebApi>(GetHttpClient(UrlConstants.MyBcBaseUrl, false, false), new RefitSettings(new NewtonsoftJsonContentSerializer()));
            }

            return _anonymousWebApi;
        }


		/// <summary>
		/// Rebuilt whenever UserService.ResetWebApiToken is true, not only when empty. The flag is
		/// not cleared here, so while it stays true each access to WebApi creates a fresh client
		/// with the latest token and language.
		/// </summary>
		IWebApi GetWebApi()
		{
            if (_webApi == null || UserService.ResetWebApiToken)
            {
                _webApi = RestService.For<IWebApi>(GetHttpClient(UrlConstants.MyBcBaseUrl, true, true), new RefitSettings(new NewtonsoftJsonContentSerializer()));
            }

            return _webApi;
        }

        /// <summary>
        /// Same rebuild rule, base address and headers as GetWebApi.
        /// </summary>
        IBRewardsApi GetbRewardsApi()
		{
			if (_bRewardsApi == null || UserService.ResetWebApiToken)
			{
				_bRewardsApi = RestService.For<IBRewardsApi>(GetHttpClient(UrlConstants.MyBcBaseUrl, true, true), new RefitSettings(new NewtonsoftJsonContentSerializer()));
			}

			return _bRewardsApi;
		}

		/// <summary>
		/// Clears all five cached clients, so the next access rebuilds each one with the token and
		/// language current at that moment.
		/// </summary>
		public void ResetApis()
		{
			_webApi = null;
			_authLoginApi = null;
			_marketplaceApi = null;
			_anonymousWebApi = null;
			_bRewardsApi = null;
		}

		/// <summary>
		/// Returns null for any success status and throws for every other status, so
		/// GetResponseAsync only ever receives null or reaches its catch.
		/// </summary>
		Exception ResolveResponse(HttpResponseMessage response)
		{
			if (response.IsSuccessStatusCode)
				return null;

			switch (response.StatusCode)
			{
				case HttpStatusCode.OK:
				case HttpStatusCode.NoContent:
					return null;
				// A 500 body is read synchronously and parsed as MyServiceErrorResponse. When its
				// ExceptionMessage is exactly the expired-token text, stored credentials are reset
				// before the error is thrown with the server's Message.
				case HttpStatusCode.InternalServerError:
					MyServiceErrorResponse serviceErrorResult = null;
					serviceErrorResult = JsonConvert.DeserializeObject<MyServiceErrorResponse>(response.Content.ReadAsStringAsync().Result);
					if (serviceErrorResult.ExceptionMessage == "The incoming token has expired. Get a new access token from the Authorization Server.")
						UserService.ResetCredentials();
                    throw new NetworkErrorResponseException(serviceErrorResult.Message, serviceErrorResult);
				// A 401 becomes an UnauthorizedAccessException, which GetResponseAsync turns into
				// an AuthTokenExpiredMessage. Other statuses throw with the status name, e.g. 404
				// gives "NotFound Error".
				case HttpStatusCode.Unauthorized:
					throw new UnauthorizedAccessException("401 Unauthorized");
				default:
					throw new Exception(response.StatusCode.ToString() + " Error");
			}
		}

		/// <summary>
		/// Awaits the request, reads the body, lets ResolveResponse throw on failure and, on
		/// success, deserialises the body into T. Failures from the request, the status check or
		/// the deserialiser end in the catch and are returned as a wrapper with null Content rather
		/// than thrown.
		/// </summary>
		public async Task<ApiResponseMessage<T>> GetResponseAsync<T>(Task<HttpResponseMessage> responseTask) where T : class
		{
			string message = null;

			try
			{
				var response = await responseTask;

				// Read before ResolveResponse so the body is still available in the catch, where a
				// 401's body replaces the exception message.
				if (response.Content != null)
					message = await response.Content.ReadAsStringAsync();
				
				var error = ResolveResponse(response);

				if (error == null && message != null)
				{
					// Records the token-use time only for successful responses.
					SetAuthTokenLastRequestDate(response);
					// An empty body deserialises to null, which gives a success wrapper with null
					// Content.
					var responseObject = JsonConvert.DeserializeObject<T>(message);
                    return new ApiResponseMessage<T>(responseObject, null, true);
				}

				return new ApiResponseMessage<T>(null, error.Message, true);
			}
			catch (Exception e)
			{
                bool isUnauthorized = false;
                var errorMessage = e.Message;

				// Only a 401 sets isUnauthorized and publishes the expiry message. A 500 carrying
				// the expired-token text resets credentials inside ResolveResponse instead and
				// arrives here as an ordinary error.
				if (e is UnauthorizedAccessException)
				{
					if (message != null) //Resolve MyBc Server Error
						errorMessage = message;

					isUnauthorized = true;
					Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new AuthTokenExpiredMessage(this, true));
				}

				Debug.WriteLine("GetResponseAsync Error1: " + errorMessage);
                return new ApiResponseMessage<T>(null, errorMessage, isUnauthorized);
            }
		}

		/// <summary>
		/// Raw-text overload for endpoints whose body is used as it is. It reads the body only
		/// after the status check, so a 401 here always reports "401 Unauthorized" rather than the
		/// server's text.
		/// </summary>
		async Task<ApiResponseMessage<string>> GetResponseAsync(Task<HttpResponseMessage> responseTask)
        {
            try
            {
				var response = await responseTask;
				var error = ResolveResponse(response);

				if (error == null && response.Content != null)
				{
					SetAuthTokenLastRequestDate(response);
					string responseString = await response.Content.ReadAsStringAsync();
					return new ApiResponseMessage<string>(responseString, null, false);
				}

				return new ApiResponseMessage<string>(null, error.Message, false);
			}
			catch (Exception e)
			{
                bool isUnauthorized = false;
                if (e is UnauthorizedAccessException)
				{
                    isUnauthorized = true;
					Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new AuthTokenExpiredMessage(this, true));
				}

				Debug.WriteLine("GetResponseAsync Error2: " + e.Message);
                return new ApiResponseMessage<string>(null, e.Message, isUnauthorized);
            }
        }

		/// <summary>
		/// Stores the current local time cut to whole seconds, e.g. 14:03:27.815 is saved as
		/// 14:03:27. This happens only when the request's authorization header parses into a scheme
		/// and a parameter; a header with no parameter records nothing.
		/// </summary>
		void SetAuthTokenLastRequestDate(HttpResponseMessage responseMessage)
		{
			var authToken = responseMessage.RequestMessage.Headers.Authorization;
			if (authToken != null && authToken.Parameter != null)
			{
				var timeNow = DateTime.Now.ToLocalTime();
				var timeSpan = timeNow.TimeOfDay;
				Settings.LastAuthTokenRequestDate = new DateTime(timeNow.Year, timeNow.Month, timeNow.Day, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
			}
		}
    }
}
