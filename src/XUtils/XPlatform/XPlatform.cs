using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using static System.Environment;

namespace XUtils.XPlatform
{
    class PermissionUtils
    {
        [Flags] // at least other than none must by pow(2, ...)
        public enum EnPermissions { None = 0, ExtStorage = 1 << 0, BlueToothWhenInUse = 1 << 1 }
        /// <summary>
        /// The result holds only grants obtained by this call. Permissions that were already
        /// granted are neither requested nor reported.
        /// </summary>
        public static async Task<EnPermissions> RequestPermissions(EnPermissions permissions)
        {
            EnPermissions prmsYesOut = EnPermissions.None;

            if (permissions.HasFlag(EnPermissions.ExtStorage))
            {
                if ((await Permissions.CheckStatusAsync<Permissions.StorageWrite>()) != PermissionStatus.Granted)
                {
                    if ((await Permissions.RequestAsync<Permissions.StorageWrite>()) == PermissionStatus.Granted)
                    { prmsYesOut |= EnPermissions.ExtStorage; }
                }

                if ((await Permissions.CheckStatusAsync<Permissions.StorageRead>()) != PermissionStatus.Granted)
                {
                    // ExtStorage is set if either write or read is newly granted.
                    if ((await Permissions.RequestAsync<Permissions.StorageRead>()) == PermissionStatus.Granted)
                    { prmsYesOut |= EnPermissions.ExtStorage; }
                }
            }

            if (permissions.HasFlag(EnPermissions.BlueToothWhenInUse))
            {
                // BlueToothWhenInUse is requested as location-when-in-use permission.
                if ((await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>()) != PermissionStatus.Granted)
                {
                    if ((await Permissions.RequestAsync<Permissions.LocationWhenInUse>()) == PermissionStatus.Granted)
                    { prmsYesOut |= EnPermissions.BlueToothWhenInUse; }
                }
            }

            return prmsYesOut;
        }
    }
    class FilesInt
    {
        public static async Task CopyFileToAppDataDirectory(String fileName, String dirSource, String dirTarget)
        {
            using (var inputStream = await FileSystem.Current.OpenAppPackageFileAsync(Path.Combine(dirSource, fileName)))
            using (var outputStream = File.Create(Path.Combine(dirTarget, fileName)))
            {
                await inputStream.CopyToAsync(outputStream);
            }
        }
    }

    internal class PlatformUtils
    {
        public enum EnPlatformStr { None, Android, Windows }
        public static EnPlatformStr SystemTypeAsString
        {
            get
            {
                if (DeviceInfo.Current.Platform == DevicePlatform.Android) { return EnPlatformStr.Android; }
                if (DeviceInfo.Current.Platform == DevicePlatform.WinUI) { return EnPlatformStr.Windows; }
                // Every platform other than Android and WinUI maps to None.
                return EnPlatformStr.None;
            }
        }
        public static void ShowFileExplorerOnDir(String dir)
        {
            if (!Directory.Exists(dir)) { }
#if WINDOWS
            else { System.Diagnostics.Process.Start("explorer.exe", dir); }
#endif
        }
    }
}
