namespace MujDruhyHlas;

public partial class App : Application
{
    public App()
    {
        // Loads the merged style dictionaries declared in App.xaml.
        InitializeComponent();
    }

    /// <summary>
    /// Every window gets a new AppShell, which hosts MainPage as its only route.
    /// </summary>
    protected override Window CreateWindow(IActivationState? activationState)
    {
        var window = new Window(new AppShell());
        // The keyboard handlers act only while the app's window is the active one.
        window.Activated += (s, e) => AppThis.Global.GlobalStatic.AppActive = true;
        window.Deactivated += (s, e) => AppThis.Global.GlobalStatic.AppActive = false;
        window.Destroying += (s, e) => AppThis.Global.GlobalStatic.AppClose();
        return window;
    }
}
