/*
 * Builds the education screen's link buttons from the links UrlHelper supplies and opens a link's
 * URL when one is picked. The list is made once in the constructor, each link becoming a
 * VELLELORCategory whose Id is the link type's numeric value and whose label and image come from
 * that type. Selection drives the opening: setting SelectedCategory to an item opens its Url, then
 * resets the selection to null.
 */
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using System.Collections.Generic;
using System.Linq;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class EducationListViewModel : BaseViewModel, IBaseViewModel
    {
        /// <summary>
        /// Kept after building; for Thai-language users in Thailand the tips entries have their Url
        /// overwritten in place.
        /// </summary>
        private List<MobileLinks> links;
        private List<VELLELORCategory> _categoriesList;
        private VELLELORCategory _selectedCategory;

        protected override string VmName => "EducationListViewModel";

        public EducationListViewModel()
        {
            LeftImageHeader = Images.mortarboard;
            SetEducationList();
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.Education_BannerTitle;
        }


        private void SetEducationList()
        {
            links = UrlHelper.GetEducationLinks();
            
            CategoriesList = links.Select(link =>
            {

                string buttonText = link.LinkType.ToLinkText();

                // Only Thailand accounts get these changes: the trade-rules button is relabelled,
                // and under th-TH both tips entries point to the Thai tips link.
                if (AccountDetails.MyCountry.CountryId == (int)CountryEnums.Thailand)
                {
                    if (link.LinkType == MenuLinks.TradeRules)
                        buttonText = AppResource.TradeRulesInEnglish.ToUpper();

                    if (LanguageService.MyLanguage.Code == "th-TH" && (link.LinkType == MenuLinks.Tips || link.LinkType == MenuLinks.TipsinThai))
                    {
                        link.Url = LinkService.GetLink(MenuLinks.TipsinThai);
                    }
                }
                return new VELLELORCategory()
                {
                    DisplayName = buttonText,
                    ImageUrl = link.LinkType.ToButtonImage(),
                    Id = (int)link.LinkType,
                    Url = link.Url
                };
            }).ToList();
        }

        private void EducationItemSelected(string url)
        {
            ViewHelper.RaiseShowUrl(url, true);
            // Resetting to null re-enters the setter, whose null check stops a second open and
            // lets the same item be tapped again.
            SelectedCategory = null;
        }

        public List<VELLELORCategory> CategoriesList
        {
            get => _categoriesList;
            set => SetProperty(ref _categoriesList, value);
        }

        public VELLELORCategory SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                SetProperty(ref _selectedCategory, value);
                if (value != null)
                    EducationItemSelected(value.Url);
            }
        }

    }
}
