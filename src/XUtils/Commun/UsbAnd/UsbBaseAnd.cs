/*
 * Wraps the Android UsbManager. Init fetches the service, GetAll lists the attached devices, and
 * Connect finds one by its name string, asks the user for permission and opens it. The permission
 * reply arrives as a broadcast to NotificationReceiver, which calls ConnectPermissionDone. That
 * method opens the device and releases the semaphore Connect is waiting on. The device,
 * connection, semaphore and connected flag are static, so each Connect overwrites what an earlier
 * one left, and DisConnect closes that shared connection.
 */
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Microsoft.Maui.ApplicationModel;

namespace XUtils.Commun.UsbAnd;
internal class UsbBaseAnd {

    public const string ACTION_USB_MY_PERMISSION = "com.norronex.welsato.USB_PERMISSION";
    private static BroadcastReceiver receiver = new NotificationReceiver();

    public static UsbManager? manager = null;
    private static UsbDevice? device = null;
    private static UsbDeviceConnection? connection = null;
    /// <summary>
    /// Replaced by each Connect before the permission request; ConnectPermissionDone releases
    /// whichever one is current.
    /// </summary>
    private static SemaphoreSlim signalConnectDone = null!;
    static bool connected = false;


    public static (CommunConsts.EnDone done, string? ErrLine) Init() {
        manager = (UsbManager?)Android.App.Application.Context.GetSystemService(Context.UsbService);
        if (manager == null) return (CommunConsts.EnDone.AppErr, null);

        return (CommunConsts.EnDone.Ok, null);
    }

    public static (CommunConsts.EnDone done, string? ErrLine, List<Tuple<string?, string?, ushort, ushort, string?>>? devices) GetAll() {
        CommunConsts.EnDone done = CommunConsts.EnDone.None;
        //get list of hid devices
        if (manager == null) {
            (done, var errLine) = Init();
            if (done != CommunConsts.EnDone.Ok) {
                return (done, null, null);
            }
        }
        // No attached devices gives DevErr, not an empty list.
        if (manager!.DeviceList!.Count == 0) {
            return (CommunConsts.EnDone.DevErr, null, null);
        }
        var list = new List<Tuple<string?, string?, ushort, ushort, string?>>();
        foreach (UsbDevice dev in manager.DeviceList!.Values!) {
            list.Add(GetDevInfo(dev));
        }
        return (CommunConsts.EnDone.Ok, null, list);
    }

    public static Tuple<string?, string?, ushort, ushort, string?> GetDevInfo(UsbDevice dev) {
        // Every entry gets the same serial text "XXX", so entries differ only by name and ids.
        return new(dev.ManufacturerName, dev.ProductName, (ushort)dev.VendorId, (ushort)dev.ProductId, "XXX");
    }

    public static async Task<(CommunConsts.EnDone done, string? ErrLine, UsbDevice dev, UsbDeviceConnection connect)> Connect(string devStr) {
        CommunConsts.EnDone done = CommunConsts.EnDone.Ok;
        if (manager == null) {
            (done, var errLine) = Init();
            if (done != CommunConsts.EnDone.Ok) return (done, null, null!, null!);
        }
        if (manager!.DeviceList!.Count == 0) return (CommunConsts.EnDone.DevErr, null, null!, null!);

        //najdu v seznamu HIDů ten co chci - podle devstr
        device = null;
        foreach (UsbDevice dev in manager!.DeviceList!.Values!) {
            (string? manuf, string? product, ushort vid, ushort pid, string? serial) = GetDevInfo(dev);
            // Rebuilds the shape of USBHIDInfo.DevNameStr with decimal ids and interface "00". The
            // first exact match wins, so two identical devices cannot be told apart.
            string devStrAll = manuf + " / " + product + " / " + vid.ToString() + " / " + pid.ToString() + " / " + serial + " / " + "00";
            if (devStr == devStrAll) {
                device = dev;
                break;
            }
        }
        if (device == null) return (CommunConsts.EnDone.DevErr, null, null!, null!);

        //od usera se získá povolení k záápisu usb HIDu
        //https://stackoverflow.com/questions/58622622/how-to-request-permission-for-usb-in-xamarin-android-without-checking-platformv2
        connected = false;
        // Starts at 0 with a maximum of 1; ConnectPermissionDone releases it once per permission reply.
        signalConnectDone = new SemaphoreSlim(0, 1);
        // The broadcast intent carries only the action; the system adds the device and the grant
        // result to it.
        var permissionIntent = PendingIntent.GetBroadcast(Android.App.Application.Context, 0, new Intent(ACTION_USB_MY_PERMISSION), 0);
        var filter = new IntentFilter(ACTION_USB_MY_PERMISSION);
        // Registered before the request, so the reply is not missed.
        Android.App.Application.Context.RegisterReceiver(receiver, filter);
        manager.RequestPermission(device, permissionIntent);

        //tady to počká, takto probuzeno z BroadcastReceiveru, resp. z ConnectPermissionDone
        if (await signalConnectDone.WaitAsync(TimeSpan.FromSeconds(30)) == false) done = CommunConsts.EnDone.AppErr;
        // A reply within 30 s can still fail. done stays Ok only if the semaphore was released and
        // the device was opened.
        if (connected == false) done = CommunConsts.EnDone.AppErr;
        // On failure the device is still returned, with a connection that may be null or left over
        // from before.
        return (done, null, device, connection!);
    }

    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class NotificationReceiver : BroadcastReceiver {
        public override void OnReceive(Context? context, Intent? intent) {
            string? action = intent!.Action;
            if (UsbBaseAnd.ACTION_USB_MY_PERMISSION.Equals(action)) {
                UsbDevice? device = (UsbDevice?)intent.GetParcelableExtra(UsbManager.ExtraDevice);
                // Permission counts as granted only when the extra says so and a device is
                // present. In both cases Connect is woken.
                if (intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false) && device != null) {
                    ConnectPermissionDone(true);
                } else {
                    ConnectPermissionDone(false);
                }
            }
        }
    }

    public static void ConnectPermissionDone(bool done) {
        // Uses the static device that Connect chose, not the one in the intent, and checks
        // permission again before opening.
        if (done == true && manager!.HasPermission(device)) {
            connection = manager.OpenDevice(device);
            if (connection != null) connected = true;
        }
        // A second release before Connect makes a new semaphore would exceed its maximum of 1 and
        // throw SemaphoreFullException.
        signalConnectDone.Release();
    }

    /// <summary>
    /// With no open connection it does nothing; it returns Ok in every case.
    /// </summary>
    public static CommunConsts.EnDone DisConnect() {
        if (connection != null) {
            connection.Close();
#pragma warning disable CA1416 // Validate platform compatibility
            connection.Dispose();
#pragma warning restore CA1416 // Validate platform compatibility
            connection = null!;
        }
        return CommunConsts.EnDone.Ok;
    }

    /// <summary>
    /// Decodes a USB endpoint attribute byte: bits 0-1 give the transfer type, bits 2-3 the sync
    /// type and bits 4-5 the usage. For example, 0x03 gives "Transfer = Interrupt / Synchro =
    /// NoSynchro / Usage = Data".
    /// </summary>
    private static string GetEndpointType(byte value) {
        string text = "Transfer = ";
        string text2 = (value & 3) switch {
            0 => "Control",
            1 => "Isochronous",
            2 => "Bulk",
            3 => "Interrupt",
            _ => "Unknown",
        };
        // text and text2 swap roles at each step, so the result builds up in them by turns.
        text2 = text + text2 + " / Synchro = ";
        text = (value & 0xC) switch {
            0 => "NoSynchro",
            4 => "Asynchronous",
            8 => "Adaptive",
            12 => "Synchronous",
            _ => "Unknown",
        };
        text = text2 + text + " / Usage = ";
        text2 = (value & 0x30) switch {
            0 => "Data",
            0x10 => "Feedback",
            0x20 => "Implicitfeedback",
            0x30 => "Reserved",
            _ => "Unknown",
        };
        return text + text2;
    }
}
