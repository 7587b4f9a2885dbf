/*
 * Shows one directory listing with its image, name, contact, categories and favourite state, and
 * lets the user step to the previous or next listing in
 * DirectoryService.PreselectedDirectoryListings. Prepare sets the header and Listing, then
 * UpdateIndex and UpdateDetails fill the bound properties from Listing; stepping replaces Listing
 * and repeats those two steps. Button presses arrive as string codes in MainMenuButtonPressed,
 * which dispatches to calling, email, map, website, favourite toggling and stepping, and passes
 * other codes to the base class. The shared preselected list supplies positions and is also
 * updated when a favourite is added.
 */
using System;
using System.Diagnostics;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Ellalia.Mobile.AppXF.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.OtherResources;
using AppResource = Ellalia.Mobile.AppXF.Resources.AppResource;
using System.Linq;
using Xamarin.Essentials;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    #region Params
    /// <summary>
    /// Navigation payload: the search parameters that give the header text and banner image, and
    /// the listing shown first.
    /// </summary>
    public class DirectoryDetailsParams
    {
        public DirectoryListParams DirectoryListParam { get; set; }
        public DirectoryListing DirectoryListing { get; set; }
    }
    #endregion

    public class DirectoryDetailViewModel : BaseViewModel<DirectoryDetailsParams>, IBaseViewModel
    {
        #region Fields
        private string _imageUrl, _shopName, _categoryHeading, _contactName, _previewUrl, _startingIndexString, _endingIndexString;
        private bool _isFavourite, _showPrevAndNextArrow;
        /// <summary>
        /// A counter rather than a flag: each increment is a new value, so a change notification is
        /// raised every time the full image is requested, even repeatedly for the same image.
        /// </summary>
        private int _displayPhotoBrowserTrigger;
        private Color _shopNameColor;
        private DirectoryListing _listing;
        #endregion

        protected override string VmName { get { return "DirectoryDetailViewModel"; } }

        protected override void LanguageChanged(string vmName)
        {
            CategoryHeading = AppResource.DirectoryDetails_CategoryHeading.ToUpper();
            // Arrows appear only when the preselected list holds more than one listing; a null
            // list gives false because the lifted comparison is false. UpdateIndex,
            // ShowNextListing and ShowPreviousListing do nothing while this is false.
            ShowPrevAndNextArrow = DirectoryService.PreselectedDirectoryListings?.Count > 1;
        }

        public override void Prepare(DirectoryDetailsParams parameter)
        {
            // The display text is preferred for the header, with the search text used when it is
            // null.
            HeaderTitle = parameter.DirectoryListParam.SearchDisplayText ?? parameter.DirectoryListParam.SearchWhatText;
            LeftImageHeader = parameter.DirectoryListParam.BannerImageName;
            Listing = parameter.DirectoryListing;
            UpdateIndex();
            UpdateDetails();
        }

        private void UpdateDetails()
        {
            IsFavourite = Listing.IsFavourite;
            // The shop name is drawn gray when there is no ad image and white when one is present.
            ShopNameColor = string.IsNullOrWhiteSpace(Listing.DisplayAdImage) ? Colors.bc_gray : Colors.White;
            ShopName = Listing?.AccountName.ToUpper();
            // The address is URI-escaped for the preview link; a missing address gives an empty
            // string.
            PreviewUrl = Uri.EscapeUriString(Listing?.Address ?? string.Empty);
            ImageUrl = Listing.DisplayAdImage;
            // MemberCategoriesList is computed from Listing, so its change has to be raised
            // explicitly whenever the details are refreshed.
            RaisePropertyChanged(() => MemberCategoriesList);

            // A listing with no contact name shows none.
            if (Listing?.ContactName.Length > 0)
            {
                // Any "Contact" text in the stored name is removed before the localized prefix and
                // a space are added, and the whole is upper-cased; e.g. "Contact Sales" leaves "
                // Sales", so the result has two spaces after the prefix.
                ContactName = AppResource.Common_Contact + " " + Listing?.ContactName.Replace("Contact", "");
                ContactName = ContactName.ToUpper();
            }
            else
            {
                ContactName = null;
            }
        }

        public void ShowNextListing()
        {
            if (!ShowPrevAndNextArrow) return;            
            // The current listing is looked up by reference id in the shared list; if it is no
            // longer there, nothing changes.
            var selectedListing = DirectoryService.PreselectedDirectoryListings.FirstOrDefault(x => x.ReferenceId == Listing.ReferenceId);
            if (selectedListing != null)
            {
                int newIndex = GetCurrentIndex(selectedListing.ReferenceId) + 1;
                // At the last listing the next index would run past the end, so the step is
                // ignored; there is no wrap-around.
                if (newIndex < DirectoryService.PreselectedDirectoryListings.Count)
                {
                    Listing = DirectoryService.PreselectedDirectoryListings[newIndex];
                    UpdateIndex();
                    UpdateListing();
                }
            }
        }

        public void ShowPreviousListing()
        {
            if(!ShowPrevAndNextArrow) return;
            var selectedListing = DirectoryService.PreselectedDirectoryListings.FirstOrDefault(x => x.ReferenceId == Listing.ReferenceId);
            if (selectedListing != null)
            {
                int newIndex = GetCurrentIndex(selectedListing.ReferenceId) - 1;
                // Likewise, the first listing has no predecessor and stays shown.
                if (newIndex >= 0)
                {
                   Listing = DirectoryService.PreselectedDirectoryListings[newIndex];
                   UpdateIndex();
                   UpdateListing();
                }
            }
        }

        private void UpdateListing()
        {
            UpdateDetails();
        }

        public async override void MainMenuButtonPressed(string code)
        {
            switch(code)
            {
                case "fullImage":
                    if (!string.IsNullOrWhiteSpace(Listing.DisplayAdImage))
                    {
                        ImageUrl = Listing.DisplayAdImage;
                        DisplayPhotoBrowserTrigger++;
                    }
                    break;
                case "updateFavourite":
                    try
                    {
                        if (Listing == null) break;
                        AlertService.Toast(AppResource.UpdatingFavourite);
                        // The toggle follows the listing's own flag, not the IsFavourite property.
                        if (Listing.IsFavourite)
                        {
                            // Removal is keyed by the listing's Id, which the add branch
                            // overwrites with the new favourite id.
                            var updatedListing = await DirectoryService.RemoveFavourite(Listing.Id);
                            if (updatedListing != null)
                            {
                                Listing.FavouriteId = null;
                                Listing.IsFavourite = false;
                                IsFavourite = false;
                            }
                        }
                        else
                        {
                            int personId = AccountDetails.PersonId;
                            int favoriteId = await DirectoryService.AddFavourite(Listing.ReferenceId, personId, UserService.AccountDetails.MyCountry.CountryId);                            
                            // A positive id means the add succeeded; the id is stored as the
                            // listing's Id and FavouriteId and also written to the entry with the
                            // same reference id in the shared preselected list.
                            if (favoriteId > 0)
                            {
                                Listing.FavouriteId = favoriteId;
                                Listing.IsFavourite = true;
                                Listing.Id = favoriteId;
                                var preselectedListing = DirectoryService.PreselectedDirectoryListings.FirstOrDefault(p => p.ReferenceId == Listing.ReferenceId);
                                if (preselectedListing != null)
                                {
                                    preselectedListing.Id = favoriteId;
                                    preselectedListing.FavouriteId = favoriteId;
                                    preselectedListing.IsFavourite = true;
                                }
                                IsFavourite = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure in either service call is logged and reported with one alert,
                        // and the flags are left as they were.
                        Debug.WriteLine(e.Message);
                        AlertService.Alert(AppResource.Error_ModifyFavourite);
                    }
                    break;
                case "callPhone":
                    // Spaces are stripped from the number before dialling, e.g. "02 9999 0000"
                    // becomes "0299990000".
                    ViewHelper.RaiseMakeCall(Listing.ContactName, Listing.Phone.Replace(" ", ""));
                    break;
                case "callOtherPhone":
                    ViewHelper.RaiseMakeCall(Listing.ContactName, Listing.OtherPhone.Replace(" ", ""));
                    break;
                case "email":
                    ViewHelper.RaiseSendEmail(Listing.Email);
                    break;
                case "showMemberLocation":                   
                    ViewHelper.RaiseFindOnMap(Listing.Latitude, Listing.Longitude, Listing.Address);                    
                    break;
                case "website":
                    OpenWebsite();
                    break;
                case "nextListing":
                    ShowNextListing();
                    break;
                case "previousListing":
                    ShowPreviousListing();
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        private async void OpenWebsite()
        {         
            // One listing may hold several websites joined by " or ", e.g. "a.com or b.com" splits
            // into two entries offered in an action sheet.
            string[] separator = new string[1] { " or " };
            var webUrls = Listing.WebUrl.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if (webUrls?.Length > 1)
            {
                string selectedUrl = (await AlertService.ActionSheetAsync(AppResource.SelectWebsite, AppResource.Common_Cancel, null, null, webUrls))?.Trim();
                // The cancel button comes back as its own label, so it is recognised by comparing
                // with the same localized text; a sheet dismissed without a choice gives null.
                if(selectedUrl != null && !selectedUrl.Equals(AppResource.Common_Cancel))
                    ViewHelper.RaiseShowUrl(selectedUrl, true);
            }
            else
            {
                // With one entry, or none after splitting, the whole WebUrl text is opened as
                // stored.
                ViewHelper.RaiseShowUrl(Listing.WebUrl, true);
            }
        }

        private void UpdateIndex()
        {
            if (!ShowPrevAndNextArrow) return;
            int currentIndex = GetCurrentIndex(Listing.ReferenceId);
            // The index strings pair the current position with the first and last positions, e.g.
            // at index 2 of 5 listings they read "0-2" and "4-2".
            StartingIndexString = string.Format("0-{0}", currentIndex);
            EndingIndexString = string.Format("{0}-{1}", DirectoryService.PreselectedDirectoryListings.Count - 1, currentIndex);
        }

        private int GetCurrentIndex(string referenceId)
        {            
            // FindIndex returns -1 when no listing has this reference id.
            return DirectoryService.PreselectedDirectoryListings.FindIndex(p => p.ReferenceId == referenceId);
        }

        #region Attributes
        public string ImageUrl
        {
            get => _imageUrl;
            set => SetProperty(ref _imageUrl, value);
        }
        public string ShopName
        {
            get => _shopName;
            set => SetProperty(ref _shopName, value);
        }
        public string CategoryHeading
        {
            get => _categoryHeading;
            set
            {
                SetProperty(ref _categoryHeading, value);
                RaisePropertyChanged(() => MemberCategoriesList);
            }
        }
        public string ContactName
        {
            get => _contactName;
            set => SetProperty(ref _contactName, value);
        }
        public string PreviewUrl
        {
            get => _previewUrl;
            set => SetProperty(ref _previewUrl, value);
        }
        public string StartingIndexString
        {
            get => _startingIndexString;
            set => SetProperty(ref _startingIndexString, value);
        }
        public string EndingIndexString
        {
            get => _endingIndexString;
            set => SetProperty(ref _endingIndexString, value);
        }
        public bool IsFavourite
        {
            get => _isFavourite;
            set => SetProperty(ref _isFavourite, value);
        }
        public bool ShowPrevAndNextArrow
        {
            get => _showPrevAndNextArrow;
            set => SetProperty(ref _showPrevAndNextArrow, value);
        }
        public int DisplayPhotoBrowserTrigger
        {
            get => _displayPhotoBrowserTrigger;
            set => SetProperty(ref _displayPhotoBrowserTrigger, value);
        }
        public Color ShopNameColor
        {
            get => _shopNameColor;
            set => SetProperty(ref _shopNameColor, value);
        }
        /// <summary>
        /// The listing's categories, or null while no listing is set.
        /// </summary>
        public List<LocalCategory> MemberCategoriesList => Listing?.Categories;
        public DirectoryListing Listing
        {
            get => _listing;
            set => SetProperty(ref _listing, value);
        }
        #endregion
    }
}
