/*
 * Lists address book entries of the kind passed as the navigation parameter and hands back the one
 * the user picks. Prepare(parameter) starts the load, which fills AddressBookList from
 * AddressBookService and toggles ShowEmptyView. Selecting an entry publishes an AddressBookMessage
 * through Messenger and closes this view model.
 */
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class UserAddressBookViewModel : BaseViewModel<AddressBookTypes>, IBaseViewModel
    {
        AddressBook _selectedAddressBook;
        List<AddressBook> _addressBookList;
        bool _showEmptyView;

        protected override string VmName => "UserAddressBookViewModel";

        public UserAddressBookViewModel()
        {
            LeftImageHeader = OtherResources.Images.addressbook;
        }

        public async override Task Initialize()
        {
            await base.Initialize();
        }

        public override void Prepare()
        {

        }

        public override void Prepare(AddressBookTypes parameter)
        {
            RequestUpdateAddressBook(parameter);
        }

        private async void RequestUpdateAddressBook(AddressBookTypes addressBookType)
        {
            try
            {
                // Hidden during the fetch, so an earlier empty state isn't shown while loading.
                ShowEmptyView = false;

                AddressBookList = await AddressBookService.GetAddressBook(addressBookType);
                // True only for a non-null empty list. A null result leaves the empty view hidden.
                ShowEmptyView = AddressBookList?.Count == 0;
            }
            catch (Exception ex)
            {
                // A failed fetch shows the empty view and reports the error with the generic
                // Error_Other message.
                ShowEmptyView = true;
                HandleException(ex, AppResource.Error_Other, null);
            }
        }

        private void MemberSelected(AddressBook addressBook)
        {
            Messenger.Publish(new AddressBookMessage(this, addressBook));
            Close(this);
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.AddressBook_BannerTitle;
        }

        public AddressBook SelectedAddressBook
        {
            get => _selectedAddressBook;
            set
            {
                SetProperty(ref _selectedAddressBook, value);
                // Every assignment, including null or a repeat of the current entry, publishes the
                // selection and closes the view.
                MemberSelected(value);
            }
        }

        public List<AddressBook> AddressBookList
        {
            get => _addressBookList;
            set => SetProperty(ref _addressBookList, value);
        }
        public bool ShowEmptyView
        {
            get => _showEmptyView;
            set => SetProperty(ref _showEmptyView, value);
        }
    }
}
