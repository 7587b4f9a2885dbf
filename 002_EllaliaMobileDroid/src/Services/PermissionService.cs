/*
 * Answers camera permission questions for shared code against the current top activity, and asks
 * for the camera through PermissionHelper under ScanAndPayCamera.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Support.V4.Content;

namespace Ellalia.Mobile.Droid.Services
{
    using Ellalia.Mobile.AppXF.Services;
    using Ellalia.Mobile.Droid.Helpers;

    public class PermissionService : IPermissionService
    {
        List<string> _cameraPermission;

        public PermissionService()
        {
            _cameraPermission = new List<string> { Android.Manifest.Permission.Camera };

        }

        public bool IsCameraAuthorized => IsCameraAuthorizedMethod();

        bool IsCameraAuthorizedMethod()
        {
            return ContextCompat.CheckSelfPermission(Helpers.PermissionHelper.Activity, Android.Manifest.Permission.Camera) == Permission.Granted;
        }

        public async Task<bool> RequestCameraPermission()
        {
            // Delay(0) completes at once, so the method effectively runs synchronously.
            await Task.Delay(0);

            // Returns true only when the camera is already granted; otherwise it starts the system
            // request and returns false at once. Because the action is null, nothing runs after a
            // later grant.
            return PermissionHelper.CheckServicePermission(_cameraPermission, Enums.PermissionId.ScanAndPayCamera, null);
        }
    }
}
