namespace XUtils.Others;

/// <summary>
/// A delay that Stop ends early; it then returns normally.
/// </summary>
public class TaskWaitUtils
{
    static CancellationTokenSource? cts;

    public static async Task Delay(TimeSpan time)
    {
        var tokenSource = cts = new CancellationTokenSource();
        try
        {
            await Task.Delay(time, tokenSource.Token);
        }
        catch (TaskCanceledException) { }
    }

    public static void Stop()
    {
        cts?.Cancel();
    }
}
