// Stand-in for Google Play Services (not served here): the fused location provider and location settings.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.OS;

namespace Android.Gms.Location
{
    public static class LocationServices
    {
        private static Android.Locations.Location _position;
        private static bool _enabled = true;

        public static Api API { get; } = new Api();
        public static ISettingsApi SettingsApi { get; } = new SettingsApiImpl();

        public static FusedLocationProviderClient GetFusedLocationProviderClient(Activity activity) => new FusedLocationProviderClient();

        // Where the phone is (null: no fix). Setting it reports it to every location request.
        public static Android.Locations.Location Position
        {
            get => _position;
            set
            {
                _position = value;
                FusedLocationProviderClient.ReportAll();
            }
        }

        // The phone's location setting. Off: no fix is available and the settings check asks
        // the user to turn it on.
        public static bool LocationEnabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                FusedLocationProviderClient.ReportAll();
            }
        }

        // The user's answer to the "turn on location" prompt.
        public static bool ResolutionAccepted { get; set; } = true;

        private sealed class SettingsApiImpl : ISettingsApi
        {
            /// <summary>
            /// Only LocationEnabled is checked; the client and the request's location requests are
            /// ignored. Play Services checks the settings that each added location request needs.
            /// </summary>
            public Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest locationSettingsRequest)
            {
                var code = LocationEnabled ? ConnectionResult.Success : LocationSettingsStatusCodes.ResolutionRequired;
                return Task.FromResult(new LocationSettingsResult(new Statuses(code)));
            }
        }
    }

    public interface ISettingsApi
    {
        Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest locationSettingsRequest);
    }

    public static class LocationSettingsStatusCodes
    {
        public const int ResolutionRequired = 6;
    }

    public class LocationSettingsResult : Java.Lang.Object
    {
        internal LocationSettingsResult(Statuses status)
        {
            Status = status;
        }

        public Statuses Status { get; }
    }

    public class LocationSettingsRequest : Java.Lang.Object
    {
        private LocationSettingsRequest()
        {
        }

        public class Builder
        {
            public Builder AddLocationRequest(LocationRequest request) => this;

            public Builder SetAlwaysShow(bool show) => this;

            public LocationSettingsRequest Build() => new LocationSettingsRequest();
        }
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;

        // Updates come whenever the position changes (LocationServices.Position), not on a clock.
        public LocationRequest SetPriority(int priority) => this;
        public LocationRequest SetInterval(long millis) => this;
        public LocationRequest SetFastestInterval(long millis) => this;
    }

    public class LocationCallback : Java.Lang.Object
    {
        public virtual void OnLocationResult(LocationResult result)
        {
        }

        public virtual void OnLocationAvailability(LocationAvailability locationAvailability)
        {
        }
    }

    public class LocationResult : Java.Lang.Object
    {
        internal LocationResult(IList<Android.Locations.Location> locations)
        {
            Locations = locations;
        }

        public IList<Android.Locations.Location> Locations { get; }
    }

    public class LocationAvailability : Java.Lang.Object
    {
        internal LocationAvailability(bool available)
        {
            IsLocationAvailable = available;
        }

        public bool IsLocationAvailable { get; }
    }

    public class FusedLocationProviderClient : Java.Lang.Object
    {
        // Callbacks with updates requested, across clients.
        private static readonly List<LocationCallback> _callbacks = new List<LocationCallback>();

        internal FusedLocationProviderClient()
        {
        }

        /// <summary>
        /// The looper is not used. Play Services delivers the callbacks on that looper's thread.
        /// </summary>
        public Task RequestLocationUpdatesAsync(LocationRequest request, LocationCallback callback, Looper looper)
        {
            // A callback that is requested twice is listed twice, so it keeps getting fixes until
            // it has been removed as many times. Play Services replaces the earlier request for
            // the same callback, and a single removal ends it.
            lock (_callbacks)
                _callbacks.Add(callback);
            Report(callback);
            return Task.CompletedTask;
        }

        public Task RemoveLocationUpdatesAsync(LocationCallback callback)
        {
            lock (_callbacks)
                _callbacks.Remove(callback);
            return Task.CompletedTask;
        }

        internal static void ReportAll()
        {
            LocationCallback[] callbacks;
            lock (_callbacks)
                callbacks = _callbacks.Distinct().ToArray();
            foreach (var callback in callbacks)
                Report(callback);
        }

        // Availability, then the fix when there is one, on the main thread to a callback still
        // subscribed then.
        private static void Report(LocationCallback callback)
        {
            Host.Post(() =>
            {
                lock (_callbacks)
                {
                    if (!_callbacks.Contains(callback))
                        return;
                }
                var fix = LocationServices.LocationEnabled ? LocationServices.Position : null;
                callback.OnLocationAvailability(new LocationAvailability(fix != null));
                if (fix != null)
                    callback.OnLocationResult(new LocationResult(new List<Android.Locations.Location> { fix }));
            });
        }
    }
}
