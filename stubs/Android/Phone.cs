// Stand-in for the phone under the Android API: its settings (screen, memory, SDK level, IMEI,
// permission answers, network, Bluetooth printers), its UI thread, and what it shows (toasts and
// dialogs), which the phone program (stubs/AndroidHost) prints.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace AndroidStandIn
{
    public class PrinterSettings
    {
        public string Name { get; set; }
        public string Mac { get; set; }
        public bool Paired { get; set; } = true;
        public bool On { get; set; } = true;
        public string Firmware { get; set; } = "V2.3.2";
    }

    public class PhoneSettings
    {
        public int ScreenWidthPixels { get; set; } = 1080;
        public int ScreenHeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 2.625f;
        public long RamBytes { get; set; } = 4L * 1024 * 1024 * 1024;
        public int SdkLevel { get; set; } = 30;
        public string Imei { get; set; } = "356938035643809";
        public bool PhonePermissionGranted { get; set; } = true;
        public bool NetworkOn { get; set; } = true;
        public bool BluetoothOn { get; set; } = true;
        /// <summary>The app's data folder (its documents folder: database, preferences, files).</summary>
        public string DataFolder { get; set; } = "phone-data";
        /// <summary>Every byte a printer receives is appended to a file per printer here.</summary>
        public string CaptureFolder { get; set; } = "phone-data/printers";
        /// <summary>How long discovery takes to report each unpaired printer.</summary>
        public int DiscoveryMilliseconds { get; set; } = 500;
        /// <summary>One paired ZQ310 unless the settings file lists the printers.</summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<PrinterSettings> Printers { get; set; } = new List<PrinterSettings> { new PrinterSettings { Name = "ZQ310", Mac = "00:11:22:33:44:55" } };

        public static PhoneSettings Load(string path) =>
            path != null && File.Exists(path) ? JsonConvert.DeserializeObject<PhoneSettings>(File.ReadAllText(path)) : new PhoneSettings();
    }

    public static class Phone
    {
        private static BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public static PhoneSettings Settings { get; set; } = new PhoneSettings();

        public static Thread UiThread { get; private set; }

        /// <summary>Raised with each toast text and each dialog shown.</summary>
        public static event Action<string> Toasted;
        public static event Action<Android.App.AlertDialog> DialogShown;

        /// <summary>Raised on the UI thread after each piece of work, when the platform redraws.</summary>
        public static event Action AfterWork;

        /// <summary>Starts the UI thread, which runs posted work one item at a time, as Android's main looper does.</summary>
        public static void Start()
        {
            if (UiThread != null) return;
            UiThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiContext());
                foreach (var work in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        work();
                        AfterWork?.Invoke();
                    }
                    catch (Exception ex) { Console.Error.WriteLine("UI thread: " + ex); }
                }
            }) { IsBackground = true, Name = "main" };
            UiThread.Start();
        }

        public static void Post(Action work) => queue.Add(work);

        public static bool OnUiThread => Thread.CurrentThread == UiThread;

        /// <summary>Runs work on the UI thread and waits for it.</summary>
        public static void Run(Action work)
        {
            if (OnUiThread) { work(); return; }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(() => { try { work(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
                done.Wait();
                if (error != null) throw new AggregateException(error);
            }
        }

        internal static void Toast(string text) => Toasted?.Invoke(text);

        internal static void ShowDialog(Android.App.AlertDialog dialog) => DialogShown?.Invoke(dialog);

        private class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Phone.Run(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
