using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.CustomTabs;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Ellalia.Mobile.Droid.Enums;
using MvvmCross;

namespace Ellalia.Mobile.Droid.Helpers
{
    using MvvmCross.Platforms.Android;

    /// <summary>
    /// Shared state for runtime permission requests. Only one request list is tracked at a time, so
    /// concurrent callers overwrite each other's list and id.
    /// </summary>
    public static class PermissionHelper
    {
        public const string PermissionToastError = "Additional service is required for Ellalia to operate";
        public const string PermissionToastGranted = "Access to services granted";

        public static Activity Activity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
        /// <summary>
        /// Before Android M, permissions are granted at install, so this starts as true there. Each
        /// request with permissions stores the check of its own; an empty list reads it unchanged.
        /// </summary>
        private static bool permissionGranted { get; set; } = Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.M;
        public static int PermissionRequestId { get; set; } = 0;
        public static Dictionary<int, Tuple<Action, string, string>> RequestActions = new Dictionary<int, Tuple<Action, string, string>>();
        public static List<string> PermissionList;
        public static CustomTabsClient _customTabclient;
        public static CustomTabsActivityManager _tabActivityManager;
        public static CustomTabsIntent _tabIntent;

        /// <summary>
        /// Checks and if required requests the needed permissions. When a permission has been granted, will call the serviceAction action.
        /// </summary>
        /// <param name="requestId">The identification of the request for later processing.</param>
        /// <param name="serviceAction">The action for the permissions that require the service to function.</param>
        /// <param name="toastError">Error text to be displayed when the service requirements are not met. Default: "Additional service is required for Ellalia to operate"</param>
        /// <param name="toastGranted">Notification text for the use of the resource once it has been granted. Default: "Access to services granted"</param>
        public static bool CheckServicePermission(List<string> permissionsList, PermissionId requestId, Action serviceAction, string toastError = PermissionToastError, string toastGranted = PermissionToastGranted)
        {
            PermissionList = permissionsList;
            PermissionRequestId = (int)requestId;

            // The latest registration per request id wins, so its action and toast texts are the
            // ones used when the answer arrives.
            RequestActions[PermissionRequestId] = new Tuple<Action, string, string>(serviceAction, toastError, toastGranted);

            // An empty list returns the cached flag and never invokes the action.
            if (PermissionList.Count == 0)
            {
                return permissionGranted;
            }

            permissionGranted = CheckAllPermissions();

            if (permissionGranted)
            {
                RequestActions[PermissionRequestId].Item1?.Invoke();
                return permissionGranted;
            }

            CheckIfShouldShowRationale();

            // The result arrives asynchronously in the activity's OnRequestPermissionsResult,
            // keyed by the request id.
            ActivityCompat.RequestPermissions(Activity, permissionsList.ToArray(), PermissionRequestId);
            return permissionGranted;
        }

        static bool CheckAllPermissions()
        {
            var allApproved = true;

            foreach (var permissionString in PermissionList)
            {
                // This is a logical AND over every permission in the list. An empty list gives
                // true.
                allApproved = allApproved && ContextCompat.CheckSelfPermission(Activity, permissionString) == Permission.Granted;
            }

            return allApproved;
        }

        static bool CheckIfShouldShowRationale()
        {
            var shouldShowRationale = PermissionList.Aggregate(true, (current, permissionString) => current && ActivityCompat.ShouldShowRequestPermissionRationale(Activity, permissionString));

            return shouldShowRationale;
        }
    }
}
