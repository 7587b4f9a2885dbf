/*
 * Puts two dialog libraries behind one service. Acr.UserDialogs handles alerts, confirmations and
 * action sheets, which pass straight through. AiForms.Dialogs shows the custom list, HTML, loading
 * and toast views. Each AiForms path first calls DeviceLocale.InitAiFormsDialog, so that setup
 * comes before every Dialog, Loading or Toast use. Both dependencies are resolved from the
 * MvvmCross container each time they are read.
 */
using Ellalia.Mobile.AppXF.Controls;
using MvvmCross;
using Acr.UserDialogs;
using AiForms.Dialogs;
using AiForms.Dialogs.Abstractions;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellalia.Mobile.AppXF.Services
{
    public class AlertService : IAlertService
    {
        protected IUserDialogs UserDialogs => Mvx.IoCProvider.Resolve<IUserDialogs>();
        protected IDeviceLocale DeviceLocale => Mvx.IoCProvider.Resolve<IDeviceLocale>();

        public async Task ShowListDialog(string message, List<string> items)
        {
            DeviceLocale.InitAiFormsDialog();

            // The anonymous object carries the message as Title and the items as ItemsSource into
            // the ListviewDialog view.
            await Dialog.Instance.ShowAsync<ListviewDialog>(new
            {
                Title = message,
                ItemsSource = items,
            });
        }

        /// <summary>
        /// Returns void, so callers cannot await it; the created dialog is disposed only after its
        /// ShowAsync has finished.
        /// </summary>
        public async void ShowHtmlDialog(string message)
        {
            DeviceLocale.InitAiFormsDialog();

            var reusableDialog = Dialog.Instance.Create<HtmlDialogAlert>(new
            {
                Text = message,
            });

            await reusableDialog.ShowAsync();
            reusableDialog.Dispose();
        }

        public async Task ShowLoading(string text, Func<IProgress<double>, Task> action)
        {
            DeviceLocale.InitAiFormsDialog();

            // StartAsync hands action an IProgress<double> that it can report to while the loading
            // view with the given text is shown.
            var reusableLoading = Loading.Instance.Create<CustomLoadingView>(new
            {
                Text = text,
            });

            // Disposed even if action throws.
            try
            {
                await reusableLoading.StartAsync(action);
            }
            finally
            {
                reusableLoading.Dispose();
            }
        }

        public void HideLoading()
        {
            // Acts on the shared Loading.Instance rather than on a view created by ShowLoading.
            Loading.Instance.Hide();
        }

        /// <summary>
        /// The length is given in seconds (3 by default) and passed to the toast as milliseconds.
        /// </summary>
        public void Toast(string text, int? toastLengthSeconds = null)
        {
            // Worked values: with no length given, Length becomes 3 * 1000 = 3000; passing 5 gives
            // 5000.
            if (!toastLengthSeconds.HasValue)
                toastLengthSeconds = 3;

            DeviceLocale.InitAiFormsDialog();

            AiForms.Dialogs.Toast.Instance.Show<CustomToast>(new
            {
                Text = text,
                Length = toastLengthSeconds * 1000,
            });
        }

        public void Alert(string message, string title = null, string okText = null)
        {
            // This and the Alert, AlertAsync, ActionSheetAsync, Confirm and ConfirmAsync members
            // below forward their arguments unchanged to IUserDialogs and return its result.
            UserDialogs.Alert(message, title, okText);
        }

        public void Alert(AlertConfig alertConfig)
        {
            UserDialogs.Alert(alertConfig);
        }

        public Task AlertAsync(string message, string title = null, string okText = null, System.Threading.CancellationToken? cancelToken = default)
        {
            return UserDialogs.AlertAsync(message, title, okText, cancelToken);
        }

        public Task AlertAsync(AlertConfig config, System.Threading.CancellationToken? cancelToken = default)
        {
            return UserDialogs.AlertAsync(config, cancelToken);
        }

        /// <summary>
        /// buttons is a params array, so trailing strings become the sheet's options; the returned
        /// task yields the text of the chosen button.
        /// </summary>
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, System.Threading.CancellationToken? cancelToken = default, params string[] buttons)
        {
            return UserDialogs.ActionSheetAsync(title, cancel, destructive, cancelToken, buttons);
        }

        public void Confirm(ConfirmConfig confirmConfig)
        {
            UserDialogs.Confirm(confirmConfig);
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, System.Threading.CancellationToken? cancelToken = default)
        {
            return UserDialogs.ConfirmAsync(message, title, okText, cancelText, cancelToken);
        }
    }
}
