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
        return new Window(new AppShell());
    }
}
