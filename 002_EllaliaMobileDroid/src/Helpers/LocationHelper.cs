/*
 * Asks Google Play Services whether the device's location settings meet a high-accuracy request
 * and, when the user can fix them, shows the system dialog to turn location on. It is
 * fire-and-forget: callers such as DashboardActivity cannot await it, and any failure is dropped.
 */
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Locations;
using Android.Runtime;
using System;

namespace Ellalia.Mobile.Droid.Helpers
{
    using MvvmCross.Binding.Extensions;

    public static class LocationHelper
    {
        /// <summary>
        /// Intervals are in milliseconds: FIVE_MINUTES is 300000 and TWO_MINUTES is 120000.
        /// </summary>
        private const long ONE_MINUTE = 60000;
        private const long FIVE_MINUTES = 5 * ONE_MINUTE;
        private const long TWO_MINUTES = 2 * ONE_MINUTE;

        public static async void TurnOnGPSAndroid(Android.App.Activity activity)
        {
            try
            {
                GoogleApiClient googleApiClient = new GoogleApiClient.Builder(activity)
                .AddApi(LocationServices.API).Build();
                googleApiClient.Connect();

                // This request only describes the settings needed for the check; it starts no
                // updates.
                LocationRequest locRequest = new LocationRequest()
                    .SetPriority(LocationRequest.PriorityHighAccuracy)
                    .SetInterval(FIVE_MINUTES)
                    .SetFastestInterval(TWO_MINUTES);

                LocationSettingsRequest.Builder builder = new LocationSettingsRequest.Builder().AddLocationRequest(locRequest);
                builder.SetAlwaysShow(false);
                var result = await LocationServices.SettingsApi.CheckLocationSettingsAsync(googleApiClient,
                builder.Build());

                // The client is only needed for this check, so it lets go of the activity.
                googleApiClient.Disconnect();

                // The dialog's outcome comes back to the activity's OnActivityResult with request
                // code 0.
                if (result.Status.StatusCode == LocationSettingsStatusCodes.ResolutionRequired)
                {
                    result.Status.StartResolutionForResult(activity, 0);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
