/*
 * Opens a HID device path as an overlapped read/write file and exchanges fixed-size reports
 * through a FileStream wrapped around that handle. Open sizes the output, input and feature
 * buffers from the lengths in the device info, and keeps an existing array when its length already
 * matches. ReportOutSend and ReportInReceive then move whole buffers through the stream, so they
 * depend on a successful Open. Close releases the stream first, then calls Stop, then closes the
 * native handle.
 */
namespace XUtils.Commun.USBHID;

using System.CodeDom;

using Microsoft.Maui.Controls;
using Microsoft.Win32.SafeHandles;
using Microsoft.Windows.AppLifecycle;
using System;
using System.IO;

#nullable disable
internal class UsbHidDevWin : UsbHidDevBase, IDisposable
{
  private IntPtr handle;
  private FileStream fileStream;

  public override bool Open(USBHIDInfo devInfoIn)
  {
    try
    {
      // Access 3221225472 is GENERIC_READ | GENERIC_WRITE, share mode 3 is FILE_SHARE_READ |
      // FILE_SHARE_WRITE, creation 3 is OPEN_EXISTING and the attribute value is
      // FILE_FLAG_OVERLAPPED, all as defined in UsbHidWin.
      this.handle = UsbHidWin.CreateFile(devInfoIn.Path, 3221225472U, 3U, IntPtr.Zero, 3U, 1073741824U, IntPtr.Zero);
      if (this.handle == UsbHidWin.INVALID_HANDLE_VALUE)
        return false;
      // ownsHandle is false, so disposing the stream leaves the native handle for Close; isAsync
      // true matches the overlapped flag.
      this.fileStream = new FileStream(new SafeFileHandle(this.handle, false), FileAccess.ReadWrite, 3200, true);
      // A zero length gives a null buffer, and a matching length keeps the old array: reopening a
      // device with 64-byte output reports reuses the same 64-byte array.
      if (devInfoIn.OutputReportBytesLength == (ushort) 0)
        this.ReportOutBytes = (byte[]) null;
      else if (this.ReportOutBytes == null || this.ReportOutBytes.Length != (int) devInfoIn.OutputReportBytesLength)
        this.ReportOutBytes = new byte[(int) devInfoIn.OutputReportBytesLength];
      if (devInfoIn.InputReportBytesLength == (ushort) 0)
      {
        this.ReportInBytes = (byte[]) null;
        this.ReportInBytesEvent = (byte[]) null;
      }
      else if (this.ReportInBytes == null || this.ReportInBytes.Length != (int) devInfoIn.InputReportBytesLength)
      {
        // ReportInBytesEvent gets its own array of the same length, which ReportInReceive reads
        // into when ReceiveByThread is set.
        this.ReportInBytes = new byte[(int) devInfoIn.InputReportBytesLength];
        this.ReportInBytesEvent = new byte[(int) devInfoIn.InputReportBytesLength];
      }
      if (devInfoIn.FeatureReportBytesLength == (ushort) 0)
        this.ReportFeature = (byte[]) null;
      else if (this.ReportFeature == null || this.ReportFeature.Length != (int) devInfoIn.FeatureReportBytesLength)
        this.ReportFeature = new byte[(int) devInfoIn.FeatureReportBytesLength];
      this.devInfo = devInfoIn;
      return true;
    }
    catch
    {
      return false;
    }
  }

  public override void Close()
  {
    if (this.fileStream != null)
    {
      this.fileStream.Close();
      this.fileStream = (FileStream) null;
    }
    this.Stop();
    UsbHidWin.CloseHandle(this.handle);
    // A second Close must not close a handle that has since been given to something else.
    this.handle = IntPtr.Zero;
  }

  public void Dispose() => this.Close();

  /// <summary>
  /// Pozn. v přípdě vals == null se jako první prvek vals použije hodnota ReportID, pokud je &gt; 0.
  /// </summary>
  public override bool ReportOutSend(params byte[] vals)
  {
    if (this.fileStream == null)
      return false;
    if (vals != null && vals.Length != 0)
    {
      // Only vals.Length bytes are copied, so the rest of the report keeps what the previous send
      // left there; a vals array longer than the report throws IndexOutOfRangeException here,
      // outside the try.
      for (int index = 0; index < vals.Length; ++index)
        this.ReportOutBytes[index] = vals[index];
    }
    else if (this.ReportID > (byte)0)
      this.ReportOutBytes[0] = this.ReportID;
    try
    {
      // The full report length is written every time, whatever length vals had.
      this.fileStream.Write(this.ReportOutBytes, 0, this.ReportOutBytes.Length);
      this.fileStream.Flush();
      return true;
    }
    catch (Exception)
    {
      return false;
    }
  }

  public override bool ReportInReceive()
  {
    try
    {
      // Success means a single Read filled the whole chosen buffer.
      return !this.ReceiveByThread ? this.fileStream.Read(this.ReportInBytes, 0, this.ReportInBytes.Length) == this.ReportInBytes.Length : this.fileStream.Read(this.ReportInBytesEvent, 0, this.ReportInBytesEvent.Length) == this.ReportInBytesEvent.Length;
    }
    catch (Exception)
    {
      return false;
    }
  }
}
