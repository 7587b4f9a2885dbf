/*
 * Shows the offices of the selected country grouped under state headings. The constructor
 * subscribes to country-change messages, builds the state table, and loads the account's country
 * through the same CountrySelected path; Close disposes the subscription. LoadOffices fetches,
 * sorts and groups offices and drops replies for a country that is no longer selected. It also
 * sets LoadedOffices and EmptyResultMessage for the view. Two lazily built commands show an
 * office's details or dial its phone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class OfficesListViewModel : BaseViewModel, IBaseViewModel
    {
        protected override string VmName
        {
            get { return "OfficesListViewModel"; }
        }

        /// <summary>
        /// Kept so that Close can dispose the messenger subscription made in the constructor.
        /// </summary>
        private readonly MvxSubscriptionToken _token;

        /// <summary>
        /// Starts true, the same loading state that LoadOffices sets when it begins.
        /// </summary>
        private bool _loadedOffices = true;
        public OfficesListViewModel()
        {
            _token = Messenger.Subscribe<CountryMessage>(CountrySelected);
            CreateStateList();
            CountrySelected(new CountryMessage(this, AccountDetails.MyCountry));
        }

        public override void Close(MvxViewModel mvxViewModel)
        {
            base.Close(mvxViewModel);
            _token.Dispose();
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.OfficeDetails_BannerTitle;
            LeftImageHeader = Images.business;
        }

        /// <summary>
        /// The incoming country object is changed in place to an upper-case name. Offices reload
        /// only when its CountryId differs from the current one, so a repeated message for the same
        /// country does nothing. The first call always loads because SelectedCountry starts null.
        /// </summary>
        private void CountrySelected(CountryMessage countryMessage)
        {
            var countrySelected = countryMessage.SelectedCountry;
            countrySelected.Name = countrySelected.Name.ToUpper();
            if (countrySelected.CountryId != SelectedCountry?.CountryId)
            {
                SelectedCountry = countrySelected;
                LoadOffices(_selectedCountry.CountryId);
            }
        }

        public ICommand OfficeSelectedCommand
        {
            get
            {
                // Created on first access and reused afterwards, so bindings get the same instance
                // each time; null items are ignored.
                _officeSelectedCommand = _officeSelectedCommand ?? new MvxCommand<EllaliaOfficesDto>(async (item) =>
                {
                    if (item != null)
                    {
                        await AlertService.AlertAsync(item.BusinessName + "\n" + item.AddressString + "\n" + item.Phone, item.Name, AppResource.Common_Ok);
                    }
                });
                return _officeSelectedCommand;
            }
        }

        public ICommand CallOfficeCommand
        {
            get
            {
                _callOfficeCommand = _callOfficeCommand ?? new MvxCommand<EllaliaOfficesDto>((item) =>
                {
                    if (item != null)
                    {
                        // Spaces are removed before dialling, and an office whose phone is missing
                        // or blank is not called.
                        string phone = item.Phone?.Replace(" ", "") ?? "";
                        if (!string.IsNullOrWhiteSpace(phone))
                        {
                            ViewHelper.RaiseMakeCall(item.Name, phone);
                        }
                    }
                });
                return _callOfficeCommand;
            }
        }

        /// <summary>
        /// Callers continue before the offices arrive, because the method is async void. The list
        /// is emptied first, so old offices disappear while loading.
        /// </summary>
        public async void LoadOffices(int countryId)
        {
            LoadedOffices = true;
            OfficeList = new List<OfficeGroup>();
            try
            {
                var tempOfficeGroup = new List<OfficeGroup>();
                // Sorting by State and then Name puts the groups in state order, with offices in
                // alphabetical order within each group.
                List<EllaliaOfficesDto> tempOffices = (await OfficeService.GetBrokerages(countryId))?.OrderBy(x => x.State).ThenBy(x => x.Name).ToList();
                // The reply for a country no longer selected is dropped; the pending request of
                // the selected one fills the list and ends the loading.
                if (countryId != SelectedCountry?.CountryId) return;
                foreach (EllaliaOfficesDto office in tempOffices ?? new List<EllaliaOfficesDto>())
                {
                    // The heading is the full state name when the office's State matches a
                    // ShortName ignoring case, so "qld" gives "QUEENSLAND". Otherwise it is the
                    // State in upper case, or the office name when State is blank. A null State
                    // throws here, and the catch below reports it.
                    string heading = StatesList.FirstOrDefault(s => s.ShortName.ToLower() == office.State.ToLower())?.Name.ToUpper() ?? office.State.ToUpper();
                    if (string.IsNullOrWhiteSpace(heading))
                        heading = office.Name;
                    office.GroupHeading = heading;
                }

                if (tempOffices?.Count > 0)
                {
                    // Groups are keyed on the raw State text and compared case-sensitively, so
                    // "QLD" and "Qld" form separate groups. Each group takes its heading from its
                    // first office.
                    foreach (IGrouping<string, EllaliaOfficesDto> officeGroup in tempOffices.GroupBy(p => p.State))
                    {
                        var firstOffice = officeGroup.FirstOrDefault();
                        tempOfficeGroup.Add(new OfficeGroup(firstOffice.GroupHeading, officeGroup.ToList()));
                    }
                }
                OfficeList = tempOfficeGroup;
            }
            catch (Exception e)
            {
                HandleException(e, AppResource.Error_Timeout, (error) => AlertService.Alert(error));
            }

            // Reached after success or after a caught error. In both cases the upper-cased empty
            // message is derived from what OfficeList holds.
            LoadedOffices = false;
            EmptyResultMessage = (OfficeList?.Count > 0) ? "" : AppResource.OfficeList_NoOfficesFound.ToUpper();
        }

        /// <summary>
        /// Maps state and territory abbreviations to the full names used as group headings.
        /// </summary>
        private void CreateStateList()
        {
            StatesList = new List<State>()
            {
                new State{ Name = "QUEENSLAND", ShortName = "QLD"},
                new State{ Name = "VICTORIA", ShortName = "VIC"},
                new State{ Name = "NEW SOUTH WALES", ShortName = "NSW"},
                new State{ Name = "TASMANIA", ShortName = "TAS"},
                new State{ Name = "WESTERN AUSTRALIA", ShortName = "WA"},
                new State{ Name = "SOUTH AUSTRALIA", ShortName = "SA"},
                new State{ Name = "NORTHERN TERRITORY", ShortName = "NT"},
                new State{ Name = "AUSTRALIAN CAPITAL TERRITORY", ShortName = "ACT"},
            };
        }

        #region fields
        private ICommand _officeSelectedCommand;
        private ICommand _callOfficeCommand;

        private string _emptyResultMessage;
        public string EmptyResultMessage
        {
            get => _emptyResultMessage;
            set => SetProperty(ref _emptyResultMessage, value);
        }

        public bool LoadedOffices
        {
            get => _loadedOffices;
            set => SetProperty(ref _loadedOffices, value);
        }

        private VELLELORCountry _selectedCountry;
        public VELLELORCountry SelectedCountry
        {
            get => _selectedCountry;
            set => SetProperty(ref _selectedCountry, value);
        }

        private List<OfficeGroup> _officeList;
        public List<OfficeGroup> OfficeList
        {
            get { return _officeList; }
            set { SetProperty(ref _officeList, value); }
        }

        private List<State> _statesList;
        public List<State> StatesList
        {
            get => _statesList;
            set => SetProperty(ref _statesList, value);
        }
        #endregion
    }

    /// <summary>
    /// Pairs a full state name with its abbreviation, for the heading lookup in LoadOffices.
    /// </summary>
    public class State
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
    }
}
