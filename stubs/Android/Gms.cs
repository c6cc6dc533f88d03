// Stand-in for Xamarin.GooglePlayServices.Base: Android.Gms.Common (the stand-in device has Play services)
using Android.Content;

namespace Android.Gms.Common
{
    public class ConnectionResult
    {
        public const int Success = 0, ServiceMissing = 1, ServiceVersionUpdateRequired = 2, ServiceDisabled = 3, ServiceInvalid = 9, ServiceUpdating = 18;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        /// <summary>The errors the user can mend by installing, updating or enabling Play services.</summary>
        public bool IsUserResolvableError(int errorCode) => errorCode is ConnectionResult.ServiceMissing or ConnectionResult.ServiceVersionUpdateRequired
            or ConnectionResult.ServiceDisabled or ConnectionResult.ServiceInvalid or ConnectionResult.ServiceUpdating;
    }
}
