using Android;
using AndroidX.Core.App;
using CalroLix.Interfaces;
using CalroLix.Properties;
using SharedClasses;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(CalroLix.Droid.PermissionLogic))]

namespace CalroLix.Droid
{
    public class PermissionLogic : IPermissionLogic
    {
        static readonly string[] PhonePermissions = new string[]
       {
            Manifest.Permission.ReadPhoneState,
            Manifest.Permission.ReadPrivilegedPhoneState
       };

        #region phone permission
        const int PhonePermissionsRequestCode = 1000;
        /// <summary>
        /// With one status in the array, the result is true only when phone permission is Granted.
        /// </summary>
        public async Task<bool> PermissionsCheck()
        {
            var phonePermission = await Permissions.CheckStatusAsync<Permissions.Phone>();
            var permissionsCheck = new[] { phonePermission };

            var result = false; // set default to fail.

            foreach (var status in permissionsCheck)
            {
                if (status == PermissionStatus.Granted)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        public async Task ValidatePermissions()
        {
            try
            {
                var hasPermissions = await PermissionsCheck();

                // Stores the string "Yes" after the first prompt, so the dialog appears at most
                // once per install, whether or not the user agreed.
                var permissionsAsked = Preferences.Get("AskPhonePermission", "");

                if (!hasPermissions && !permissionsAsked.Equals("Yes"))
                {
                    Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(MainActivity.Instance);
                    builder.SetTitle(AppResources.permission_notice);
                    builder.SetMessage(AppResources.permission_msg);
                    builder.SetPositiveButton("OK", async (senderAlert, args) =>
                    {
                        await MakePermissionRequest();

                    });
                    // The flag is set before the dialog is shown, so dismissing the app early
                    // still counts as having asked.
                    Preferences.Set("AskPhonePermission", "Yes");
                    var dialog = builder.Create();
                    // Touching outside cannot dismiss the dialog; the user must press OK to reach
                    // the request.
                    dialog?.SetCanceledOnTouchOutside(false);
                    dialog?.Show();
                }
            }
            catch (Exception)
            {


            }

        }

        public async Task MakePermissionRequest()
        {
            // The request code 1000 comes back in MainActivity.OnRequestPermissionsResult.
            ActivityCompat.RequestPermissions(MainActivity.Instance, PhonePermissions, PhonePermissionsRequestCode);
        }

        public async Task PermissionDeniedClose()
        {
            MainActivity.Instance.Finish();
        }

        #endregion phone permission
    }
}
