// Stand-in for Xamarin.Essentials: Permissions; the device's user grants every permission asked for
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown = 0, Denied = 1, Disabled = 2, Granted = 3, Restricted = 4 }

    public static class Permissions
    {
        /// <summary>
        /// Both calls always give Granted here; Essentials checks and prompts the platform.
        /// </summary>
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);
            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class Camera : BasePermission { }
        public class LocationWhenInUse : BasePermission { }
        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }
    }
}
