// Stand-in for Android.Bluetooth with the phone's printers behind it. Each printer (from the
// phone's settings) has a name, a MAC, is paired or only discoverable, on or off. Every byte it
// receives is appended to <CaptureFolder>/<MAC>.prn, and it answers what it received: a status
// reply to ~HS, the media settings (holding the version of the last config file sent) to ^HH,
// a 32-byte acknowledgement after a firmware file ("!FW <version>" first line), and ~JR reboots
// it: the write that carries it goes through, the next read or write on that link fails.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using AndroidStandIn;

namespace Android.Bluetooth
{
    public enum Bond { None = 10, Bonding = 11, Bonded = 12 }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";

        private static readonly BluetoothAdapter adapter = new BluetoothAdapter();
        private CancellationTokenSource discovery;

        public static BluetoothAdapter DefaultAdapter => adapter;

        public bool IsEnabled => Phone.Settings.BluetoothOn;

        /// <summary>As on Android 13 and later, an app cannot turn Bluetooth on itself: false when it is off.</summary>
        public bool Enable() => IsEnabled;

        public ICollection<BluetoothDevice> BondedDevices =>
            IsEnabled ? Phone.Settings.Printers.Where(p => p.Paired).Select(p => new BluetoothDevice(p.Mac)).ToList() : new List<BluetoothDevice>();

        public bool IsDiscovering => discovery != null;

        /// <summary>Reports each discoverable, unpaired printer that is on, one by one, then finishes.</summary>
        public bool StartDiscovery()
        {
            if (!IsEnabled) return false;
            CancelDiscovery();
            var token = (discovery = new CancellationTokenSource()).Token;
            Context.SendBroadcast(new Intent(ActionDiscoveryStarted));
            Task.Run(async () =>
            {
                foreach (var printer in Phone.Settings.Printers.Where(p => !p.Paired && p.On).ToList())
                {
                    await Task.Delay(Phone.Settings.DiscoveryMilliseconds, token);
                    Context.SendBroadcast(new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, new BluetoothDevice(printer.Mac)));
                }
                Context.SendBroadcast(new Intent(ActionDiscoveryFinished));
            }, token);
            return true;
        }

        public bool CancelDiscovery()
        {
            discovery?.Cancel();
            discovery = null;
            return IsEnabled;
        }

        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (string.IsNullOrEmpty(address) || address.Length != 17) throw new Java.Lang.IllegalArgumentException(address + " is not a valid Bluetooth address");
            return new BluetoothDevice(address.ToUpperInvariant());
        }
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        /// <summary>The serial port profile every printer offers.</summary>
        private static readonly Java.Util.UUID SerialPort = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        internal BluetoothDevice(string address) => Address = address;

        private PrinterSettings Settings => Phone.Settings.Printers.FirstOrDefault(p => string.Equals(p.Mac, Address, StringComparison.OrdinalIgnoreCase));

        public string Address { get; }

        public string Name => Settings?.Name;

        public Bond BondState => Settings?.Paired == true ? Bond.Bonded : Bond.None;

        public ParcelUuid[] GetUuids() => BondState == Bond.Bonded ? new[] { new ParcelUuid(SerialPort) } : null;

        /// <summary>Reached by the app through Java reflection (createBond); the printer accepts.</summary>
        public bool CreateBond()
        {
            if (Settings == null || !Settings.On) return false;
            Settings.Paired = true;
            return true;
        }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);
    }

    public class BluetoothSocket : Java.Lang.Object
    {
        private readonly BluetoothDevice device;
        private PrinterLink link;

        internal BluetoothSocket(BluetoothDevice device) => this.device = device;

        public bool IsConnected => link != null && !link.Dropped;

        public Stream InputStream => link?.Input;

        public Stream OutputStream => link?.Output;

        public Task ConnectAsync() => Task.Run(Connect);

        public void Connect()
        {
            var printer = Phone.Settings.Printers.FirstOrDefault(p => string.Equals(p.Mac, device.Address, StringComparison.OrdinalIgnoreCase));
            if (!Phone.Settings.BluetoothOn || printer == null || !printer.On || !printer.Paired)
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            link = new PrinterLink(StandInPrinter.For(printer));
        }

        public void Close() => link?.Drop();
    }

    /// <summary>One connection to a printer: what the app writes reaches the printer, and the printer's replies come back.</summary>
    internal class PrinterLink
    {
        internal readonly BlockingCollection<byte[]> Replies = new BlockingCollection<byte[]>();

        public PrinterLink(StandInPrinter printer)
        {
            Output = new LinkStream(this, printer);
            Input = new LinkStream(this, printer);
        }

        public Stream Output { get; }
        public Stream Input { get; }
        public bool Dropped { get; private set; }

        /// <summary>Set by a reboot command: the write that carried it and its flush go through, the next read or write fails.</summary>
        public bool Rebooting { get; set; }

        public void Drop() => Dropped = true;

        private class LinkStream : Stream
        {
            private readonly PrinterLink link;
            private readonly StandInPrinter printer;
            private byte[] pending = Array.Empty<byte>();

            public LinkStream(PrinterLink link, StandInPrinter printer) { this.link = link; this.printer = printer; }

            public override void Write(byte[] buffer, int offset, int count)
            {
                if (link.Rebooting) link.Drop();
                if (link.Dropped) throw new Java.IO.IOException("Broken pipe");
                foreach (var reply in printer.Receive(buffer.AsSpan(offset, count).ToArray(), link)) link.Replies.Add(reply);
            }

            /// <summary>Waits up to three seconds for a reply; none, or a dropped link, reads 0 bytes.</summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (link.Rebooting) link.Drop();
                if (pending.Length == 0 && !link.Dropped && link.Replies.TryTake(out var reply, 3000)) pending = reply;
                int n = Math.Min(count, pending.Length);
                Array.Copy(pending, 0, buffer, offset, n);
                pending = pending.Skip(n).ToArray();
                return n;
            }

            public override void Flush() { if (link.Dropped) throw new Java.IO.IOException("Broken pipe"); }
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}

namespace AndroidStandIn
{
    /// <summary>A label printer's memory: its capture file, firmware and the last config version it was sent.</summary>
    public class StandInPrinter
    {
        private static readonly Dictionary<string, StandInPrinter> printers = new Dictionary<string, StandInPrinter>();
        private readonly PrinterSettings settings;

        private StandInPrinter(PrinterSettings settings) => this.settings = settings;

        public string ConfigVersion { get; private set; } = "0";

        public string CapturePath => Path.Combine(Phone.Settings.CaptureFolder, settings.Mac.Replace(':', '-') + ".prn");

        public static StandInPrinter For(PrinterSettings settings)
        {
            lock (printers)
            {
                if (!printers.TryGetValue(settings.Mac, out var printer)) printers[settings.Mac] = printer = new StandInPrinter(settings);
                return printer;
            }
        }

        internal IEnumerable<byte[]> Receive(byte[] data, Android.Bluetooth.PrinterLink link)
        {
            lock (this)
            {
                Directory.CreateDirectory(Phone.Settings.CaptureFolder);
                using (var capture = new FileStream(CapturePath, FileMode.Append)) capture.Write(data, 0, data.Length);
            }
            var text = Encoding.UTF8.GetString(data);
            var replies = new List<byte[]>();
            if (text.StartsWith("!FW "))
            {
                settings.Firmware = text.Substring(4).Split('\n')[0].Trim();
                replies.Add(Enumerable.Repeat((byte)0x06, 32).ToArray());
            }
            var config = text.IndexOf("Bratero config v", StringComparison.Ordinal);
            if (config >= 0) ConfigVersion = text.Substring(config + 16).Split('\r', '\n', '\0')[0].Trim();
            if (text.Contains("~HS")) replies.Add(Encoding.UTF8.GetBytes($"{settings.Name}\r\nProgVer: {settings.Firmware}\r\n"));
            if (text.Contains("^HH")) replies.Add(Encoding.UTF8.GetBytes($"MEDIA\0Bratero config v{ConfigVersion}\0DARKNESS 10\0"));
            if (text.Contains("~JR")) link.Rebooting = true;
            return replies;
        }
    }
}
