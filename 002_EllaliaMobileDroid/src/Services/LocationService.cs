/*
 * Tracks the device position with the fused location provider and reports location availability.
 * The object is both the ILocationService and its own LocationCallback. Start (re)subscribes it to
 * updates, every five minutes and at most every two, once fine location is granted. The provider
 * then calls OnLocationResult and OnLocationAvailability, which keep the latest fix in Location
 * and raise GPSAvailabilityChangedEvent. Initialize must run before Start, or no client exists and
 * no updates arrive; readers get a copy of the fix, or a fixed fallback point for AU accounts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content.PM;
using Android.Gms.Location;
using Android.OS;
using Android.Support.V4.Content;
using Android.Util;

namespace Ellalia.Mobile.Droid.Services
{
    using Ellalia.Mobile.AppXF.Models;
    using Ellalia.Mobile.AppXF.Services;
    using Xamarin.Forms;
    using MvvmCross;

    public class LocationService : LocationCallback, ILocationService
    {
        public event EventHandler<GPSPermissionEnums> GPSAvailabilityChangedEvent;

        private FusedLocationProviderClient fusedLocationProviderClient;
        private LocationRequest locationRequest;
        /// <summary>
        /// Set after a subscription attempt and cleared after removal, so Start knows to
        /// unsubscribe first; it becomes true after Start even when no client exists.
        /// </summary>
        private bool isRequestingLocationUpdates = false;
        private const long ONE_MINUTE = 60000;
        private const long FIVE_MINUTES = 5 * ONE_MINUTE;
        private const long TWO_MINUTES = 2 * ONE_MINUTE;
        private Activity activity;
        /// <summary>
        /// Records whether an availability report has already restarted updates; it is cleared when
        /// location becomes unavailable, so the next available report restarts them again.
        /// </summary>
        private bool isStarted = false;

        private IUserService UserService => Mvx.IoCProvider.Resolve<IUserService>();
        public LocationService(Activity activity)
        {
            this.activity = activity;
        }

        public void Initialize()
        {
            if (IsGooglePlayServicesInstalled())
            {
                locationRequest = new LocationRequest()
                    .SetPriority(LocationRequest.PriorityHighAccuracy)
                    .SetInterval(FIVE_MINUTES)
                    .SetFastestInterval(TWO_MINUTES);

                // Without this client, StartRequestingLocationUpdates and
                // StopRequestLocationUpdates do nothing.
                fusedLocationProviderClient = LocationServices.GetFusedLocationProviderClient(activity);
            }
            else
            {
                Log.Error("LocationService", "Error: No google play services is installed on this device");
            }
        }

        private bool IsGooglePlayServicesInstalled()
        {
            var queryResult = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(activity.ApplicationContext);
            if (queryResult == Android.Gms.Common.ConnectionResult.Success)
            {
                Android.Util.Log.Info("MainActivity", "Google Play Services is installed on this device.");
                return true;
            }

            if (Android.Gms.Common.GoogleApiAvailability.Instance.IsUserResolvableError(queryResult))
            {
                string errorString = Android.Gms.Common.GoogleApiAvailability.Instance.GetErrorString(queryResult);
                Android.Util.Log.Error("LocationService", $"There is a problem with Google Play Services on this device: {queryResult} - {errorString}");
            }

            return false;
        }

        public override async void OnLocationResult(LocationResult result)
        {
            // Only the first location in the batch is kept; an empty batch clears the fix.
            if (result.Locations.Any())
            {
                var location = result.Locations.First();
                GeoPoint currentLocation = new GeoPoint() { Latitude = location.Latitude, Longitude = location.Longitude };
                // Only the first fix after none raises GPSAvailabilityChangedEvent as enabled;
                // later fixes just replace Location.
                if (Location == null)
                {
                    //We have to delay a bit to allow other threads to be synced first. There is a race condition here when this
                    //callback is setting the Location property but at the other end, the timer thread is retrieving the same
                    //location and assuming it is null and so ask for permission.
                    Location = currentLocation;
                    await Task.Delay(500);
                    OnGPSAvailabilityChanged(true);

                }
                else
                {
                    Location = currentLocation;
                }
            }
            else
            {
                Location = null;
            }
        }

        public override void OnLocationAvailability(LocationAvailability locationAvailability)
        {
            // Every report, available or not, ends by raising the event with that value.
            if (!locationAvailability.IsLocationAvailable)
            {
                Location = null;
                isStarted = false;
            }
            else if (!isStarted)
            {
                this.Start();
                isStarted = true;
            }

            OnGPSAvailabilityChanged(locationAvailability.IsLocationAvailable);
        }

        public GeoPoint FallbackLocation
        {
            get
            {
                GeoPoint fallback = null;
                // Throws when the account details or country are missing, which
                // GetLocationOrFallback catches; any country other than AU gets null.
                if (UserService.AccountDetails.MyCountry.CountryId == (int)Enums.CountryIdEnum.AU)
                {
                    fallback = new GeoPoint { Latitude = -27.9673072, Longitude = 153.4145154 };
                }

                return fallback;
            }
        }

        public bool IsGPSEnabled { get; private set; }

        private GeoPoint Location { get; set; }

        private async Task StartRequestingLocationUpdates()
        {
            if (fusedLocationProviderClient != null)
            {
                await fusedLocationProviderClient.RequestLocationUpdatesAsync(locationRequest, this, null);
            }
        }

        private async Task StopRequestLocationUpdates()
        {
            try
            {
                // A failed removal still clears the flag, so Start will not try the removal again.
                if (isRequestingLocationUpdates && fusedLocationProviderClient != null)
                {
                    await fusedLocationProviderClient.RemoveLocationUpdatesAsync(this);
                    isRequestingLocationUpdates = false;
                }
            }
            catch
            {
                isRequestingLocationUpdates = false;
            }
        }

        public async void Start()
        {
            // Unsubscribing first keeps this callback from being registered twice with the client.
            if (isRequestingLocationUpdates)
            {
                await StopRequestLocationUpdates();
                isRequestingLocationUpdates = false;
            }

            if (ContextCompat.CheckSelfPermission(activity, Manifest.Permission.AccessFineLocation) == Permission.Granted)
            {
                // If permission is missing, nothing is requested and the flag stays false.
                await StartRequestingLocationUpdates();
                isRequestingLocationUpdates = true;
            }
        }

        public void Stop()
        {
            // Not awaited, so Stop returns before removal finishes; errors are handled inside.
            StopRequestLocationUpdates();
        }

        public GeoPoint GetLocationOrFallback()
        {
            GeoPoint location = null;

            try
            {
                // Returns the stored instance itself, not a copy, unlike GetLocation.
                location = (Location ?? this.FallbackLocation);
            }
            catch (Exception)
            {
                location = null;
            }

            return location;
        }

        public GeoPoint GetLocation()
        {
            // Read once, as another thread may clear the fix between the check and the copy.
            var location = Location;
            if (location != null)
            {
                return new GeoPoint(location.Latitude, location.Longitude);
            }
            else
            {
                return null;
            }
        }

        public void OnGPSAvailabilityChanged(bool isEnabled)
        {
            this.IsGPSEnabled = isEnabled;
            // Sets IsGPSEnabled, then raises Accepted for true and Declined for false.
            GPSAvailabilityChangedEvent?.Invoke(this, isEnabled ? GPSPermissionEnums.Accepted : GPSPermissionEnums.Declined);
        }
    }
}
