namespace MujDruhyHlas;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        // The global keyboard hook runs for the whole life of the app.
        _ = AppThis.Global.GlobalStatic.hook.RunAsync();

        return builder.Build();
    }
}
