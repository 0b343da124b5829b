/*
 * Describes one HID device: its identity strings, its report sizes and ID, and the platform device
 * object that Open sets. DevNameStr joins the identity fields with " / " and is what ToString
 * returns. UsbBaseAnd.Connect builds a string of the same shape to find the device again, so the
 * field order matters.
 */
namespace XUtils.Commun.USBHID;
public class USBHIDInfo {
    public string? Manuf { get; set; }
    public string? Product { get; set; }
    public string? Vid { get; set; }
    public string? Pid { get; set; }
    public string? SerialNumber { get; set; }
    /// <summary>
    /// Defaults to "00", which is the last part of the name string.
    /// </summary>
    public string Interface { get; set; } = "00";
    public string? Path { get; set; }

    public byte ReportID { get; set; }
    public ushort OutputReportBytesLength { get; set; }
    public ushort InputReportBytesLength { get; set; }
    public ushort FeatureReportBytesLength { get; set; }

    /// <summary>
    /// Holds the platform device once it is opened; the Android code casts it to UsbDevice.
    /// </summary>
    public object? Device { get; set; }

    public USBHIDInfo() {
    }


    /// <summary>
    /// ReportID is not set here, so it stays 0.
    /// </summary>
    public USBHIDInfo(string? manuf, string? product, string? vid, string? pid, string? serial, string interf, ushort outputReportBytesLength, ushort inputReportBytesLength, ushort featureReportBytesLength) {
        Manuf = manuf;
        Product = product;
        Vid = vid;
        Pid = pid;
        SerialNumber = serial;
        Interface = interf;
        OutputReportBytesLength = outputReportBytesLength;
        InputReportBytesLength = inputReportBytesLength;
        FeatureReportBytesLength = featureReportBytesLength;
    }

    public string DevNameStr {
        get { return Manuf + " / " + Product + " / " + Vid + " / " + Pid + " / " + SerialNumber + " / " + Interface; }
    }

    public override string ToString() {
        return DevNameStr;
    }
}
