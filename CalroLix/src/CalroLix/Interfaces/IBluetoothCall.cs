/*
 * Contract for printer communication built around PrinterSetup records. It covers listing paired
 * and available devices, scanning, connecting, and sending label data singly or in batches. It
 * also covers pushing files or firmware, querying status and media configuration with raw command
 * bytes, and rebooting. Several asynchronous calls take optional callback delegates, and
 * isShowMessage flags default to true. DeviceName and InvokeNextLabelToPrint are settable, so
 * callers can attach a name and an action for the next label.
 */
using SharedClasses.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace CalroLix.Interfaces
{
    public interface IBluetoothCall
    {
        Task<ObservableCollection<PrinterSetup>> ViewPairedDevices();
        ObservableCollection<PrinterSetup> ViewAvailableDevices();
        void StartScanning();
        void CancelScanning(PrinterSetup ps);
        void SendMessage(string labelData, PrinterSetup ps);
        bool Connect(string deviceName);
        Task Print(String labelData, PrinterSetup ps, bool isBatch );
        void PrintBatch(List <string> labelData, PrinterSetup ps, bool isClose, int labelcount);
        void RedirectSettings();
        void SetDeviceOrientation();
        Task<string> SendFilesToDevice(string filePath, PrinterSetup ps = null, Action<object> action = null, bool isShowMessage = true);
        Task<string> UpdateFirmwareToDevice(string filePath, PrinterSetup ps = null, Action<object> action = null);
        Task<string> GetPrinterStatus(PrinterSetup ps, byte[] command, Action<object> action = null);
        Task<string> RebootPrinter(PrinterSetup ps, byte[] command);
        Task GetPrinterConfigMediaStatus(PrinterSetup ps, byte[] command, Action<object,PrinterSetup, byte[]> action = null, bool isShowMessage = true);
        bool IsConnected();
        string DeviceName { get; set; }
        Action InvokeNextLabelToPrint { get; set; }
    }
}
