// Stand-in for Acr.UserDialogs (not served here): dialogs are recorded and answered as the phone's user would (OK / confirm unless a caller sets another answer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        IDisposable Confirm(ConfirmConfig config);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
    }

    // One dialog as the user saw it, and the button the user chose.
    public class ShownDialog
    {
        public string Kind { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public List<string> Buttons { get; set; }
        public string Answer { get; set; }
    }

    public static partial class UserDialogs
    {
        /// <summary>
        /// Always this recorder, needing no Init; the Acr.UserDialogs Instance shows native
        /// dialogs.
        /// </summary>
        public static IUserDialogs Instance { get; } = new RecordingUserDialogs();

        public static List<ShownDialog> Shown { get; } = new List<ShownDialog>();

        // One-shot answers for the next dialog of that kind; null means the default
        // (confirm: true; action sheet: its first button). Set the cancel text to cancel a sheet.
        public static bool? NextConfirmAnswer { get; set; }
        public static string NextActionSheetAnswer { get; set; }

        private static string Record(string kind, string title, string message, string answer, params string[] buttons)
        {
            lock (Shown)
                Shown.Add(new ShownDialog { Kind = kind, Title = title, Message = message, Buttons = buttons.Where(b => b != null).ToList(), Answer = answer });
            return answer;
        }

        private sealed class Closed : IDisposable
        {
            /// <summary>
            /// Does nothing; in Acr.UserDialogs disposing the returned handle dismisses a dialog
            /// that is still open.
            /// </summary>
            public void Dispose() { }
        }

        private sealed class RecordingUserDialogs : IUserDialogs
        {
            public IDisposable Alert(string message, string title = null, string okText = null)
            {
                Record("Alert", title, message, okText ?? "Ok", okText ?? "Ok");
                return new Closed();
            }

            public IDisposable Alert(AlertConfig config) => Alert(config.Message, config.Title, config.OkText);

            public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
            {
                Alert(message, title, okText);
                return Task.CompletedTask;
            }

            public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null) =>
                AlertAsync(config.Message, config.Title, config.OkText, cancelToken);

            public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
            {
                // Picked with no tap, unlike Acr.UserDialogs, which returns the button the user
                // taps: a set answer, else the first button, else the cancel text.
                var answer = NextActionSheetAnswer ?? buttons?.FirstOrDefault() ?? cancel;
                NextActionSheetAnswer = null;
                var all = (buttons ?? new string[0]).Concat(new[] { destructive, cancel }).ToArray();
                return Task.FromResult(Record("ActionSheet", title, null, answer, all));
            }

            public IDisposable Confirm(ConfirmConfig config)
            {
                ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText);
                return new Closed();
            }

            public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
            {
                // Answered at once and the token is ignored, whereas Acr.UserDialogs waits for the
                // user's choice.
                var ok = NextConfirmAnswer ?? true;
                NextConfirmAnswer = null;
                okText = okText ?? "Ok";
                cancelText = cancelText ?? "Cancel";
                Record("Confirm", title, message, ok ? okText : cancelText, okText, cancelText);
                return Task.FromResult(ok);
            }
        }
    }
}
