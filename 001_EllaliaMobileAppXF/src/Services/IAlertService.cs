/*
 * Shows the app's dialogs: lists, HTML, alerts, confirmations, action sheets, toasts and a loading
 * overlay. The async forms can be awaited for the user's answer, and they take an optional
 * cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IAlertService
    {
        Task ShowListDialog(string message, List<string> items);

        void ShowHtmlDialog(string message);

        /// <summary>
        /// The action receives an IProgress&lt;double&gt; through which it reports progress while
        /// the overlay is shown.
        /// </summary>
        Task ShowLoading(string text, Func<IProgress<double>, Task> action);

        /// <summary>
        /// A null length leaves the toast's duration to the implementation.
        /// </summary>
        void Toast(string text, int? toastLengthSeconds = null);

        void Alert(string message, string title = null, string okText = null);

        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = default);

        /// <summary>
        /// The buttons are a params array, so the options follow the token as separate arguments.
        /// </summary>
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = default, params string[] buttons);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = default);
    }
}
