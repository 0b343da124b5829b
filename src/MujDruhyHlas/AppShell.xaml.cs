/*
 * Application shell; its constructor only loads the declared XAML layout.
 */
namespace MujDruhyHlas;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
