/*
 * Extension methods on Page that check one runtime permission and ask for it if it is not yet
 * granted. If it is still refused, they show a localized warning alert and return false. The first
 * three methods use the Plugin.Permissions API and the rest use Xamarin.Essentials permission
 * classes, but each follows the same check, request, then alert order. Current gives the
 * application's main page for callers that have no page at hand.
 */
using System.Threading.Tasks;
using garbeRex.Patient.Business.Translations;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using Xamarin.Forms;

namespace garbeRex.Patient 
{
    public static class Shell
    {
        /// <summary>
        /// The null-conditional returns null instead of throwing when no Application instance
        /// exists yet.
        /// </summary>
        public static Page Current => Application.Current?.MainPage;
        
        public static async Task<bool> IsStoragePermissionGranted(this Page page)
        {
            var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
            // The request runs only when the first check did not report Granted, so a permission
            // that is already granted never raises a system prompt.
            if (permissionStatus != PermissionStatus.Granted)
            {
                permissionStatus = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
            }

            // Any final status other than Granted counts as refusal, whether it is Denied,
            // Restricted or Unknown.
            if (permissionStatus != PermissionStatus.Granted)
            {
                await page.DisplayAlert(TextResource.Warning, TextResource.FilesPermissionRequired, TextResource.Close);
                return false;
            }

            return true;
        }

        public static async Task<bool> IsCameraPermissionGranted(this Page page)
        {
            var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
            if (permissionStatus != PermissionStatus.Granted)
            {
                permissionStatus = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            }

            // Unlike the other checks, only Denied stops here. A status such as Unknown or
            // Restricted falls through to the camera availability test below.
            if (permissionStatus == PermissionStatus.Denied)
            {
                await page.DisplayAlert(TextResource.Warning, TextResource.CameraPermissionRequired, TextResource.Close);
                return false;
            }

            // Even with permission, the result is false when the media plugin is unsupported, no
            // camera exists, or photo capture is not supported, so a true result means the caller
            // can take a photo.
            if (!CrossMedia.IsSupported || !CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                // The alert has an empty title, unlike the permission alerts.
                await page.DisplayAlert("", TextResource.ActionNotAvailable, TextResource.Close);
                return false;
            }

            return true;
        }

        public static async Task<bool> IsLocationPermissionGranted(this Page page)
        {
            var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>();
            if (permissionStatus != PermissionStatus.Granted)
            {
                permissionStatus = await CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();
            }

            if (permissionStatus != PermissionStatus.Granted)
            {
                // The alert is queued on the main thread and not awaited, so this method returns
                // false before the user dismisses it. That lets it be called from a background
                // thread.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await page.DisplayAlert(TextResource.Warning, TextResource.GeolocationPermisionRequired, TextResource.Close);
                });

                return false;
            }

            return true;
        }


        public static async Task<bool> CheckAndRequestLocationPermission(this Page page)
        {

            // LocationAlways asks for background location access, not only access while the app is
            // in use.
            var permission = new Xamarin.Essentials.Permissions.LocationAlways();

            var permissionStatus = await permission.CheckStatusAsync();
            if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                permissionStatus = await permission.RequestAsync();
            }

            // Denied, Restricted or Unknown after the request all end here with the geolocation
            // warning.
            if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                await page.DisplayAlert(TextResource.Warning, TextResource.GeolocationPermisionRequired, TextResource.Close);
                return false;
            }

            return true;

        }


        public static async Task<bool> CheckAndRequestPhotosPermission(this Page page)
        {

            // Photos maps to photo library access on the platforms where Xamarin.Essentials
            // distinguishes it.
            var permission = new Xamarin.Essentials.Permissions.Photos();

            var permissionStatus = await permission.CheckStatusAsync();
            if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                permissionStatus = await permission.RequestAsync();
            }

            if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                await page.DisplayAlert(TextResource.Warning, TextResource.PhotosPermisionRequired, TextResource.Close);
                return false;
            }

            return true;

        }


        public static async Task<bool> CheckAndRequestCameraPermission(this Page page)
        {

            var permission = new Xamarin.Essentials.Permissions.Camera();

            var permissionStatus = await permission.CheckStatusAsync();
            if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                permissionStatus = await permission.RequestAsync();
            }

            if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                await page.DisplayAlert(TextResource.Warning, TextResource.CameraPermissionRequired, TextResource.Close);
                return false;
            }

            return true;

        }

        public static async Task<bool> CheckAndRequestMicrophonePermission(this Page page)
        {

            var permission = new Xamarin.Essentials.Permissions.Microphone();

            var permissionStatus = await permission.CheckStatusAsync();
            if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                permissionStatus = await permission.RequestAsync();
            }

            if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                await page.DisplayAlert(TextResource.Warning, TextResource.CameraPermissionRequired, TextResource.Close);
                return false;
            }

            return true;

        }


        public static async Task<bool> CheckAndRequestStoragePermission(this Page page)
        {

            // StorageRead covers read access only; write access is never requested here.
            var permission = new Xamarin.Essentials.Permissions.StorageRead();

            var permissionStatus = await permission.CheckStatusAsync();
            if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                permissionStatus = await permission.RequestAsync();
            }

            if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                await page.DisplayAlert(TextResource.Warning, TextResource.FilesPermissionRequired, TextResource.Close);
                return false;
            }

            return true;

        }
    }
}
