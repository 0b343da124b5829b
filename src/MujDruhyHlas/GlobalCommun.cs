using static AppThis.Global.GlobalConsts;

namespace MujDruhyHlas;

internal class GlobalCommun {
    /// <summary>
    /// Subscribers receive external-control actions through the static OnExtControl, which is null
    /// until one is attached.
    /// </summary>
    public delegate void DelExtControl(EnExtControl action);
    public static DelExtControl? OnExtControl;

    static XUtils.Commun.USBHID.UsbHidDevBase? extDev;

    /// <summary>
    /// Opens the selected external device (with _ExtDev on), receives its reports by thread and
    /// raises OnExtControl on the main thread with the key that a report carries (byte 3); the
    /// device is then told Enable.
    /// </summary>
    public static async Task ExtDevEnable() {
        if (extDev != null || !AppThis.Global.GlobalSetup.Data.ExtControlType.HasFlag(EnExtControlType._ExtDev) || string.IsNullOrWhiteSpace(AppThis.Global.GlobalSetup.Data.ExtControlDevName)) return;
        var (done, errLine, dev) = await XUtils.Commun.USBHID.USBHIDMain.OpenDevice(AppThis.Global.GlobalSetup.Data.ExtControlDevName, null!);
        if (done != XUtils.Commun.CommunConsts.EnDone.Ok) return;
        extDev = dev;
        dev.ReceiveByThread = true;
        dev.OnReportInBytes = (d, report) => {
            var key = (EnExtControl)report[3];
            if (key != EnExtControl.None) MainThread.BeginInvokeOnMainThread(() => OnExtControl?.Invoke(key));
        };
        dev.Start();
        await ExtDevCommand(EnExtDevCmds.Enable);
    }

    /// <summary>
    /// Tells the device Disable, stops receiving and disconnects it.
    /// </summary>
    public static async Task ExtDevDisable() {
        if (extDev == null) return;
        await ExtDevCommand(EnExtDevCmds.Disable);
        extDev.Stop();
        XUtils.Commun.UsbAnd.UsbBaseAnd.DisConnect();
        extDev = null;
    }

    /// <summary>
    /// Report: [0] report id, [2] the command, answered by a report with the same command byte.
    /// </summary>
    static async Task ExtDevCommand(EnExtDevCmds cmd) {
        extDev!.ReportOutBytes![0] = extDev.ReportID;
        extDev.ReportOutBytes[2] = (byte)cmd;
        await extDev.ReportSendAndReceive(cmd, 500);
    }
}
