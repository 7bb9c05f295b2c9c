// Stand-in for Xamarin.Essentials, off the phone: the members the app calls, doing the phone's
// part from PhoneState (which the phone stand-in fills from its settings file). Preferences are
// kept in a JSON file in the app's data folder so they survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }
    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }
    public enum DisplayOrientation { Unknown, Portrait, Landscape }
    public enum BrowserLaunchMode { SystemPreferred, External }

    /// <summary>The values the phone stand-in sets: network, screen, version, permission answers; Changed tells what the app opened.</summary>
    public static class PhoneState
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
        public static DisplayInfo Display { get; set; } = new DisplayInfo(1080, 1920, 2.625, DisplayOrientation.Portrait);
        public static string Version { get; set; } = "1.0";
        public static string Build { get; set; } = "1";
        public static PermissionStatus PhonePermission { get; set; } = PermissionStatus.Granted;
        public static event EventHandler<string> Changed;
        internal static void Raise(string what) => Changed?.Invoke(null, what);
    }

    public static class Platform
    {
        /// <summary>Called by the Android head with its activity and saved state; nothing to set up off the phone.</summary>
        public static void Init(object activity, object bundle) { }
    }

    public static class Preferences
    {
        static readonly object gate = new object();
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "preferences.json");

        static Dictionary<string, string> Load()
        {
            var path = FilePath;
            return File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>() : new Dictionary<string, string>();
        }

        static void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (gate)
                return Load().TryGetValue(key, out var text) ? parse(text) : defaultValue;
        }

        static void Write(string key, string text)
        {
            lock (gate)
            {
                var values = Load();
                if (text == null) values.Remove(key); else values[key] = text;
                Save(values);
            }
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, t => t);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue, t => int.Parse(t, CultureInfo.InvariantCulture));
        // A DateTime is kept as its binary form, as the phone's preferences keep it.
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, t => DateTime.FromBinary(long.Parse(t, CultureInfo.InvariantCulture)));
        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, DateTime value) => Write(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
        public static void Remove(string key) => Write(key, null);

        public static void Clear()
        {
            lock (gate) Save(new Dictionary<string, string>());
        }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => PhoneState.NetworkAccess;
    }

    public static class MainThread
    {
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Device.InvokeOnMainThreadAsync(funcTask);
        public static Task InvokeOnMainThreadAsync(Action action) => Device.InvokeOnMainThreadAsync(action);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public enum DeviceIdiom { Unknown, Phone, Tablet }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => PhoneState.Display.Width / PhoneState.Display.Density < 600 ? DeviceIdiom.Phone : DeviceIdiom.Tablet;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width; Height = height; Density = density; Orientation = orientation;
        }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfo DisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
        public static DisplayInfo MainDisplayInfo => PhoneState.Display;
        /// <summary>The stand-in's screen never turns, so this is never raised.</summary>
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => PhoneState.Version;
        public static string CurrentBuild => PhoneState.Build;
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            PhoneState.Raise("open " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => Launcher.OpenAsync(new Uri(uri));
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            PhoneState.Raise($"mail {message.Subject} [{string.Join(" | ", message.Attachments.Select(a => Path.GetFileName(a.FullPath)))}]");
            return Task.CompletedTask;
        }
    }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class Phone : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(PhoneState.PhonePermission);
    }
}
