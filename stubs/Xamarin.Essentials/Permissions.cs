// Stand-in for Xamarin.Essentials.Permissions: the device's user grants every permission the app asks for.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    public static partial class Permissions
    {
        public abstract class BasePermission
        {
            /// <summary>
            /// This always gives Granted with no prompt; Xamarin.Essentials asks the device and can
            /// give Denied.
            /// </summary>
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class Camera : BasePermission { }

        public class LocationAlways : BasePermission { }

        public class Microphone : BasePermission { }

        public class Photos : BasePermission { }

        public class StorageRead : BasePermission { }
    }
}
