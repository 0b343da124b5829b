/*
 * A text span drawn underlined in blue that opens its Url with Launcher.OpenAsync when tapped.
 */
using System.Runtime;

namespace XUtils.Controls; 

public class HyperlinkSpan : Span
{
    public static readonly BindableProperty UrlProperty =
        BindableProperty.Create(
            nameof(Url),
            typeof(string),
            typeof(HyperlinkSpan));

    public string Url
    {
        get => (string)GetValue(UrlProperty);
        set => SetValue(UrlProperty, value);
    }

    public HyperlinkSpan()
    {
        TextDecorations = TextDecorations.Underline;
        TextColor = Colors.Blue;
        // The command reads Url when it is tapped, so a Url set or bound after construction is the
        // one that opens.
        GestureRecognizers.Add(
            new TapGestureRecognizer
            {
                Command = new Command(async () => await Launcher.OpenAsync(Url))
            });
    }
}
