/*
 * Android version of the HID device. GetAll asks UsbBaseAnd for the attached USB devices and wraps
 * each one in a USBHIDInfo with fixed 5-byte report lengths. Open connects through UsbBaseAnd,
 * claims interface 0 and sizes the report buffers. ReportOutSend and ReportInRecv then move whole
 * reports by bulk transfer over the endpoints that Open picked. The connection and endpoints are
 * static, so every instance shares one open device. Both transfer calls return DevErr until a
 * connection has been set.
 */
using Android.Hardware.Usb;
using XUtils.Commun.UsbAnd;

namespace XUtils.Commun.USBHID;

public class UsbHidDevAnd : UsbHidDevBase {

    public static SemaphoreSlim signalPermissionDone;
    private static UsbDeviceConnection? connection;
    private static UsbEndpoint endpointOut;
    private static UsbEndpoint endpointIn;

    /// <summary>
    /// Any listing failure, including no attached devices, comes back as OsErr. Vendor and product
    /// ids become decimal strings, the same form Connect uses when it compares names.
    /// </summary>
    public async static Task<(CommunConsts.EnDone done, string? ErrLine, List<USBHIDInfo>? devices)> GetAll() {
        UsbBaseAnd.Init();
        var (doneAll, errLineAll, list) = UsbBaseAnd.GetAll();
        if (doneAll != CommunConsts.EnDone.Ok) return (CommunConsts.EnDone.OsErr, null, null);
        var dev = new List<USBHIDInfo>();
        foreach (var devInfo in list!) {
            var device = new USBHIDInfo(devInfo.Item1, devInfo.Item2, devInfo.Item3.ToString(), devInfo.Item4.ToString(), devInfo.Item5, "00", 5, 5, 0);
            dev.Add(device);
        }
        return (CommunConsts.EnDone.Ok, null, dev);
    }

    public override async Task<(CommunConsts.EnDone done, string? ErrLine)> Open(string? devStrIn, USBHIDInfo? devInfoIn) {
        devInfo = devInfoIn;
        if (devInfo == null) devInfo = new() { InputReportBytesLength = 16, OutputReportBytesLength = 16, ReportID = 2 }; //testovací driver

        //připojení usb zařízení
        var (doneConnect, errLineConnect, devInfoDevice, connectionOut) = await UsbBaseAnd.Connect(devStrIn!);
        devInfo.Device = devInfoDevice;
        connection = connectionOut;
        if (devInfo.Device == null || connection == null) return (CommunConsts.EnDone.OsErr, null);

        // Claims interface 0 and forces the kernel driver off it. It then takes endpoint 1 for
        // output and endpoint 0 for input.
        connection.ClaimInterface(((UsbDevice)devInfo.Device).GetInterface(0), true);
        endpointOut = ((UsbDevice)devInfo.Device).GetInterface(0).GetEndpoint(1);
        endpointIn = ((UsbDevice)devInfo.Device).GetInterface(0).GetEndpoint(0);

        ReportOutBytes = new byte[devInfo.OutputReportBytesLength];
        ReportInBytes = new byte[devInfo.InputReportBytesLength];
        // The answer buffer is 100 bytes longer than an input report, so a copy of ReportInBytes
        // always fits.
        ReportInBytesAns = new byte[devInfo.InputReportBytesLength + 100];
        ReportID = devInfo.ReportID;
        return (CommunConsts.EnDone.Ok, null);
    }

    public override async Task<CommunConsts.EnDone> ReportOutSend(params byte[]? vals) {
        if (connection == null) return CommunConsts.EnDone.DevErr;
        // Given values overwrite the start of the out report, and the rest keeps its earlier
        // content.
        if (vals != null && vals.Length > 0) for (int i = 0; i < vals.Length; i++) ReportOutBytes![i] = vals[i];
        // Sends the full output report with a 1000 ms timeout. Only a transfer of exactly that
        // many bytes counts as Ok; anything else, including -1 on failure, is AppErr.
        int result = connection.BulkTransfer(endpointOut, ReportOutBytes, devInfo!.OutputReportBytesLength, 1000);
        return (result == devInfo.OutputReportBytesLength ? CommunConsts.EnDone.Ok : CommunConsts.EnDone.AppErr);
    }

    public override async Task<CommunConsts.EnDone> ReportInRecv() {
        if (connection == null) return CommunConsts.EnDone.DevErr;
        // Reads one input report into ReportInBytes, waiting up to 1000 ms. A short or failed read
        // is AppErr.
        int result = await connection.BulkTransferAsync(endpointIn, ReportInBytes, ReportInBytes!.Length, 1000);
        return (result == ReportInBytes.Length ? CommunConsts.EnDone.Ok : CommunConsts.EnDone.AppErr);
    }
}
