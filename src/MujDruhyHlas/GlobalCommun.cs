using static AppThis.Global.GlobalConsts;

namespace MujDruhyHlas;

internal class GlobalCommun {
    /// <summary>
    /// Subscribers receive external-control actions through the static OnExtControl, which is null
    /// until one is attached.
    /// </summary>
    public delegate void DelExtControl(EnExtControl action);
    public static DelExtControl? OnExtControl;

    public static async Task ExtDevEnable() {     
    }

    public static async Task ExtDevDisable() {
    }
}
