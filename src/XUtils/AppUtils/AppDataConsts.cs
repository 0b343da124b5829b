namespace XUtils.AppUtils;

/// <summary>
/// State of the app's start: First (nothing done yet), Intro (the intro screen shows), Run.
/// </summary>
internal class AppDataConsts
{
    public enum EnAppInitState { First, Intro, Run }

    public static EnAppInitState AppInitState { get; set; } = EnAppInitState.First;
}
