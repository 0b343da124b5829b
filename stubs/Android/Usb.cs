// Stand-in for Android.Hardware.Usb, the USB host of an Android phone, with a simulated device:
// SpecialKeyboard is the external "special keyboard" that the host attaches; it sends a 16-byte
// input report for each key it is told to press, answers each command report it receives and
// prints the command (USB-DEVICE: command N).
namespace Android.Hardware.Usb
{
    using System.Collections.Concurrent;
    using Android.App;
    using Android.Content;

    public class UsbManager
    {
        public const string ExtraDevice = "device";
        public const string ExtraPermissionGranted = "permission";

        readonly Context context;
        readonly HashSet<UsbDevice> granted = new();

        internal UsbManager(Context context) { this.context = context; }

        public IDictionary<string, UsbDevice>? DeviceList { get; } = new Dictionary<string, UsbDevice>();

        /// <summary>The host plugs a device in.</summary>
        public void Attach(UsbDevice device) => DeviceList![device.DeviceName] = device;

        /// <summary>The user grants the permission at once; the answer is broadcast to the receiver.</summary>
        public void RequestPermission(UsbDevice? device, PendingIntent? pi)
        {
            if (device == null || pi == null) return;
            lock (granted) granted.Add(device);
            var intent = new Intent(pi.Intent.Action).PutExtra(ExtraDevice, device).PutExtra(ExtraPermissionGranted, true);
            Task.Run(() => context.SendBroadcast(intent));
        }

        public bool HasPermission(UsbDevice? device) { lock (granted) return device != null && granted.Contains(device); }

        public UsbDeviceConnection? OpenDevice(UsbDevice? device) => device != null && HasPermission(device) ? new UsbDeviceConnection(device) : null;
    }

    public class UsbEndpoint
    {
        internal UsbEndpoint(int address) { Address = address; }
        public int Address { get; }
    }

    public class UsbInterface
    {
        readonly UsbEndpoint[] endpoints = { new UsbEndpoint(0x81), new UsbEndpoint(0x02) };
        public UsbEndpoint? GetEndpoint(int index) => endpoints[index];
    }

    public class UsbDevice
    {
        internal readonly UsbInterface Interface0 = new();

        public string DeviceName { get; init; } = "/dev/bus/usb/001/002";
        public string? ManufacturerName { get; init; }
        public string? ProductName { get; init; }
        public int VendorId { get; init; }
        public int ProductId { get; init; }
        public string? SerialNumber { get; init; }

        public UsbInterface? GetInterface(int index) => Interface0;

        /// <summary>Input reports waiting to be read by the app.</summary>
        internal BlockingCollection<byte[]> InReports { get; } = new();

        /// <summary>What the device does with a report the app sends it.</summary>
        internal virtual void OnOutReport(byte[] report) { }
    }

    /// <summary>
    /// The external special keyboard. Reports are 16 bytes: [0] report id 2, [2] command
    /// (EnExtDevCmds; 0 in a key report), [3] the key (EnExtControl).
    /// </summary>
    public class SpecialKeyboard : UsbDevice
    {
        public const int ReportLength = 16;
        public const byte ReportId = 2;

        /// <summary>The commands (byte 2 of each report) the device received, in order.</summary>
        public List<byte> CommandsReceived { get; } = new();

        /// <summary>The user presses one key of the device.</summary>
        public void PressKey(byte extControl)
        {
            var report = new byte[ReportLength];
            report[0] = ReportId;
            report[3] = extControl;
            InReports.Add(report);
        }

        internal override void OnOutReport(byte[] report)
        {
            lock (CommandsReceived) CommandsReceived.Add(report[2]);
            Console.WriteLine("USB-DEVICE: command " + report[2]);
            var answer = new byte[ReportLength];
            answer[0] = ReportId;
            answer[2] = report[2];
            InReports.Add(answer);
        }
    }

    public class UsbDeviceConnection : IDisposable
    {
        readonly UsbDevice device;
        bool open = true;

        internal UsbDeviceConnection(UsbDevice device) { this.device = device; }

        public bool ClaimInterface(UsbInterface? intf, bool force) => open;

        public int BulkTransfer(UsbEndpoint? endpoint, byte[]? buffer, int length, int timeout)
        {
            if (!open || buffer == null) return -1;
            device.OnOutReport(buffer.Take(length).ToArray());
            return length;
        }

        public Task<int> BulkTransferAsync(UsbEndpoint? endpoint, byte[]? buffer, int length, int timeout) => Task.Run(() =>
        {
            if (!open || buffer == null) return -1;
            if (!device.InReports.TryTake(out var report, timeout)) return -1;
            var n = Math.Min(length, report.Length);
            Array.Copy(report, buffer, n);
            return n;
        });

        public void Close() => open = false;

        public void Dispose() => open = false;
    }
}
