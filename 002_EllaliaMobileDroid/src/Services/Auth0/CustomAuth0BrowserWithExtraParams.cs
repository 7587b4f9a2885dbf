/*
 * Opens the sign-in URL in an external browser and returns a task that completes only when a reply
 * arrives through ActivityMediator, which DashboardActivity feeds from incoming intents. A
 * one-shot handler turns the reply into a BrowserResult: the exact text "UserCancel" means cancel,
 * and anything else is a success carrying the raw reply.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Auth0.OidcClient;
using IdentityModel.OidcClient.Browser;
using AndroidUri = Android.Net.Uri;

namespace Ellalia.Mobile.Droid.Services.Auth0
{
    using Ellalia.Mobile.AppXF.Services;
    using MvvmCross;

    public class CustomAuth0BrowserWithExtraParams : IBrowser
    {

        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default(CancellationToken))
        {
            var languageService = Mvx.IoCProvider.Resolve<IResourceProviderService>();
            if (String.IsNullOrWhiteSpace(options.StartUrl))
                throw new ArgumentException("Missing StartUrl", nameof(options));

            if (String.IsNullOrWhiteSpace(options.EndUrl))
                throw new ArgumentException("Missing EndUrl", nameof(options));

            var tcs = new TaskCompletionSource<BrowserResult>();
            void OnResponse(string response)
            {
                // Unsubscribing first makes the handler run at most once, so a second message
                // cannot call SetResult on an already completed task, which would throw.
                ActivityMediator.Instance.ActivityMessageReceived -= OnResponse;
                if (response == "UserCancel")
                {
                    tcs.SetResult(new BrowserResult
                    {
                        ResultType = BrowserResultType.UserCancel
                    });
                }
                else
                {
                    tcs.SetResult(new BrowserResult { Response = response, ResultType = BrowserResultType.Success });
                }
            }

            var url = new StringBuilder(options.StartUrl ?? "");
            if (languageService != null)
            {
                // For a French culture this adds "&ui_locales=fr", followed by "&mobile=true";
                // both begin with '&', so StartUrl must already carry a query string.
                url.Append("&ui_locales=" + languageService.Culture.TwoLetterISOLanguageName);
            }
            url.Append("&mobile=true");

            // Subscribed before the browser starts, so an early reply is not missed.
            ActivityMediator.Instance.ActivityMessageReceived += OnResponse;

            var uri = AndroidUri.Parse(url.ToString());
            var intent = new Intent(Intent.ActionView, uri);
            intent.AddFlags(ActivityFlags.NoHistory);
            // NewTask is required because the start comes from the application context rather than
            // an activity; NoHistory keeps the browser entry off the back stack.
            intent.AddFlags(ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);
            return tcs.Task;
        }


    }
}
