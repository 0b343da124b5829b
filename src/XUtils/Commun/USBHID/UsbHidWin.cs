/*
 * Declares P/Invoke bindings for the Windows SetupAPI and HID functions and uses them in GetAll to
 * list HID devices. GetAll asks for the HID interface class GUID, enumerates the present
 * interfaces of that class, resolves each one to a device path, opens that path briefly, and reads
 * the report lengths plus vendor, product and descriptor strings into a USBHIDInfo. The Path
 * stored there is what UsbHidDevWin.Open later hands back to CreateFile. Errors are caught at
 * every level, so a failing device is skipped and a failing enumeration returns whatever was
 * collected.
 */
namespace XUtils.Commun.USBHID;

using Microsoft.Win32.SafeHandles;
using Microsoft.Windows.AppLifecycle;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using XUtils.Security;

using static XUtils.Controls.Layout;

using Microsoft.Maui.Controls;

#nullable enable
public class UsbHidWin
{
  /// <summary>
  /// CreateFile returns this value on failure; GetAll and UsbHidDevWin.Open compare against it.
  /// </summary>
  public static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
  public const uint GENERIC_READ = 2147483648;
  public const uint GENERIC_WRITE = 1073741824;
  public const uint FILE_SHARE_WRITE = 2;
  public const uint FILE_SHARE_READ = 1;
  public const uint FILE_FLAG_OVERLAPPED = 1073741824;
  public const uint OPEN_EXISTING = 3;
  public const uint OPEN_ALWAYS = 4;
  public const int DIGCF_PRESENT = 2;
  public const int DIGCF_DEVICEINTERFACE = 16;

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct DeviceInterfaceData
  {
    public int Size;
    public Guid InterfaceClassGuid;
    public int Flags;
    public IntPtr Reserved;
  }

  /// <summary>
  /// The 512-character inline string receives the device path right after Size; Size must hold the
  /// native header size, not the marshaled size, as set in GetPath.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct DeviceInterfaceDetailData
  {
    public int Size;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
    public string DevicePath;
  }

  public struct HiddAttributtes
  {
    public int Size;
    public short VendorID;
    public short ProductID;
    public short VersionNumber;
  }

  /// <summary>
  /// Filled by HidP_GetCaps; GetAll reads only the three report byte lengths from it.
  /// </summary>
  public struct HIDCapabilities
  {
    public short Usage;
    public short UsagePage;
    public short InputReportByteLength;
    public short OutputReportByteLength;
    public short FeatureReportByteLength;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
    public short[] Reserved;
    public short NumberLinkCollectionNodes;
    public short NumberInputButtonCaps;
    public short NumberInputValueCaps;
    public short NumberInputDataIndices;
    public short NumberOutputButtonCaps;
    public short NumberOutputValueCaps;
    public short NumberOutputDataIndices;
    public short NumberFeatureButtonCaps;
    public short NumberFeatureValueCaps;
    public short NumberFeatureDataIndices;
  }

  /// <summary>
  /// Selects which value GetItem fetches from an open device handle.
  /// </summary>
  private enum EnumItem
  {
    Vid,
    Pid,
    Manufac,
    Product,
    SerNum,
  }


  /// <summary>
  /// With no CharSet given, strName is marshaled as ANSI and the call binds to the ANSI CreateFile
  /// entry point.
  /// </summary>
  [DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true)]
  public static extern IntPtr CreateFile(
    [MarshalAs(UnmanagedType.LPStr)] string strName,
    uint nAccess,
    uint nShareMode,
    IntPtr lpSecurity,
    uint nCreationFlags,
    uint nAttributes,
    IntPtr lpTemplate);

  [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
  public static extern bool CloseHandle(IntPtr hObject);

  [DllImport("hid.dll", EntryPoint = "HidD_GetHidGuid", SetLastError = true)]
  public static extern void HidD_GetHidGuid(out Guid gHid);

  [DllImport("hid.dll", EntryPoint = "HidD_GetAttributes", SetLastError = true)]
  public static extern bool HidD_GetAttributes(
    IntPtr hFile,
    ref HiddAttributtes attributes);

  /// <summary>
  /// CharSet.Auto marshals the StringBuilder as wide characters on Windows, which is what the HidD
  /// string functions write.
  /// </summary>
  [DllImport("hid.dll", EntryPoint = "HidD_GetManufacturerString", CharSet = CharSet.Auto, SetLastError = true)]
  public static extern bool HidD_GetManufacturerString(
    IntPtr hFile,
    StringBuilder buffer,
    int bufferLength);

  [DllImport("hid.dll", EntryPoint = "HidD_GetProductString", CharSet = CharSet.Auto, SetLastError = true)]
  public static extern bool HidD_GetProductString(
    IntPtr hFile,
    StringBuilder buffer,
    int bufferLength);

  [DllImport("hid.dll", EntryPoint = "HidD_GetSerialNumberString", CharSet = CharSet.Auto, SetLastError = true)]
  internal static extern bool HidD_GetSerialNumberString(
    IntPtr hDevice,
    StringBuilder buffer,
    int bufferLength);

  /// <summary>
  /// The preparsed data allocated here must be released with HidD_FreePreparsedData once the
  /// capabilities have been read.
  /// </summary>
  [DllImport("hid.dll", EntryPoint = "HidD_GetPreparsedData", SetLastError = true)]
  internal static extern bool HidD_GetPreparsedData(IntPtr hDevice, ref IntPtr PreparsedData);

  [DllImport("hid.dll", EntryPoint = "HidP_GetCaps", SetLastError = true)]
  internal static extern int HidP_GetCaps(IntPtr PreparsedData, ref UsbHidWin.HIDCapabilities Capabilities);

  [DllImport("hid.dll", EntryPoint = "HidD_FreePreparsedData", SetLastError = true)]
  internal static extern bool HidD_FreePreparsedData(IntPtr PreparsedData);

  [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevs", SetLastError = true)]
  public static extern IntPtr SetupDiGetClassDevs(
    ref Guid gClass,
    [MarshalAs(UnmanagedType.LPStr)] string strEnumerator,
    IntPtr hParent,
    uint nFlags);

  [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInterfaces", SetLastError = true)]
  public static extern bool SetupDiEnumDeviceInterfaces(
    IntPtr lpDeviceInfoSet,
    uint nDeviceInfoData,
    ref Guid gClass,
    uint nIndex,
    ref UsbHidWin.DeviceInterfaceData oInterfaceData);

  [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetail", SetLastError = true)]
  public static extern bool SetupDiGetDeviceInterfaceDetail(
    IntPtr lpDeviceInfoSet,
    ref UsbHidWin.DeviceInterfaceData oInterfaceData,
    ref UsbHidWin.DeviceInterfaceDetailData oDetailData,
    uint nDeviceInterfaceDetailDataSize,
    ref uint nRequiredSize,
    IntPtr lpDeviceInfoData);

  [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList", SetLastError = true)]
  public static extern bool SetupDiDestroyDeviceInfoList(IntPtr lpInfoSet);

  /// <summary>
  /// Never throws: a device that fails is skipped by the inner catch, and any other failure ends
  /// the scan by the outer catch, which still returns the list collected so far.
  /// </summary>
  public static List<USBHIDInfo> GetAll()
  {
    List<USBHIDInfo> all = new List<USBHIDInfo>();
    try
    {
      Guid gHid;
      HidD_GetHidGuid(out gHid);
      // 18 is DIGCF_PRESENT | DIGCF_DEVICEINTERFACE, so only connected devices are listed, and
      // they are listed by interface.
      IntPtr classDevs = SetupDiGetClassDevs(ref gHid, (string) null, IntPtr.Zero, 18U);
      DeviceInterfaceData oInterfaceData = new DeviceInterfaceData();
      // SetupAPI rejects the structure unless Size is set, and the same structure is reused on
      // every iteration.
      oInterfaceData.Size = Marshal.SizeOf<DeviceInterfaceData>(oInterfaceData);
      // The loop stops at the first index the enumeration refuses; with three interfaces, indexes
      // 0, 1 and 2 succeed and index 3 ends it.
      for (uint nIndex = 0; SetupDiEnumDeviceInterfaces(classDevs, 0U, ref gHid, nIndex, ref oInterfaceData); ++nIndex)
      {
        try
        {
          string path = GetPath(classDevs, ref oInterfaceData);
          IntPtr handle = Open(path);
          // Devices that cannot be opened with read/write access are left out of the list.
          if (handle != INVALID_HANDLE_VALUE)
          {
            IntPtr PreparsedData = 0;
            HidD_GetPreparsedData(handle, ref PreparsedData);
            HIDCapabilities Capabilities = new HIDCapabilities();
            HidP_GetCaps(PreparsedData, ref Capabilities);
            // All five GetItem calls reuse the one open handle, and the short report lengths are
            // cast to ushort.
            all.Add(new USBHIDInfo(GetItem(EnumItem.Manufac, handle), GetItem(EnumItem.Product, handle), GetItem(EnumItem.Vid, handle), GetItem(EnumItem.Pid, handle), GetItem(EnumItem.SerNum, handle), "00", (ushort) Capabilities.OutputReportByteLength, (ushort) Capabilities.InputReportByteLength, (ushort) Capabilities.FeatureReportByteLength) { Path = path });
            if (PreparsedData != IntPtr.Zero)
              HidD_FreePreparsedData(PreparsedData);
            // The handle is closed once every item has been read; UsbHidDevWin.Open reopens the
            // device later from Path.
            Close(handle);
          }
        }
        catch
        {
        }
      }
      // A failure here throws a Win32Exception, which the outer catch absorbs, so the collected
      // list is still returned.
      if (!SetupDiDestroyDeviceInfoList(classDevs))
        throw new Win32Exception();
    }
    catch
    {
    }
    return all;
  }

  /// <summary>
  /// Uses the same access, share and overlapped flags as UsbHidDevWin.Open, so a listed device has
  /// already opened once with those settings.
  /// </summary>
  private static IntPtr Open(string path)
  {
    try
    {
      return CreateFile(path, 3221225472U, 3U, IntPtr.Zero, 3U, 1073741824U, IntPtr.Zero);
    }
    catch
    {
      return IntPtr.Zero;
    }
  }

  private static void Close(IntPtr handle) => CloseHandle(handle);

  private static string GetPath(IntPtr hInfoSet, ref DeviceInterfaceData iface)
  {
    try
    {
      DeviceInterfaceDetailData oDetailData = new DeviceInterfaceDetailData();
      // The same variable passes the buffer size in and receives the required size back.
      uint structure = (uint) Marshal.SizeOf<DeviceInterfaceDetailData>(oDetailData);
      // SetupAPI checks Size against the fixed header of its ANSI detail structure: 8 in a 64-bit
      // process, 5 in a 32-bit one.
      oDetailData.Size = Marshal.SizeOf(typeof (IntPtr)) == 8 ? 8 : 5;
      if (!SetupDiGetDeviceInterfaceDetail(hInfoSet, ref iface, ref oDetailData, structure, ref structure, IntPtr.Zero))
        throw new Win32Exception();
      return oDetailData.DevicePath;
    }
    catch
    {
      // Any failure here gives an empty path rather than an exception.
      return string.Empty;
    }
  }

  private static string GetItem(EnumItem item, IntPtr handle)
  {
    try
    {
      // A 256-character buffer bounds each descriptor string that is read.
      StringBuilder buffer = new StringBuilder(256);
      switch (item)
      {
        case EnumItem.Vid:
        case EnumItem.Pid:
          HiddAttributtes attributes = new HiddAttributtes();
          attributes.Size = Marshal.SizeOf<HiddAttributtes>(attributes);
          if (!HidD_GetAttributes(handle, ref attributes))
            throw new Win32Exception();
          if (item == EnumItem.Vid)
            return "0x" + attributes.VendorID.ToString("X4");
          if (item == EnumItem.Pid)
            return "0x" + attributes.ProductID.ToString("X4");
          break;
        case EnumItem.Manufac:
          if (HidD_GetManufacturerString(handle, buffer, buffer.Capacity))
            return buffer.ToString();
          break;
        case EnumItem.Product:
          if (HidD_GetProductString(handle, buffer, buffer.Capacity))
            return buffer.ToString();
          break;
        case EnumItem.SerNum:
          if (HidD_GetSerialNumberString(handle, buffer, buffer.Capacity))
            return buffer.ToString();
          break;
      }
      // A descriptor call that returns false also ends here and yields an empty string, the same
      // result as an exception.
      return string.Empty;
    }
    catch
    {
      return string.Empty;
    }
  }
}
