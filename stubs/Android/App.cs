// Stand-in for Android.App, Android.Content, Android.OS, Android.Runtime, Android.Util,
// Android.Provider, Android.Telephony and AndroidX: the members the head calls, answered from the
// phone's settings (AndroidStandIn.Phone).
using System;
using System.Collections.Generic;
using AndroidStandIn;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string ReadPrivilegedPhoneState = "android.permission.READ_PRIVILEGED_PHONE_STATE";
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { O = 26, P = 28, Q = 29, R = 30, S = 31 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Phone.Settings.SdkLevel;
        }

        public static string GetSerial() => Phone.Settings.Imei;
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Phone.Settings.DataFolder);
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string message) { Console.Error.WriteLine($"I/{tag}: {message}"); return 0; }

        public static int Error(string tag, string message) { Console.Error.WriteLine($"E/{tag}: {message}"); return 0; }
    }
}

namespace Android.Content
{
    using Android.App;
    using Android.Content.Res;

    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string TelephonyService = "phone";

        private readonly Dictionary<BroadcastReceiver, IntentFilter> receivers = new Dictionary<BroadcastReceiver, IntentFilter>();

        public virtual Resources Resources { get; } = new Resources();

        public virtual string PackageName => "com.calrolix.app";

        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual object GetSystemService(string name) =>
            name == ActivityService ? new ActivityManager() : name == TelephonyService ? new Android.Telephony.TelephonyManager() : (object)null;

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers[receiver] = filter;
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
                if (!receivers.Remove(receiver)) throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>Delivers a broadcast on the UI thread to every receiver whose filter has its action.</summary>
        internal static void SendBroadcast(Intent intent)
        {
            foreach (var context in Contexts)
            {
                List<BroadcastReceiver> matching;
                lock (context.receivers) matching = new List<BroadcastReceiver>(Filtered(context.receivers, intent.Action));
                foreach (var receiver in matching) Phone.Post(() => receiver.OnReceive(context, intent));
            }
        }

        private static IEnumerable<BroadcastReceiver> Filtered(Dictionary<BroadcastReceiver, IntentFilter> all, string action)
        {
            foreach (var pair in all) if (pair.Value.Actions.Contains(action)) yield return pair.Key;
        }

        internal static readonly List<Context> Contexts = new List<Context>();

        protected Context() { lock (Contexts) Contexts.Add(this); }
    }

    public class ContentResolver { }

    public class Intent
    {
        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action) => Action = action;

        public string Action { get; }

        public Intent PutExtra(string name, object value) { extras[name] = value; return this; }

        public object GetParcelableExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;
    }

    public class IntentFilter
    {
        internal readonly List<string> Actions = new List<string>();

        public void AddAction(string action) => Actions.Add(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public class DisplayMetrics
    {
        public int WidthPixels => Phone.Settings.ScreenWidthPixels;
        public int HeightPixels => Phone.Settings.ScreenHeightPixels;
        public float Density => Phone.Settings.Density;
    }

    public class Resources
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable { ResourceId = id };

        /// <summary>Looks a resource up by name in the app's generated Resource class; unknown names give 0.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            foreach (var type in Android.App.Activity.Current?.GetType().Assembly.GetTypes() ?? Type.EmptyTypes)
            {
                if (type.DeclaringType?.Name == "Resource" && string.Equals(type.Name, defType, StringComparison.OrdinalIgnoreCase))
                    return type.GetField(name)?.GetValue(null) is int id ? id : 0;
            }
            return 0;
        }
    }

    public class ColorStateList
    {
        public Android.Graphics.Color DefaultColor { get; private set; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList { DefaultColor = color };
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
    }

    public static class Application
    {
        public static Context Context => Activity.Current;
    }

    public class Activity : Context
    {
        public static Activity Current { get; private set; }

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        /// <summary>What Android does when it starts the activity.</summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            Current = this;
            OnCreate(savedInstanceState);
        }

        /// <summary>What Android does when the activity's window gains or loses focus.</summary>
        public void PerformWindowFocusChanged(bool hasFocus) => OnWindowFocusChanged(hasFocus);

        /// <summary>What Android does on each touch.</summary>
        public void PerformUserInteraction() => OnUserInteraction();

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnDestroy() { }

        public virtual void OnUserInteraction() { }

        public virtual void OnWindowFocusChanged(bool hasFocus) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Phone.Toast("Activity requested: " + intent.Action);

        public void Finish()
        {
            OnDestroy();
        }
    }

    public class ActivityManager
    {
        public class MemoryInfo
        {
            public long TotalMem { get; internal set; }
        }

        public void GetMemoryInfo(MemoryInfo info) => info.TotalMem = Phone.Settings.RamBytes;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }

    public class AlertDialog
    {
        internal readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new List<(string, EventHandler<DialogClickEventArgs>)>();

        public string Title { get; private set; }
        public string Message { get; private set; }
        public bool IsShowing { get; private set; }
        public bool CanceledOnTouchOutside { get; private set; } = true;
        public IReadOnlyList<string> Buttons => buttons.ConvertAll(b => b.Text);

        public void SetTitle(string title) => Title = title;
        public void SetMessage(string message) => Message = message;
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => buttons.Add((text, handler));
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => buttons.Add((text, handler));
        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        public void Show()
        {
            IsShowing = true;
            Phone.ShowDialog(this);
        }

        public void Dismiss() => IsShowing = false;

        /// <summary>The user presses the button at this index; the dialog closes and its handler runs.</summary>
        public void Press(int index)
        {
            Dismiss();
            buttons[index].Handler?.Invoke(this, new DialogClickEventArgs(-1 - index));
        }

        public class Builder
        {
            private readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context) { }

            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(text, handler); return this; }
            public AlertDialog Create() => dialog;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? Phone.Settings.Imei : null;
        }
    }
}

namespace Android.Telephony
{
    using System.Collections.Generic;

    public class CellInfo : Java.Lang.Object
    {
        public bool IsRegistered { get; set; }
    }

    public class CellIdentityLte
    {
        public int Mcc { get; set; }
        public int Mnc { get; set; }
        public int Ci { get; set; }
    }

    public class CellInfoLte : CellInfo
    {
        public CellIdentityLte CellIdentity { get; set; } = new CellIdentityLte();
    }

    /// <summary>The phone has no cell radio here: no cell info, and the IMEI from its settings.</summary>
    public class TelephonyManager
    {
        public IList<CellInfo> AllCellInfo { get; } = new List<CellInfo>();
        public string SimSerialNumber => null;
        public string SubscriberId => null;

        public string GetImei(int slotIndex) => Phone.Settings.PhonePermissionGranted ? Phone.Settings.Imei : throw new Java.Lang.SecurityException("getImei: The user does not meet the requirements to access device identifiers.");

        public string GetDeviceId(int slotIndex) => GetImei(slotIndex);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>Asks the user (as the settings answer) and reports back to the activity.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            var answer = Phone.Settings.PhonePermissionGranted ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
            Phone.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, Array.ConvertAll(permissions, p => answer)));
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Android.Graphics.Drawables.Drawable GetDrawable(Android.Content.Context context, int id) =>
            new Android.Graphics.Drawables.BitmapDrawable(context.Resources, new Android.Graphics.Bitmap(24, 24)) { ResourceId = id };
    }
}
