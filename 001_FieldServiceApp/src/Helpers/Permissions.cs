using System.Threading.Tasks;
using Xamarin.Essentials;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// Runtime permissions of the device.
    /// </summary>
    public static class Permissions
    {
        /// <summary>
        /// Checks a permission and asks the user for it when it has not been granted yet.
        /// </summary>
        public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission) where T : Xamarin.Essentials.Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync().ConfigureAwait(false);
            // Any status other than Granted leads to a request. The request's answer is returned
            // even when it is still not granted.
            if (status != PermissionStatus.Granted)
                status = await permission.RequestAsync().ConfigureAwait(false);
            return status;
        }
    }
}
