#if ANDROID
using AppAndroid = Android.App;
#endif

namespace XUtils.Security;
using System.Linq;
using System.Resources;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Net.Http;
using Newtonsoft.Json;
using System.Management;

internal class SecurityUtilsWin
{
    public static string GetMachineCode()
    {
        var searcher = new ManagementObjectSearcher("select * from Win32_Processor");
        string mcode = "";
        foreach (ManagementObject wmi in searcher.Get())
        {
            mcode += wmi["ProcessorId"]?.ToString();
        }
        searcher.Query = new ObjectQuery("select * from Win32_BIOS");
        foreach (ManagementObject wmi in searcher.Get())
        {
            mcode += wmi["SerialNumber"]?.ToString();
        }
        searcher.Query = new ObjectQuery("select * from Win32_BaseBoard");
        foreach (ManagementObject wmi in searcher.Get())
        {
            mcode += wmi["SerialNumber"]?.ToString();
        }
        searcher.Query = new ObjectQuery("select * from Win32_ComputerSystemProduct");
        foreach (ManagementObject wmi in searcher.Get())
        {
            mcode += wmi["UUID"]?.ToString();

        }
        return mcode;
    }
}
