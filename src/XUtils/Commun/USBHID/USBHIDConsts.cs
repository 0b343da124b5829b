/*
 * Status codes that ReportSendAndReceive returns for one send and optional answer.
 */
namespace XUtils.Commun.USBHID;
public class USBHIDConsts {
    public enum EnCmnStatus { None = 0, OK = 1, SendError = 100, TimeOut = 200, Abort = 210, Error = 254 }
}
