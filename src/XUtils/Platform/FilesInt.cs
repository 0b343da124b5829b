#if ANDROID
using AppAndroid = Android.App;
#endif

namespace XUtils.Platform;
using Microsoft.Maui.Storage;

internal class FilesInt
{
    public static async Task CopyFileToAppDataDirectory(string fileName, string dirSource, string dirTarget)
    {
#if WINDOWS
        using Stream inputStream = await FileSystem.Current.OpenAppPackageFileAsync(Path.Combine(dirSource, fileName));
        using FileStream outputStream = File.Create(Path.Combine(dirTarget, fileName));
        await inputStream.CopyToAsync(outputStream);
#endif
    }
}
