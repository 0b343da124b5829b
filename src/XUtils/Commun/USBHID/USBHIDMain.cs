/*
 * Lists devices and opens one, each time through the Android implementation.
 */
namespace XUtils.Commun.USBHID;
internal class USBHIDMain {

    public static async Task<(CommunConsts.EnDone, string?, List<USBHIDInfo>?)> GetAll() {
        return await UsbHidDevAnd.GetAll();
    }

    public static async Task<(CommunConsts.EnDone, string?, UsbHidDevBase dev)> OpenDevice(string devStr, USBHIDInfo devInfo) {
        UsbHidDevBase device = new UsbHidDevAnd();

        var (done, errLine) = await device.Open(devStr, devInfo);
        // On failure the device slot is null despite its non-null type, so callers must check the
        // status first.
        return (done, errLine, done == CommunConsts.EnDone.Ok ? device : null!);
    }

    public static void Error(string text) {
    }
}
