using Android.Content;
using Android.Telephony;
using Newtonsoft.Json;
using CalroLix.Interfaces;
using SharedClasses.Model;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;


[assembly: Xamarin.Forms.Dependency(typeof(CalroLix.Droid.JalriViaInfo))]

namespace CalroLix.Droid
{
    public class JalriViaInfo : IJalriViaInfo
    {
        /// <summary>
        /// Returns an empty string when no cell info is reported or any call throws; otherwise the
        /// serialized BrateroTelephonyAssets.
        /// </summary>
        public string GetJalriViaInfo()
        {
            var s = "";
            try
            {
                var context = MainActivity.GetInstance();
                var cellInfoInstance = (TelephonyManager)context.GetSystemService(Context.TelephonyService);
                if (cellInfoInstance.AllCellInfo.Count > 0)
                {
                    var lteCellInfo = new BrateroTelephonyAssets();
                    // When more than one cell is registered, the last registered one wins the Mcc,
                    // Mnc and Cid fields.
                    foreach (CellInfo item in cellInfoInstance.AllCellInfo)
                    {
                        if (item.IsRegistered)
                        {
                            // The cast assumes every registered cell is LTE; any other cell type
                            // throws and the whole method returns an empty string.
                            var cellInfoLte = (CellInfoLte)item;
                            lteCellInfo.Mcc = cellInfoLte.CellIdentity.Mcc.ToString() ?? "";
                            lteCellInfo.Mnc = cellInfoLte.CellIdentity.Mnc.ToString() ?? "";
                            lteCellInfo.Cid = cellInfoLte.CellIdentity.Ci;
                        }
                    }
                    // These reads sit outside the loop, so they are filled even when no cell is
                    // registered.
                    lteCellInfo.SimSerialNumber = cellInfoInstance.SimSerialNumber;
                    lteCellInfo.SubscriberId = cellInfoInstance.SubscriberId;
                    lteCellInfo.DeviceId = cellInfoInstance.GetImei(0);

                    return JsonConvert.SerializeObject(lteCellInfo);
                }

            }
            catch (Exception)
            {
                return s;
            }
            return s;
        }


        [System.Obsolete]
        public async Task<string> GetDeviceId()
        {
            string id = "";

            try
            {
                var permissionresult = await DependencyService.Get<IPermissionLogic>().PermissionsCheck();
                // Any SDK above 26 returns an empty string before the branches below run, so only
                // SDK 26 or lower reaches them.
                if ((int)Android.OS.Build.VERSION.SdkInt > 26 || !permissionresult)
                {
                    return "";
                }

                var context = MainActivity.GetInstance();
                TelephonyManager telephonyManager = (TelephonyManager)context.GetSystemService(Context.TelephonyService);

                // With the early return above, the SDK 29 branch can never run, and the Oreo
                // branch runs only on exactly 26.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 29 /* Android 10*/)
                {
                    id = Android.Provider.Settings.Secure.GetString(MainActivity.Instance.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                }
                else if ((int)Android.OS.Build.VERSION.SdkInt >= 26 /* Android Oreo*/ && (int)Android.OS.Build.VERSION.SdkInt < 29)
                {
                    id = telephonyManager.GetImei(0);
                }
                else
                {
                    id = telephonyManager.GetDeviceId(0);
                }
            }
            catch (Exception ex )
            {

                Android.Util.Log.Error("DeviceId", ex.Message); // log error for <= 26
            }


            return id;
        }

        /// <summary>
        /// Tries several system properties in order and stops at the first non-empty value, falling
        /// back to Build.GetSerial; any exception yields an empty string.
        /// </summary>
        static string GetDeviceSerialCode()
        {
            string deviceSerial = string.Empty;

            try
            {
                // SystemProperties is reached through reflection because the Android SDK does not
                // expose it publicly.
                var systemPropertiesClass = Java.Lang.Class.ForName("android.os.SystemProperties");
                var get = systemPropertiesClass.GetMethod("get", Java.Lang.Class.FromType(typeof(Java.Lang.String)));

                deviceSerial = (string)get.Invoke(systemPropertiesClass, "gsm.sn1");

                if (string.IsNullOrEmpty(deviceSerial))
                {
                    deviceSerial = (string)get.Invoke(systemPropertiesClass, "ril.serialnumber");
                }

                if (string.IsNullOrEmpty(deviceSerial))
                {
                    deviceSerial = (string)get.Invoke(systemPropertiesClass, "ro.serialno");
                }

                if (string.IsNullOrEmpty(deviceSerial))
                {
                    deviceSerial = (string)get.Invoke(systemPropertiesClass, "sys.serialnumber");
                }

                if (string.IsNullOrEmpty(deviceSerial))
                {
                    deviceSerial = Android.OS.Build.GetSerial();
                }
            }
            catch (Exception)
            {
                deviceSerial = string.Empty;
            }

            return deviceSerial;
        }




    }
}
