/*
 * Returns the Android secure ID of the device, which activation uses as the machine code.
 */
using Android.Provider;

namespace XUtils.Security;

internal class SecurityUtilsAnd {
    public static string GetMachineCode() {
        return Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId)!;
    }
}
