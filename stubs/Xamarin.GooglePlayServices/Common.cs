// Stand-in for Google Play Services (not served here): availability, the API client and status results.
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    // Play Services is installed and up to date on the phone.
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public bool IsUserResolvableError(int errorCode) => false;

        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "UNKNOWN_ERROR_CODE(" + errorCode + ")";
    }
}

namespace Android.Gms.Common.Apis
{
    public class Api : Java.Lang.Object
    {
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        private GoogleApiClient()
        {
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public class Builder
        {
            public Builder(Context context)
            {
            }

            public Builder AddApi(Api api) => this;

            public GoogleApiClient Build() => new GoogleApiClient();
        }
    }

    public class Statuses : Java.Lang.Object
    {
        internal Statuses(int statusCode)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }

        // The phone's "turn on location" prompt over the activity: the user's answer
        // (LocationServices.ResolutionAccepted) turns location on and comes back as its result.
        public void StartResolutionForResult(Activity activity, int requestCode)
        {
            Host.Post(() =>
            {
                var accepted = Location.LocationServices.ResolutionAccepted;
                if (accepted)
                    Location.LocationServices.LocationEnabled = true;
                activity.DeliverResult(requestCode, accepted ? Result.Ok : Result.Canceled, null);
            });
        }
    }
}
