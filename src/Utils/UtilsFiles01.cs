/*
 * Parses item strings in which display text is followed by bracketed parameters such as
 * "[Key=Value]", and turns them into display text, labels and images. GetTextAndPrms splits the
 * text from the parameters, and regexPairItemEqualItem yields the key/value pairs that each helper
 * scans for its own keys. Images come through UtilsFilesData, so a target must be opened there
 * first. The class also splits "#key value" lines and reads "[name value]" parameters.
 */
using Microsoft.Maui.Graphics.Converters;
using System.IO.Compression;
using System.Text.RegularExpressions;
using XUtils.Xml;

namespace Utils;

/// <summary>
/// Asistentní podprogramy pro práci se soubory. Různé konverze, načítání atd.
/// </summary>
internal class UtilsFiles01
{
    /// <summary>
    /// Returns the text after the first space, so "#Title My show" gives "My show". With no space,
    /// IndexOf gives -1 and the whole line comes back.
    /// </summary>
    public static string GetOnlyValue(string line)
    {
        return line.Substring(line.IndexOf(' ') + 1);
    }

    /// <summary>
    /// Odstraní # z prvního tokenu a vrátí je oba v n-tici. Pro řádek '#key value' vrací key a value, pro řádek začínající # bez hodnoty (key, null), jinak (null,null) 
    /// </summary>
    /// <param name="strKeyValue"></param>
    /// <returns></returns>
    public static (string? key, string? value) GetHashKeySpaceValue(string strKeyValue)
    {
        // A match needs '#', a non-blank key, one whitespace character, then a value that may run
        // across line breaks.
        Match m = regexHashItemSpaceItem.Match(strKeyValue);
        if (m.Success) return (m.Groups["key"].Value, m.Groups["value"].Value);
        // "#end\n" gives ("end", null), because Trim strips '#' and newlines from both ends.
        if (strKeyValue.StartsWith("#")) return (strKeyValue.Trim(['#', '\n']), null);
        return (null, null);
    }

    /// <summary>
    /// "[Size 12]" with prm "Size" gives "12". Any bracket whose name starts with prm matches, and
    /// the result is null if no space comes before the next ']'.
    /// </summary>
    public static string? GetPrmByName(string str, string prm)
    {
        int start = str.IndexOf("[" + prm);

        if (start == -1) return null;

        int mezera = str.IndexOf(" ", start + 1);
        int konec = str.IndexOf("]", start + 1);

        if (mezera == -1 || konec == -1 || mezera > konec) return null;

        return str.Substring(mezera + 1, konec - mezera - 1);
    }

    public static string? FileNameToNiceText(string fileName, string? lang = null)
    {
        // A blank name gives the placeholder text even when lang is set.
        if (string.IsNullOrWhiteSpace(fileName)) return "(nezadáno)";

        (string text, string? prms) = GetTextAndPrms(fileName);

        string? ver = null;
        string? pub = null;
        string? loc = null;

        if (prms is not null)
        {
            foreach (Match m in UtilsFiles01.regexPairItemEqualItem.Matches(prms))
            {
                switch (m.Groups["key"].Value)
                {
                    case "Ver":
                        ver = m.Groups["value"].Value;
                        break;
                    case "Pub":
                        pub = m.Groups["value"].Value;
                        break;
                    case "Lng":
                        loc = m.Groups["value"].Value;
                        break;
                }
            }
        }

        // When lang is given, only names whose Lng equals it exactly pass, so names without Lng
        // are dropped. "Song [Ver=2][Lng=cs]" with lang "cs" gives "Název: Song / Vydavatel: -----
        // / Verze: 2 / Jazyk: cs".
        if (lang != null && loc != lang) return null;

        return $"Název: {text} / Vydavatel: {(pub == null ? "-----" : pub)} / Verze: {(ver == null ? "-----" : ver)}" + (loc == null ? "" : $" / Jazyk: {loc}");
    }

    /// <summary>
    /// Splits at the first '[': "Song [Ver=2]" gives ("Song", "[Ver=2]"), and text without '['
    /// gives (trimmed text, null).
    /// </summary>
    public static (string, string?) GetTextAndPrms(string text)
    {
        int start = text.IndexOf('[');

        if (start < 0) return (text.Trim(), null);

        return (text.Substring(0, start).Trim(), text.Substring(start).Trim());
    }

    /// <summary>
    /// Returns the label together with the plain text stripped of parameters.
    /// </summary>
    public static (Microsoft.Maui.Controls.Label, string) CreateLabel(string textAndPrms, int fontSize, int number = 0)
    {
        (string text, string? prms) = GetTextAndPrms(textAndPrms);

        Microsoft.Maui.Graphics.Color foreColor = Microsoft.Maui.Graphics.Colors.Black;

        if (!string.IsNullOrWhiteSpace(prms))
        {
            foreach (Match m in UtilsFiles01.regexPairItemEqualItem.Matches(prms))
            {
                // The last ForeColor pair wins. Its value is parsed by the shared
                // ColorTypeConverter.
                if (m.Groups["key"].Value == "ForeColor") foreColor = (Microsoft.Maui.Graphics.Color)colorConverter.ConvertFromInvariantString(m.Groups["value"].Value);
            }
        }

        Microsoft.Maui.Controls.Label lbl = new()
        {
            FontSize = fontSize,
            MaxLines = 1,
            HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center,
        };

        lbl.FormattedText = new Microsoft.Maui.Controls.FormattedString();

        // Only a positive number adds a gray prefix span; number 3 shows "[3] " before the bold
        // text.
        if (number > 0)
        {
            lbl.FormattedText.Spans.Add(new Microsoft.Maui.Controls.Span() { Text = "[" + number.ToString() + "] ", TextColor = Microsoft.Maui.Graphics.Colors.Gray });
        }

        lbl.FormattedText.Spans.Add(new Microsoft.Maui.Controls.Span()
        {
            FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold,
            TextColor = foreColor,
            Text = text
        });

        return (lbl, text);
    }

    /// <summary>
    /// The text part is a file name relative to imgPath. The result is null when UtilsFilesData
    /// cannot supply the image.
    /// </summary>
    public static Microsoft.Maui.Controls.Image? CreateImage(string imgPath, string textAndPrms, int height = 0)
    {
        (string text, string? prms) = GetTextAndPrms(textAndPrms);

        Microsoft.Maui.Graphics.Color backColor = Microsoft.Maui.Graphics.Colors.Transparent;

        if (!string.IsNullOrWhiteSpace(prms))
        {
            foreach (Match m in UtilsFiles01.regexPairItemEqualItem.Matches(prms))
            {
                if (m.Groups["key"].Value == "BackColor") backColor = (Microsoft.Maui.Graphics.Color)colorConverter.ConvertFromInvariantString(m.Groups["value"].Value);
            }
        }

        Microsoft.Maui.Controls.Image? img;

        img = UtilsFilesData.TargetReadImage(Path.Combine(imgPath, text));

        if (img == null) return null;

        img.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
        img.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;

        // A height of 0 leaves HeightRequest unset. BackColor defaults to transparent.
        if (height > 0) img.HeightRequest = height;
        img.BackgroundColor = backColor;

        return img;
    }

    public static Regex regexHashItemSpaceItem = new Regex(@"[#](?<key>\S+)[\s](?<value>[\S\s]+)");
    /// <summary>
    /// Matches "[Key=Value]", where the key cannot contain '=' and the value cannot contain ']'.
    /// </summary>
    public static Regex regexPairItemEqualItem = new Regex(@"[\[](?<key>[^=]+)[=](?<value>[^\]]+)[\]]");
    /// <summary>
    /// "10,20-110,80" yields left 10, top 20, right 110 and bottom 80.
    /// </summary>
    public static Regex regexRectAndText = new Regex(@"(?<left>[0-9]+)[,](?<top>[0-9]+)[-](?<right>[0-9]+)[,](?<bottom>[0-9]+)");

    public static ColorTypeConverter colorConverter = new ColorTypeConverter();
}
