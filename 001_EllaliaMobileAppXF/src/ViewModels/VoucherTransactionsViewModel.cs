/*
 * Shows the transactions for the merchant id received at navigation. Prepare starts the fetch, and
 * the result lands in MerchantTransactions. IsLoadingList is true from construction and flips to
 * false once the fetch ends, whether it succeeded or not. LanguageChanged keeps the header title
 * in the current language.
 */
using MvvmCross.Commands;
using System.Collections.Generic;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using System;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class VoucherTransactionsViewModel : BaseViewModel<string>, IBaseViewModel
    {
        private List<MerchantTransaction> _merchantTransactions;

        /// <summary>
        /// Starts true so the view shows loading before Prepare's fetch has even begun.
        /// </summary>
        private bool _isLoadingList = true;

        protected override string VmName => nameof(VoucherTransactionsViewModel);

        public VoucherTransactionsViewModel()
        {
            LeftImageHeader = OtherResources.Images.archive;
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.VoucherTransactions;
        }

        public override void Prepare(string parameter)
        {
            RequestMerchantTransactions(parameter);
        }

        /// <summary>
        /// async void lets Prepare start it without waiting. Prepare returns before the list
        /// arrives, and the bound properties update the view when it does.
        /// </summary>
        private async void RequestMerchantTransactions(string merchantId)
        {
            // A failed fetch is shown as an error, and loading ends either way.
            try
            {
                MerchantTransactions = await MerchantCreditService.GetMerchantTransactions(merchantId);
            }
            catch (Exception e)
            {
                HandleException(e, AppResource.Error_Other);
            }
            IsLoadingList = false;
        }

        public List<MerchantTransaction> MerchantTransactions
        {
            get => _merchantTransactions; set => SetProperty(ref _merchantTransactions, value);
        }

        public bool IsLoadingList
        {
            get => _isLoadingList; set => SetProperty(ref _isLoadingList, value);
        }
    }
}
