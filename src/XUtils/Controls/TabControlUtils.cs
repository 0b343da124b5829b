using XUtils.Others;

namespace XUtils.Controls;

/// <summary>
/// Tabs of a page: Headers holds "Caption|Id" entries. Init puts one header button per entry into
/// the header host; a tap on one shows the page's container (a layout) whose ClassId is that Id
/// and hides the other tabs' containers. The first tab shows at the start.
/// </summary>
public class TabControlUtils
{
    public string[] Headers { get; set; } = Array.Empty<string>();

    List<Layout> containers = new();
    List<Button> buttons = new();

    public void Init(Page page, Layout headerHost)
    {
        var ids = Headers.Select(h => h.Split('|')[1]).ToList();
        containers = VisualTreeUtils01.FindVisualChildren<Layout>(page, page).Where(l => ids.Contains(l.ClassId)).ToList();
        headerHost.Clear();
        buttons.Clear();
        foreach (var header in Headers)
        {
            var parts = header.Split('|');
            var button = new Button { Text = parts[0], ClassId = parts[1], Style = (Style)Application.Current!.Resources["StyleCtrlsButton"] };
            button.Clicked += (s, e) => Show(((Button)s!).ClassId);
            buttons.Add(button);
            headerHost.Add(button);
        }
        Show(ids[0]);
    }

    public void Show(string id)
    {
        foreach (var container in containers) container.IsVisible = container.ClassId == id;
        foreach (var button in buttons) button.BackgroundColor = button.ClassId == id ? Color.FromRgb(180, 180, 250) : Colors.LightGray;
    }
}
