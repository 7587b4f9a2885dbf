/*
 * Abstract base for the manual entry form that collects an account number, an account name and an
 * amount. The constructor subscribes to messenger messages that either fill the form from a chosen
 * address book entry or clear it, and Close disposes both subscriptions before closing. Each
 * Validate method copies a ValidationResult from the base into an error text and an error flag.
 * Together the three flags decide IsEntryValid and the result of Validate. Subclasses supply the
 * page type, the label texts and the button handling.
 */
using Acr.UserDialogs;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Helpers;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using Ellalia.Mobile.AppXF.Resources;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public abstract class ManualEntryViewModel : BaseViewModel, IBaseViewModel
    {
        /// <summary>
        /// The tokens are kept in fields because disposing a token ends its subscription, and
        /// MvvmCross by default holds subscriptions weakly, dropping them once their token is
        /// collected.
        /// </summary>
        private MvxSubscriptionToken _memberSelectedToken;
        private MvxSubscriptionToken _clearFormToken;

        public ManualEntryViewModel()
        {
            // Subscribe to the messenger system
            _memberSelectedToken = Messenger.Subscribe<AddressBookMessage>(MemberSelected);
            _clearFormToken = Messenger.Subscribe<ClearManualEntryMessage>(ClearForm);
        }

        /// <summary>
        /// The AccountNumber and AccountName setters turn CheckBoxEnabled on, so the checkbox is
        /// switched off only after both are set. Reversing that order would leave it enabled for an
        /// entry taken from the address book.
        /// </summary>
        private void MemberSelected(AddressBookMessage addressBookMessage)
        {
            AddressBook addressbook = addressBookMessage.SelectedAddressBook;

            AccountNumber = addressbook.AccountOrCardNumber;
            AccountName = addressbook.MemberName;
            ValidateName();
            ValidateNumber();

            AddToAddressBook = false;
            CheckBoxEnabled = false;
        }

        /// <summary>
        /// Disposing the tokens stops this form from receiving messages after it closes.
        /// </summary>
        public override void Close(MvxViewModel mvxViewModel)
        {
            _memberSelectedToken.Dispose();
            _clearFormToken.Dispose();
            base.Close(mvxViewModel);
        }

        /// <summary>
        /// Resets the fields, error texts and flags together, so IsEntryValid is true again, and
        /// leaves the checkbox enabled but unchecked.
        /// </summary>
        protected void ClearForm(ClearManualEntryMessage clearManualEntryMessage)
        {
            AccountNumber = "";
            AccountName = "";
            Amount = "";

            AccountNumberError = null;
            AccountNameError = null;
            AmountError = null;

            IsAmountError = false;
            IsAccountNameError = false;
            IsAccountNumberError = false;
            CheckBoxEnabled = true;
            AddToAddressBook = false;
        }

        /// <summary>
        /// Checks the stored, already cleaned amount. The error text is set before the flag, so the
        /// notifications raised by the flag's setter carry the new text.
        /// </summary>
        public void ValidateAmount()
        {
            var validationResult = ValidateAmount(_amount);
            AmountError = validationResult.Summary;
            IsAmountError = !validationResult.IsValid;
        }

        public void ValidateName()
        {
            ValidationResult valResult = ValidateAccountName(AccountName);
            AccountNameError = valResult.Summary;
            IsAccountNameError = !valResult.IsValid;
        }

        public void ValidateNumber()
        {
            ValidationResult valResult = ValidateAccountNumber(AccountNumber, false);
            AccountNumberError = valResult.Summary;
            IsAccountNumberError = !valResult.IsValid;
        }

        /// <summary>
        /// Runs only the named check, or all three for any other value, but the result reads all
        /// three flags. An error left by an earlier check still fails it. Example:
        /// Validate(ValidateType.Amount) with a valid amount returns false if IsAccountNameError is
        /// still true from an earlier name check.
        /// </summary>
        protected bool Validate(ValidateType validateType)
        {
            switch (validateType)
            {
                case ValidateType.Amount:
                    ValidateAmount();
                    break;
                case ValidateType.AccountName:
                    ValidateName();
                    break;
                case ValidateType.AccountNumber:
                    ValidateNumber();
                    break;
                default:
                    ValidateAmount();
                    ValidateName();
                    ValidateNumber();
                    break;
            }

            return !IsAmountError && !IsAccountNameError && !IsAccountNumberError;
        }

        /// <summary>
        /// Determine if we should add the member to the address book
        /// </summary>
        public bool AddToAddressBook
        {
            get => _addToAddressBook;
            set => SetProperty(ref _addToAddressBook, value);
        }

        /// <summary>
        /// Determine if entry is valid
        /// </summary>
        protected bool IsEntryValid => !IsAccountNameError &&
                                       !IsAccountNumberError &&
                                       !IsAmountError;

        /// <summary>
        /// Each flag setter stores the value without comparing and raises change notifications for
        /// the flag and its error text on every set. The number and amount setters also notify
        /// IsEntryValid.
        /// </summary>
        public bool IsAccountNumberError
        {
            set
            {
                _isAccountNumberError = value;
                RaisePropertyChanged(() => IsEntryValid);
                RaisePropertyChanged(() => AccountNumberError);
                RaisePropertyChanged(() => IsAccountNumberError);
            }
            get => _isAccountNumberError;
        }

        public bool IsAccountNameError
        {
            set
            {
                _isAccountNameError = value;
                RaisePropertyChanged(() => AccountNameError);
                RaisePropertyChanged(() => IsAccountNameError);
            }
            get => _isAccountNameError;
        }

        public bool IsAmountError
        {
            set
            {
                _isAmountError = value;
                RaisePropertyChanged(() => IsEntryValid);
                RaisePropertyChanged(() => AmountError);
                RaisePropertyChanged(() => IsAmountError);
            }
            get => _isAmountError;
        }

        public bool CheckBoxEnabled
        {
            get => _checkBoxEnabled;
            set => SetProperty(ref _checkBoxEnabled, value);
        }

        /// <summary>
        /// Tells which kind of manual entry page a subclass is.
        /// </summary>
        public abstract ManualEntryPageType EntryPageType { get; }

        #region Form Fields


        private bool _isAccountNumberError;
        private bool _isAccountNameError;
        private bool _isAmountError;

        /// <summary>
        /// The checkbox starts disabled; setting any account field enables it.
        /// </summary>
        private bool _checkBoxEnabled = false;
        private bool _addToAddressBook = false;

        private string _accountNumber;
        private string _accountNumberValidated;
        private string _accountNumberError;

        private string _accountName;
        private string _accountNameValidated;
        private string _accountNameError;

        /// <summary>
        /// Starts empty rather than null, so a first ValidateAmount call sees an empty string.
        /// </summary>
        private string _amount = string.Empty;
        private string _amountError;

        /// <summary>
        /// Any set, including one from ClearForm or an address book pick, enables the checkbox
        /// before the value is stored.
        /// </summary>
        public string AccountNumber
        {
            get => _accountNumber;
            set
            {
                CheckBoxEnabled = true;
                SetProperty(ref _accountNumber, value);
            }
        }

        public string AccountNumberValidated
        {
            get => _accountNumberValidated;
            set
            {
                CheckBoxEnabled = true;
                SetProperty(ref _accountNumberValidated, value);
            }
        }

        public string AccountNumberError
        {
            get => _accountNumberError;
            set => SetProperty(ref _accountNumberError, value);
        }

        public string AccountName
        {
            get => _accountName;
            set
            {
                CheckBoxEnabled = true;
                SetProperty(ref _accountName, value);
            }
        }

        public string AccountNameValidated
        {
            get => _accountNameValidated;
            set
            {
                CheckBoxEnabled = true;
                SetProperty(ref _accountNameValidated, value);
            }
        }

        public string AccountNameError
        {
            get => _accountNameError;
            set => SetProperty(ref _accountNameError, value);
        }


        public string Amount
        {
            get => _amount;
            set
            {
                // The stored value is the output of ResourceProvider.CleanCurrencyString, so
                // reading Amount can return different text than was set. A change notification is
                // raised on every set.
                _amount = ResourceProvider.CleanCurrencyString(value);
                RaisePropertyChanged(() => Amount);
            }
        }

        public string AmountError
        {
            get => _amountError;
            set => SetProperty(ref _amountError, value);
        }

        #endregion Form Fields

        #region Strings

        /// <summary>
        /// Label texts come from each subclass, so the shared form shows page-specific wording.
        /// </summary>
        public abstract string AddressBookText { get; }
        public abstract string AccountNumberText { get; }
        public abstract string AccountNameText { get; }
        public abstract string AddToAddressBookText { get; }

        #endregion Strings
    }
}
