#if ANDROID
using AppAndroid = Android.App;
#endif

namespace XUtils.XPlatform;
using System.Reflection.PortableExecutable;
using System.Security.Policy;
using XUtils.Attributes;
using XUtils.Controls;
using XUtils.Platform;

internal class PlatformWinUtils
{
    public enum EnAppSize
    {
        [Description(Name = "(Nenastaveno)")]None,
        [Description(Name = "Velikost 1024x576 bodů")]Res1024x576,
        [Description(Name = "Velikost 1280x720 bodů (HD)")]Res1280x720,
        [Description(Name = "Velikost 1366x768 bodů (HD Ready)")]Res1366x768,
        [Description(Name = "Velikost 1600x900 bodů (HD+)")]Res1600x900,
        [Description(Name = "Velikost 1920x1080 bodů (Full HD)")]Res1920x1080,
        [Description(Name = "Velikost 2048x1152 bodů")]Res2048x1152,
        [Description(Name = "Velikost 2560x1440 bodů (QHD)")]Res2560x1440,
        [Description(Name = "Velikost 2880x1620 bodů")]Res2880x1620,
        [Description(Name = "Velikost 3200x1800 bodů (QHD+)")]Res3200x1800,
        [Description(Name = "Velikost 3840x2160 bodů (4K UHD)")]Res3840x2160,
    }

    public static void AppSizeSave(EnAppSize appSize)
    {
        Preferences.Default.Set("AppSize", appSize.ToString());
    }

    public static PlatformWinUtils.EnAppSize AppSizeLoad()
    {
        EnAppSize result = EnAppSize.None;
        string enumName = Preferences.Default.Get("AppSize", EnAppSize.None.ToString());
        try
        {
            result = Enum.Parse<EnAppSize>(enumName);
        }
        catch
        {
            result = EnAppSize.None;
        }
        return result;
    }

    public static bool AppSizeSet(Window window, PlatformWinUtils.EnAppSize appSize)
    {
        if (appSize == EnAppSize.None)
            return false;
        try
        {
            var regexSize = new System.Text.RegularExpressions.Regex(@"Res(?<appWidth>\d+)x(?<appHeight>\d+)");
            var match = regexSize.Match(appSize.ToString());
            int appWidth = int.Parse(match.Groups[nameof(appWidth)].Value);
            int appHeight = int.Parse(match.Groups[nameof(appHeight)].Value);
            window.Width = appWidth;
            window.Height = appHeight;
        }
        catch
        {
            return false;
        }
        return true;
    }

    public delegate void DelAppSizeSelect(EnAppSize enAppSize);
    public static async Task AppSizeSelect(DelAppSizeSelect delAppSizeSelect, bool infoYes = true)
    {
        CtrlInCPSelectItem ctrlSelectItem = new CtrlInCPSelectItem(new DataInOutUni01()
        {
            Text = $"Výběr velikosti aplikace na obrazovce",
            ItemsToSelect = EnAppSize.None,
            OnSelect = async (data) =>
            {
                if (data.ItemSelected != null)
                {
                    delAppSizeSelect?.Invoke((EnAppSize)data.ItemSelected);
                    if (infoYes) await Application.Current.MainPage.DisplayAlert("Změna velikosti aplikace", "Po změně velikosti je potřeba aplikaci ukončit a opět spustit!", "Ano");
                }
                data.OnSelect = null;
            }
        });
        await Application.Current.MainPage.Navigation.PushModalAsync(ctrlSelectItem);
    }
}
