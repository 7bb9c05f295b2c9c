/*
 * Implements the Android IBluetoothCall dependency: lists bonded and discovered devices and sends
 * label text, files and byte commands to a printer over an RFCOMM socket. Most sending methods run
 * one sequence: store the target in printerSetup, FindBt resolves the bonded device with that MAC
 * address and its first service UUID into mmDevice and my_uuid, OpenBt connects mmSocket and keeps
 * its streams, the data is written, and CloseBT closes, disposes and nulls them. Overlapping calls
 * on one instance share these fields and so one socket; PrintCall uses a local socket instead.
 * BluetoothDeviceReceiver appends discovery results to the static AvailableDevicesList after
 * ViewAvailableDevices has returned it.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Widget;
using Java.Util;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using SharedClasses.CustomControls;
using SharedClasses.Model;
using SharedClasses.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using static CalroLix.Properties.AppResources;

[assembly: Xamarin.Forms.Dependency(typeof(CalroLix.Droid.BluetoothCalls))]

namespace CalroLix.Droid
{


    /// <inheritdoc />
    /// <summary>
    /// Bluetooth calls for pairing with and printing to label printers
    /// </summary>
    public class BluetoothCalls : IBluetoothCall
    {

        /// <summary>
        /// Static because BluetoothDeviceReceiver has no reference to this instance and appends
        /// found devices through the type name; ViewAvailableDevices replaces it with a new
        /// collection on each call.
        /// </summary>
        public static ObservableCollection<PrinterSetup> AvailableDevicesList;
        /// <summary>
        /// Rebuilt from the adapter's bonded devices on each ViewPairedDevices call.
        /// </summary>
        private static ObservableCollection<PrinterSetup> _paired;
        /// <summary>
        /// Set by OpenBt when a connect error message contains "socket might closed"; PrintBatch
        /// reads it to allow one retry and clears it before retrying.
        /// </summary>
        private bool _isSocketError;

        /// <summary>
        /// Activity from MainActivity.GetInstance, used for toasts, receiver registration and, cast
        /// to Activity, for the enable-Bluetooth request; the constructor and ViewAvailableDevices
        /// both set it.
        /// </summary>
        private Context context;

        public string DeviceName { get; set; }

        /// <summary>
        /// Invoked when the 15-second discovery timer from CloseBTTimer ends.
        /// </summary>
        public Action InvokeNextLabelToPrint { get; set; }

        /// <summary>
        /// Keeps RegisterBluetoothReceiver from registering twice and UnregisterBluetoothReceiver
        /// from unregistering a receiver that is not registered.
        /// </summary>
        private bool isReceiverRegistered;

        private BluetoothAdapter mBluetoothAdapter;
        /// <summary>
        /// When false, OpenBt hides its failure toast and skips tracking unless it is a second
        /// call, and SendDataFile hides its toast; the two methods that clear it set it back to
        /// true in their finally blocks.
        /// </summary>
        private bool isShowMessage = true;

        /// <summary>
        /// Connection state shared by FindBt, OpenBt, the send methods and CloseBT; CloseBT closes
        /// and nulls the streams and socket, and FindBt resets the device.
        /// </summary>
        private BluetoothDevice mmDevice;
        private Stream mmInputStream;
        private Stream mmOutputStream;
        private BluetoothSocket mmSocket;

        /// <summary>
        /// First service UUID of the resolved device; null means no device was resolved or it
        /// reported none, and OpenBt and SendDataZPL then send nothing.
        /// </summary>
        private UUID my_uuid;
        /// <summary>
        /// Reused by PrintBatch, which clears it before joining each batch.
        /// </summary>
        private readonly StringBuilder sb = new StringBuilder();
        private PrinterSetup printerSetup;
        private BluetoothDeviceReceiver receiver;
        private int printIdAssigned;

        public BluetoothCalls() => context = MainActivity.GetInstance();

        /// <summary>
        /// Check to see if device is connected
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            // Reports whether an adapter exists and is enabled, not whether a printer is
            // connected; it also refreshes mBluetoothAdapter, which ViewPairedDevices reads right
            // after.
            mBluetoothAdapter = BluetoothAdapter.DefaultAdapter;

            // On a device without an adapter the null-conditional yields null, which is not equal
            // to true, so the result is false.
            if (mBluetoothAdapter?.IsEnabled == true) return true;

            return false;
        }

        /// <summary>
        /// lists the paired devices
        /// </summary>
        /// <returns></returns>
        public async Task<ObservableCollection<PrinterSetup>> ViewPairedDevices()
        {
            try
            {
                // Three outcomes: an empty collection when Bluetooth is off, the filled collection
                // when bonded devices exist, and null when there are none or an exception is
                // caught.
                _paired = new ObservableCollection<PrinterSetup>();

                if (!IsConnected()) return _paired;

                var pairedDevices = mBluetoothAdapter?.BondedDevices;
                printIdAssigned = 0;
                if (pairedDevices != null && pairedDevices.Any())
                {
                    _paired.Clear();

                    foreach (var item in pairedDevices)
                    {
                        var ps = new PrinterSetup()
                        {
                            PrinterName = item.Name,
                            MacAddress = item.Address
                        };

                        ps.PrinterId = 1;//assign printer id 1 by default

                        _paired.Add(ps);
                    }

                    return _paired;
                }
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex);
            }

            return null;
        }

        public ObservableCollection<PrinterSetup> ViewAvailableDevices()
        {
            // Returned at once while discovery runs, so it starts empty and fills as
            // BluetoothDeviceReceiver reports devices until the 15-second timer cancels discovery.
            AvailableDevicesList = new ObservableCollection<PrinterSetup>();
            // A new receiver instance each call; this field is what RegisterBluetoothReceiver and
            // UnregisterBluetoothReceiver pass to the context.
            receiver = new BluetoothDeviceReceiver();
            context = MainActivity.GetInstance();
            StartScanning();
            UnregisterBluetoothReceiver();
            RegisterBluetoothReceiver(context);
            // Schedules the stop: after 15 s the receiver is unregistered, discovery is cancelled
            // and InvokeNextLabelToPrint runs.
            CloseBTTimer();

            return AvailableDevicesList;
        }

        public void StartScanning()
        {
            // Starting discovery only when none is running avoids restarting a scan already in
            // progress.
            if (!BluetoothDeviceReceiver.Adapter.IsDiscovering)
                BluetoothDeviceReceiver.Adapter.StartDiscovery();
        }

        /// <summary>
        /// https://stackoverflow.com/questions/21503854/android-bluetooth-auto-pairing
        /// </summary>
        /// <param name="ps"></param>
        public void CancelScanning(PrinterSetup ps)
        {
            if (ps == null)
                return;

            try
            {
                // createBond is invoked through Java reflection on the device for this MAC
                // address, which asks the system to bond with it; the paired list is then rebuilt
                // without awaiting.
                mmDevice = BluetoothDeviceReceiver.Adapter.GetRemoteDevice(ps.MacAddress);
                mmDevice?.Class.GetMethod("createBond", null).Invoke(mmDevice, null);
                _ = ViewPairedDevices();
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex);
            }

            // Discovery is cancelled and the receiver unregistered even when bonding threw, since
            // that exception is caught above.
            if (BluetoothDeviceReceiver.Adapter.IsDiscovering)
                BluetoothDeviceReceiver.Adapter.CancelDiscovery();

            UnregisterBluetoothReceiver();
        }

        /// <summary>
        /// sends a label to the printer
        /// </summary>
        /// <param name="labelData"></param>
        /// <param name="ps"></param>
        public void SendMessage(string labelData, PrinterSetup ps)
        {
            // The task is discarded, so this returns before the label is sent, and exceptions
            // PrintCall throws before its try block, such as a disabled adapter, are not seen by
            // the caller.
            _ = PrintCall(labelData, ps);
        }

        public async Task Print(string labelData, PrinterSetup ps, bool isBatch)
        {
            printerSetup = ps;

            try
            {
                // Drops any socket left from an earlier call before resolving the printer in ps
                // again.
                CloseBT();
                FindBt();

                // Up to three connect attempts 500 ms apart; only the third passes secondCall, so
                // only its failure always shows a toast and closes the partial socket.
                var isOpen = await OpenBt();
                if (!isOpen)
                {
                    await Task.Delay(500);
                    isOpen = await OpenBt();
                    if (!isOpen)
                    {
                        // FindBt is repeated only when no device was resolved; a resolved device
                        // keeps its UUID.
                        if (mmDevice == null)
                        {
                            FindBt();
                        }
                        await Task.Delay(500);
                        _ = await OpenBt(true);
                    }
                }
                
                // Runs whatever the open results were; SendDataZPL writes only when a UUID was
                // resolved and reports its own write failure with a toast.
                await SendDataZPL(labelData, context);
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex);
            }
            finally
            {
                // In a batch, the close is delayed 7 s in the background so the printer receives
                // the data; it is skipped when a later print has opened its own socket by then. A
                // single print waits 1.8 s so the printer receives the data before closing.
                if (isBatch)
                {
                    // A later Print calls CloseBT and OpenBt assigns a new socket object, so the
                    // reference comparison below fails and this delayed close leaves the newer
                    // socket open.
                    var socket = mmSocket;
                    _ = Task.Run(async () =>
                    {
                        await Task.Delay(7000);
                        if (mmSocket == socket)
                        {
                            CloseBT();
                        }
                    });
                }
                else
                {
                    await Task.Delay(1800);
                    CloseBT();
                    await Task.Delay(150);
                }
            }
        }

        /// <summary>
        /// lesson learned here usefull on 2 platforms
        /// you can batch labels at a predetermined size like 25 labels
        /// </summary>
        /// <param name="labelData"></param>
        /// <param name="ps"></param>
        /// <param name="isClose"></param>
        /// <param name="labelcount"></param>
        public void PrintBatch(List<string> labelData, PrinterSetup ps, bool isClose, int labelcount)
        {
            try
            {
                printerSetup = ps;

                // Clearing first keeps the previous batch's text out of this write.
                sb.Clear();

                foreach (var item in labelData)
                {
                    // Labels are concatenated with no separator and sent in a single write.
                    _ = sb.Append(item);
                }

                // The connect finishes before the write below; it runs off the caller's context, so
                // a call from the UI thread cannot wait on itself.
                if (mmSocket == null || !mmSocket.IsConnected)
                {
                    FindBt();
                    // secondCall is true, so a failed connect shows a toast and closes the partial
                    // socket; the write below then throws on the null stream and lands in the
                    // catch.
                    _ = Task.Run(() => OpenBt(true)).GetAwaiter().GetResult();
                }

                var labelBytes = Encoding.UTF8.GetBytes(sb.ToString());
                mmOutputStream.Write(labelBytes, 0, labelBytes.Length);

                // 1800 ms per label; for example 25 labels block the calling thread for 45 000 ms
                // before the finally block closes the connection.
                var waitTime = 1800 * labelcount;

                Thread.Sleep(waitTime);
            }
            catch (Exception ex)
            {
                // Every error is tracked. Retries once, and only when OpenBt marked a socket error;
                // the flag is cleared first so the retry cannot loop on the same condition. Any
                // other error is shown.
                TrackEvent.TrackThisError(ex);
                if (_isSocketError)
                {
                    ShowAlert("print batch socket error: " + ex.Message);
                    _isSocketError = false;
                    // The recursive call runs its own finally before this one, so this outer
                    // finally finds the fields already null.
                    PrintBatch(labelData, ps, isClose, labelcount);
                }
                else
                {
                    ShowAlert("print batch error: " + ex.Message);
                }
            }
            finally
            {
                // Runs on every exit, so each batch ends closed and the next call reconnects
                // through FindBt and OpenBt.
                if (mmOutputStream != null)
                {
                    mmOutputStream.Flush();
                    mmOutputStream.Close();
                    mmOutputStream.Dispose();
                    mmOutputStream = null;
                }

                if (mmSocket != null)
                {
                    mmSocket.Close();
                    mmSocket.Dispose();
                    mmSocket = null;
                }
            }
        }

        public void RedirectSettings() { }

        /// <summary>
        /// Opens a connection to the paired printer of that name; true when it opened.
        /// </summary>
        public bool Connect(string deviceName)
        {
            // First bonded device whose name matches exactly; a null adapter, a null bonded set or
            // no match returns false.
            var device = BluetoothAdapter.DefaultAdapter?.BondedDevices?.FirstOrDefault(d => d.Name == deviceName);
            if (device == null) return false;

            // Replaces printerSetup with the found device's name and MAC so FindBt resolves that
            // device; the socket stays open afterwards until a later call runs CloseBT.
            printerSetup = new PrinterSetup { PrinterName = device.Name, MacAddress = device.Address };
            CloseBT();
            FindBt();
            // Run off the caller's context, so a call from the UI thread cannot wait on itself.
            return Task.Run(() => OpenBt()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// finds the paired printer device and its service uuid
        /// </summary>
        /// <returns></returns>
        private BroadcastReceiver FindBt()
        {
            try
            {
                mBluetoothAdapter = BluetoothAdapter.DefaultAdapter;
                if (mBluetoothAdapter == null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Toast.MakeText(context, "No bluetooth adapter available.", ToastLength.Long).Show();
                    });
                }

                // Enable returns false when the adapter cannot start turning on; the system
                // enable-request screen is then launched and the lookup below continues without
                // waiting for it.
                if (!mBluetoothAdapter.Enable())
                {
                    var enableBluetooth = new Intent(BluetoothAdapter.ActionRequestEnable);
                    ((Android.App.Activity)context).StartActivityForResult(enableBluetooth, 0);
                }

                // An unlinked printer is recorded through SaveBluetoothStatus and shown as a
                // toast, but the method carries on and resolves no device.
                if (string.IsNullOrEmpty(printerSetup.MacAddress))
                {
                    SaveBluetoothStatus(" Bluetooth Printer isn't linked.");
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Toast.MakeText(context, "Error sending data to device.  Bluetooth Printer isn't linked.", ToastLength.Long)?.Show();
                    });
                }

                var pairedDevices = mBluetoothAdapter.BondedDevices;
                // Reset first so a device or UUID left from an earlier printer is never reused
                // when this printer is not bonded.
                my_uuid = null;
                mmDevice = null;
                if (pairedDevices != null && pairedDevices.Count > 0)
                {
                    foreach (var device in pairedDevices)
                    {
                        // Matched by MAC address, not name, and the loop does not stop at a match.
                        if (device.Address == printerSetup.MacAddress)
                        {
                            mmDevice = device;
                        }

                    }
                }

                if (mmDevice != null)
                {
                    // Takes the first UUID from the adapter's cached list; a device with no cached
                    // list yields null, so OpenBt later shows the printer-not-available toast.
                    my_uuid = mmDevice.GetUuids()?[0].Uuid;
                }

                // Discovery is cancelled before connecting, as a running scan slows RFCOMM
                // connections.
                _ = mBluetoothAdapter.CancelDiscovery();
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex);
            }

            return null;
        }

        /// <summary>
        /// try to print para mobiles
        /// </summary>
        /// <param name="labelData"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public async Task PrintCall(string labelData, PrinterSetup ps)
        {
            // The using disposes the managed wrapper of the adapter when the method ends.
            using var bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

            // These checks throw before the try block, so they end the returned task with that
            // exception instead of reaching TrackEvent.
            if (bluetoothAdapter == null)
                throw new Exception("Default adapter could not be found.");

            if (!bluetoothAdapter.IsEnabled)
                throw new Exception("Bluetooth not enabled");

            var matchingDevice = bluetoothAdapter.GetRemoteDevice(ps.MacAddress);

            if (matchingDevice == null)
                throw new Exception(ps.PrinterName + " could not be found.");

            try
            {
                // Also overwrites the shared my_uuid that OpenBt and SendDataZPL read, though the
                // socket here is local and leaves mmSocket alone.
                my_uuid = matchingDevice.GetUuids()?[0].Uuid;

                var socket = matchingDevice.CreateRfcommSocketToServiceRecord(my_uuid);

                using (socket)
                {
                    if (socket != null)
                    {
                        // Connect and write run on a thread-pool thread; an IOException is
                        // rethrown so the outer catch tracks it, and the using disposes the socket
                        // afterwards.
                        await Task.Run(async () =>
                        {
                            try
                            {
                                await socket.ConnectAsync();

                                if (socket.IsConnected)
                                {
                                    var labelBytes = Encoding.UTF8.GetBytes(labelData);
                                    if (socket.OutputStream != null)
                                    {
                                        await socket.OutputStream.WriteAsync(labelBytes, 0, labelBytes.Length);
                                        await socket.OutputStream.FlushAsync();
                                    }
                                }
                            }
                            catch (Java.IO.IOException e)
                            {
                                throw e;
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex);
            }
        }

        /// <summary>
        /// new ZPL-2 printers
        /// </summary>
        /// <param name="printCopy"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        private async Task SendDataZPL(string printCopy, Context context)
        {
            try
            {
                // With no resolved UUID nothing is sent and no message is shown.
                if (my_uuid != null)
                {
                    var labelBytes = Encoding.UTF8.GetBytes(printCopy);
                    await mmOutputStream.WriteAsync(labelBytes, 0, labelBytes.Length);
                    await mmOutputStream.FlushAsync();
                }
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex);
                Device.BeginInvokeOnMainThread(() =>
                { Toast.MakeText(context, "Try again. If issue persists, power cycle the printer and check your Bluetooth configuration.", ToastLength.Long)?.Show(); });
            }
        }

        private async Task<bool> OpenBt(bool secondCall = false)
        {
            try
            {
                if (my_uuid != null)
                {
                    // Each call creates and connects a new socket to the UUID FindBt resolved, and
                    // the stream fields are taken from it only after ConnectAsync completes.
                    mmSocket = mmDevice.CreateRfcommSocketToServiceRecord(my_uuid);

                    await mmSocket?.ConnectAsync();

                    mmOutputStream = mmSocket?.OutputStream;
                    mmInputStream = mmSocket?.InputStream;
                    return true;
                }

                // Reached only when no UUID was resolved: a toast is shown and the method falls
                // through to return false.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Toast.MakeText(context, Printer_not_available, ToastLength.Long)?.Show();
                });
            }
            catch (Exception ex)
            {
                // The toast and tracking happen when messages are enabled or on a final attempt
                // (secondCall).
                if (isShowMessage || secondCall)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Toast.MakeText(context, "Connection could not be made, please restart device.", ToastLength.Long).Show();
                    });

                    TrackEvent.TrackThisError(ex);
                }

                // Matched on message text; this flag is what lets PrintBatch retry once.
                if (ex.Message.Contains("socket might closed"))
                {
                    _isSocketError = true;
                }

                // On a final attempt the failed socket and streams are closed and nulled here.
                if (secondCall)
                {
                    CloseBT();
                }

                return false;
            }

            return false;
        }



        /// <summary>
        /// close all streams
        /// </summary>
        private void CloseBT()
        {
            // Closes all three before disposing them, then nulls the fields so later null checks
            // treat the connection as gone.
            try
            {
                mmOutputStream?.Close();
                mmInputStream?.Close();
                mmSocket?.Close();
                mmOutputStream?.Dispose();
                mmInputStream?.Dispose();
                mmSocket?.Dispose();

                mmOutputStream = null;
                mmInputStream = null;
                mmSocket = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// listens for incoming data on the socket
        /// </summary>
        /// <returns></returns>
        private async Task BeginListenForData()
        {
            try
            {
                var mStream = mmSocket.InputStream;
                var bufferBytes = new byte[256];

                var resultString = string.Empty;

                await Task.Run(async () =>
                {
                    while (true)
                    {
                        try
                        {
                            if (mStream != null)
                            {
                                int bytes = await mStream.ReadAsync(bufferBytes, 0, bufferBytes.Length);

                                resultString += Encoding.UTF8.GetString(bufferBytes, 0, bytes);

                                Console.WriteLine("***- " + resultString + " -***");

                                Array.Clear(bufferBytes, 0, bufferBytes.Length);
                            }
                        }
                        catch (Exception ex)
                        {
                            TrackEvent.TrackThisError(ex);

                            Console.WriteLine(ex);
                            break;
                        }
                    }
                }).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Closes the connection
        /// </summary>
        /// <param name="connectedObject"></param>
        private void close(IDisposable connectedObject)
        {
            if (connectedObject != null)
            {
                connectedObject.Dispose();
            }
        }

        /// <summary>
        /// builds a list of the paired device names and addresses
        /// </summary>
        public void PopulateBluetoothList()
        {
            try
            {
                var devices = BluetoothAdapter.DefaultAdapter.BondedDevices;
                if (devices.Count > 0)
                {
                    var lstData = new List<string>();
                    foreach (var device in devices)
                        lstData.Add(device.Name + " | " + device.Address);
                }
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex);
            }
        }

        /// <summary>
        /// save values to printerstatus for printer subscription
        /// </summary>
        /// <param name="pValue"></param>
        private void SaveBluetoothStatus(string pValue)
        {
            try
            {
                // Stored under the key "Bluetooth"; FindBt calls this when the printer has no MAC
                // address.
                var item = new UserInfo() { Key = "Bluetooth", Value = pValue };
                UserInfoDataSource.UpdateUserInfo(item);
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex);
            }
        }

        /// <summary>
        /// writes the value to a memory stream as bytes
        /// </summary>
        /// <param name="pValue"></param>
        private void ConvertToByteArray(string pValue)
        {
            using var ms = new MemoryStream();
            using var writer = new StreamWriter(ms);
            writer.Write(pValue);
            writer.Flush();
            ms.ToArray();
        }

        /// <summary>
        /// reads a memory stream back into a string
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        private string ConvertToString(byte[] pValue)
        {
            string result = string.Empty;
            using (var ms = new MemoryStream())
            {
                ms.Position = 0;

                using var reader = new StreamReader(ms);
                result = reader.ReadToEnd();
            }
            return result;
        }

        /// <summary>
        /// stops scanning after 15 seconds
        /// </summary>
        private void CloseBTTimer()
        {
            // The callback returns false, so the timer fires once, 15 s after discovery starts.
            Device.StartTimer(TimeSpan.FromSeconds(15), () =>
            {
                UnregisterBluetoothReceiver();

                BluetoothDeviceReceiver.Adapter.CancelDiscovery();

                InvokeNextLabelToPrint?.Invoke();

                return false;
            });
        }

        /// <summary>
        /// register Bluetoothreceiver for scanning
        /// </summary>
        /// <param name="context"></param>
        private void RegisterBluetoothReceiver(Context context)
        {
            try
            {
                // Registration happens once until UnregisterBluetoothReceiver clears the flag.
                if (isReceiverRegistered)
                    return;

                var filter = new IntentFilter();
                // Only the found action is acted on by BluetoothDeviceReceiver.OnReceive; every
                // other action listed here is only written to the console.
                filter.AddAction("android.bluetooth.device.action.FOUND"); //Discovery has found a remote device
                filter.AddAction("android.bluetooth.adapter.action.DISCOVERY_STARTED");//Discovery has started
                filter.AddAction("android.bluetooth.adapter.action.DISCOVERY_FINISHED");//Discovery has completed
                filter.AddAction("android.bluetooth.device.action.PAIRING_REQUEST");

                //Global Intent Actions
                filter.AddAction("android.bluetooth.adapter.extra.DISCOVERABLE_DURATION"); //Indicates the maximum time to be in discoverable mode (in seconds)
                filter.AddAction("android.bluetooth.adapter.extra.SCAN_MODE");  //State of the Duration Changed. Bundle contains BluetoothAdapter.EXTRA_SCAN_MODE and BluetoothAdapter.EXTRA_PREVIOUS_SCAN_MODE
                filter.AddAction("android.bluetooth.adapter.action.REQUEST_ENABLE"); //Enable Action
                filter.AddAction("android.bluetooth.adapter.action.CONNECTION_STATE_CHANGED"); // Connection state changed: int BluetoothAdapter.EXTRA_CONNECTION_STATE and int BluetoothAdapter.EXTRA_PREVIOUS_CONNECTION_STATE
                filter.AddAction("android.bluetooth.adapter.action.STATE_CHANGED"); // State Changed of the Adapter. Bundle contains two entries:  BluetoothAdapter.EXTRA_STATE the current state and BluetoothAdapter.EXTRA_PREVIOUS_STATE the previous state. Requires BLUETOOTH permission:

                // Registers the receiver field, which ViewAvailableDevices assigns before calling
                // this.
                context.RegisterReceiver(receiver, filter);

                isReceiverRegistered = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                TrackEvent.TrackThisError(ex);
            }
        }

        /// <summary>
        /// unRegister BluetoothReceiver for device scanning
        /// </summary>
        private void UnregisterBluetoothReceiver()
        {
            try
            {
                if (!isReceiverRegistered)
                    return;

                context.UnregisterReceiver(receiver);

                isReceiverRegistered = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void ShowAlert(string msg)
        {
            // Built on the main thread with the current activity; both buttons only dismiss the
            // dialog.
            Device.BeginInvokeOnMainThread(() =>
            {
                var alert = new Android.App.AlertDialog.Builder(MainActivity.GetInstance()).Create();
                alert.SetTitle("Error");
                alert.SetMessage(msg);
                alert.SetButton("OK", (c, ev) => { });
                alert.SetButton2("CANCEL", (c, ev) => { });
                alert.Show();
            });
        }

        /// <summary>
        /// device orientation is not handled on this platform
        /// </summary>
        public void SetDeviceOrientation()
        {
        }

        /// <summary>
        /// send files to a device
        /// </summary>
        /// <param name="isShowErrorMessage"></param>
        public async Task<string> SendFilesToDevice(string filePath, PrinterSetup ps = null, Action<object> action = null, bool isShowErrorMessage = true)
        {
            try
            {
                // Message suppression lasts for this call only; the finally block restores true
                // and closes the connection.
                isShowMessage = isShowErrorMessage;
                printerSetup = ps;

                FindBt();
                // The open result is not checked; if connecting failed, mmOutputStream is null and
                // SendDataFile's catch reports it and returns an empty string.
                _ = await OpenBt(true);

                var data = await SendDataFile(filePath);
                // Gives the printer 1.8 s to take the data before the finally block closes the
                // socket.
                await Task.Delay(1800);

                // data is the byte count as text, so the action receives, for example, "2048"
                // after a 2048-byte file and is skipped after a failure.
                if (action != null && !string.IsNullOrWhiteSpace(data))
                { action(data); }

                return data;
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex);
            }
            finally
            {
                CloseBT();
                isShowMessage = true;
            }

            return string.Empty;
        }

        /// <summary>
        /// Sends firmware and data to device
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private async Task<string> SendDataFile(string filePath)
        {
            try
            {
                var buffer = await File.ReadAllBytesAsync(filePath);
                await mmOutputStream.WriteAsync(buffer, 0, buffer.Length);
                await mmOutputStream.FlushAsync();

                // Returns the file length as decimal text, such as "512"; any read or write error
                // returns an empty string instead.
                return buffer.Length.ToString();
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex);

                if (isShowMessage)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    { Toast.MakeText(context, "Try again. If issue persists, power cycle the printer and check your Bluetooth configuration.", ToastLength.Long)?.Show(); });
                }
            }

            return string.Empty;
        }


        /// <summary>
        /// update firm ware to device
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="ps"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public async Task<string> UpdateFirmwareToDevice(string filePath, PrinterSetup ps = null, Action<object> action = null)
        {
            try
            {
                printerSetup = ps;

                FindBt();
                _ = await OpenBt(true);

                var data = await File.ReadAllBytesAsync(filePath);

                Device.BeginInvokeOnMainThread(() =>
                { Toast.MakeText(context, "firmware updating... file length :-" + data.Length, ToastLength.Long)?.Show(); });

                // The whole file is written at once, then the printer has 2.8 s to reply before
                // one read of up to 50 bytes.
                await mmOutputStream.WriteAsync(data, 0, data.Length);
                await Task.Delay(2800);

                var mDataIn = new byte[50];
                var bytes = await mmInputStream.ReadAsync(mDataIn);

                // Only a read of exactly 32 bytes counts as success; 0 or 50 bytes, for example,
                // give "Not Updated", and any exception gives an empty string.
                return bytes == 32 ? "Updated" : "Not Updated";
            }
            catch (Exception)
            {
            }
            finally
            {
                // Flushes before CloseBT on every exit, including after a swallowed exception.
                if (mmOutputStream != null)
                    await mmOutputStream.FlushAsync();

                CloseBT();
            }

            return string.Empty;
        }

        public async Task<string> GetPrinterStatus(PrinterSetup ps, byte[] command, Action<object> action = null)
        {
            try
            {
                printerSetup = ps;

                FindBt();
                _ = await OpenBt(true);

                var bufferBytes = new byte[300];

                // The command is written, the printer gets 2 s to answer, and one read of up to
                // 300 bytes takes what has arrived.
                await mmOutputStream.WriteAsync(command, 0, command.Length);
                await Task.Delay(2000);

                _ = await mmInputStream.ReadAsync(bufferBytes, 0, bufferBytes.Length);
                // Decodes all 300 bytes, not only those read, so a 20-byte reply gives 20
                // characters followed by 280 NUL characters; NUL is not whitespace, so the action
                // runs after any completed read.
                var data = Encoding.UTF8.GetString(bufferBytes);

                if (action != null && !string.IsNullOrWhiteSpace(data))
                { action(data); }

                return data;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (mmOutputStream != null)
                    await mmOutputStream.FlushAsync();

                CloseBT();
            }

            return string.Empty;
        }

        public async Task<string> RebootPrinter(PrinterSetup ps, byte[] command)
        {
            // Closes any open socket, then reuses the status path to send this command and read a
            // reply, returning an empty string on failure.
            CloseBT();
            return await GetPrinterStatus(ps, command, null);
        }


        public async Task GetPrinterConfigMediaStatus(PrinterSetup ps, byte[] command, Action<object, PrinterSetup, byte[]> action = null, bool isShowErrorMessage = true)
        {
            try
            {
                printerSetup = ps;
                isShowMessage = isShowErrorMessage;

                FindBt();
                _ = await OpenBt(true);

                // The raw 500-byte buffer is passed on with the "Android" tag; bytes not filled by
                // the read stay zero, and any exception skips the action.
                var bufferBytes = new byte[500];

                await mmOutputStream.WriteAsync(command, 0, command.Length);
                await Task.Delay(1800);

                _ = await mmInputStream.ReadAsync(bufferBytes, 0, bufferBytes.Length);

                if (action != null)
                    action("Android", ps, bufferBytes);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Restores message display before flushing and closing, whatever happened above.
                isShowMessage = true;
                if (mmOutputStream != null)
                    await mmOutputStream.FlushAsync();

                CloseBT();
            }
        }

    }

    [BroadcastReceiver]
    public class BluetoothDeviceReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Read on each access, so it always reflects the current default adapter.
        /// </summary>
        public static BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;

        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;

            Console.WriteLine($"*************************: {action}");

            try
            {
                //Discovery has found a device. Get the BluetoothDevice
                //object and its info from the Intent.
                if (action != BluetoothDevice.ActionFound)
                    return;

                var device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);

                // Keeps devices that are not bonded yet; a null device also passes and is stored
                // with null name and address, and later null entries match it and are not added.
                if (device == null || device.BondState != Bond.Bonded)
                {
                    var ps = new PrinterSetup();

                    ps.PrinterName = device?.Name;
                    ps.MacAddress = device?.Address;
                    // Deduplicated by MAC address, since discovery can report the same device more
                    // than once.
                    if (!BluetoothCalls.AvailableDevicesList.Any(p => p.MacAddress == ps.MacAddress))
                        BluetoothCalls.AvailableDevicesList.Add(ps);

                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed; the message is only held in a local.
                var msg = ex.Message;
            }
        }


    }
}
