using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using Android.Util;
using AndroidX.Core.Content;
using FFImageLoading.Forms.Platform;
using CalroLix.Interfaces;
using SharedClasses.Utilities;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Essentials;
using AlertDialog = Android.App.AlertDialog;
using Environment = Android.OS.Environment;

namespace CalroLix.Droid
{
    [Activity(Label = "CalroLix", Icon = "@drawable/flex_logo", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        internal static MainActivity Instance { get; private set; }

        public static MainActivity GetInstance()
        {
            return Instance;
        }

        string id = string.Empty;
        PermissionLogic pl = new PermissionLogic();

        /// <summary>
        /// The order matters: Essentials and Forms are initialised and Instance is set before
        /// LoadApplication, so shared code can resolve the activity through GetInstance.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                {
                    RequestedOrientation = ScreenOrientation.Portrait;
                }

                Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
                Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

                // Converts pixels to density-independent units, e.g. 1920 px at density 3.0 gives
                // 640.
                App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
                App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);

                App.RamSize = GetRamMemorySize();

                Xamarin.Essentials.Platform.Init(this, savedInstanceState);
                Xamarin.Forms.Forms.Init(this, savedInstanceState);

                // Other classes read this static to reach the activity, so it must be set before
                // any of them run.
                Instance = this;

                CachedImageRenderer.Init(true);

                base.OnCreate(savedInstanceState);
                LoadApplication(new App());

                // The permission prompt is only offered on SDK 26 or lower, matching the early
                // return in GetDeviceId.
                if ((int)Android.OS.Build.VERSION.SdkInt <= 26)
                {
                    // ValidatePermissions is started without being awaited, so exceptions inside it
                    // are handled there.
                    _ = pl.ValidatePermissions();
                }
            }
            catch (Exception)
            {

            }



        }


        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Only the first grant result is checked, although two permissions are requested
            // together.
            if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
            {
                Log.Info("Permissions:", " Permission has now been granted.");
            }
            else
            {
                // Permissions request has been denied. So, now you can show alert message with some details
                // about the uses of permissions
                Log.Info("Permissions:", "Permission was NOT granted.");
            }
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private double GetRamMemorySize()
        {

            var activityManager = (ActivityManager)Android.App.Application.Context.GetSystemService(Context.ActivityService);
            ActivityManager.MemoryInfo mInfo = new ActivityManager.MemoryInfo();

            activityManager.GetMemoryInfo(mInfo);
            // Converts bytes to whole gibibytes, e.g. 3,900,000,000 bytes is about 3.63 and rounds
            // to 4.
            return Math.Round(mInfo.TotalMem / MemoryUnits.GB);
        }

        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            // Records the time of the last touch whenever the user interacts with the activity.
            SharedClasses.Utilities.AppSettings.TapInitited = DateTime.Now;
        }


        public override void OnWindowFocusChanged(bool hasFocus)
        {
            // The window focus state is copied into App.isDialogOpen.
            App.isDialogOpen = hasFocus;
            base.OnWindowFocusChanged(hasFocus);
        }
    }
}
