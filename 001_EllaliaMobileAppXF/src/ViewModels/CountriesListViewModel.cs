/*
 * Lets the user pick a country from the list that CountryService.GetCountriesDB returns when the
 * view model is built. Assigning SelectedCountry publishes a CountryMessage carrying the choice
 * through the messenger and then goes back through the base handler, so any view model that needs
 * the choice must subscribe to that message.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Ellalia.Mobile.AppXF.Services;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    using Ellalia.Mobile.AppXF.Models;
    using Ellalia.Mobile.AppXF.OtherResources;
    using Ellalia.Mobile.AppXF.Resources;
    using System.Collections.Generic;

    public class CountriesListViewModel : BaseViewModel, IBaseViewModel
    {
        #region Fields
        private List<VELLELORCountry> _countriesList;
        private VELLELORCountry _selectedCountry;
        #endregion

        protected override string VmName { get { return "CountriesListViewModel"; } }

        public CountriesListViewModel() : base ()
        {
            CountriesList = CountryService.GetCountriesDB();

            LeftImageHeader = Images.internet;
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.CountryList_BannerTitle;
        }

        #region Methods
        private void CountrySelected(VELLELORCountry selectedCountry)
        {
            Messenger.Publish(new CountryMessage(this, selectedCountry));
            MainMenuButtonPressed("back");
        }
        #endregion

        #region Attributes
        public List<VELLELORCountry> CountriesList
        {
            get => _countriesList;
            set => SetProperty(ref _countriesList, value);
        }
        public VELLELORCountry SelectedCountry
        {
            get => _selectedCountry;
            // The message is published and the page left on every assignment, including an
            // assignment of null, because CountrySelected runs unconditionally after SetProperty.
            set { SetProperty(ref _selectedCountry, value); CountrySelected(_selectedCountry); }
        }
        #endregion
    }
}
