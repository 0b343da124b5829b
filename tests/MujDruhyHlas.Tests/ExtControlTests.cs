/*
 * Tests control of the app by the external device type KeysSpecsExt. The "key" commands name
 * SharpHook KeyCode values: number-pad keys move the highlight (shown as "* " before an item) over
 * modes, themes, groups, items and keyboard keys, and Enter hits the highlighted one. The last two
 * tests cover a timer that moves the highlight by itself, and a USB special keyboard that is
 * picked in settings and then drives the same highlight through "usb" commands. The asserts check
 * where each press leaves the highlight, so the order of presses matters.
 */
namespace MujDruhyHlas.Tests;

public class ExtControlTests
{
    /// <summary>
    /// Passed to AppRun as a stored preference, so the external control is on from the first start.
    /// </summary>
    static readonly (string, string) ExtDev = ("ExtControlType", "KeysSpecsExt");

    [Fact]
    public void NumPad_LeavesWrite_MovesToSentences_HighlightAndHitSpeaks()
    {
        using var app = AppRun.WithDefaults(ExtDev);
        // Starting in the write screen, Subtract leaves it for the mode list; the asserted screens
        // then record where each NumPad4 press puts the highlight.
        app.Do("key VcNumPadSubtract");
        Assert.Contains("* #Words Slova", app.Do("key VcNumPad4"));
        app.Do("key VcNumPad4");
        Assert.Contains("* #0 Základní věty", app.Do("key VcNumPad4"));
        app.Do("key VcNumPadEnter");
        Assert.Contains("* #0 Pozdravy", app.Do("key VcNumPadEnter"));
        Assert.Contains("* #1 Potřeby", app.Do("key VcNumPad2"));
        app.Do("key VcNumPadEnter");
        Assert.Contains("* Mám žízeň", app.Do("key VcNumPad2"));
        // Hitting an item speaks its full text, which is longer than the label the highlight
        // shows.
        Assert.Contains("SPEAK: Mám žízeň, prosím o pití.", app.Do("key VcNumPadEnter"));
        app.Do("key VcNumPadEnter");
        app.Do("key VcNumPad2");
        app.Do("key VcNumPadAdd");
        app.Do("key VcNumPad2");
        Assert.Contains("* Mám hlad", app.Do("key VcNumPadEnter"));
        Assert.Contains("SPEAK: Mám hlad", app.Do("key VcNumPadEnter"));
    }

    [Fact]
    public void NumPad_InSentencesWithoutData_GoesBackToTheModes()
    {
        // No packs are stored here, so the sentences mode has no items to move over.
        using var app = new AppRun(null, ExtDev);
        app.Do("tap Intro");
        app.Do("tap Věty");
        Assert.DoesNotContain("ERROR", app.Do("key VcNumPad2"));
        // The highlight lands on "Obrázky", in the mode list.
        Assert.Contains("* Obrázky", app.Do("key VcNumPad6"));
    }

    [Fact]
    public void NumPad_InWrite_OwnLayout_WideKeysFromColumnOne_NoKeyInTheFirstCell()
    {
        // Builds one KeyboardGridKey element whose shown text and typed text are the same; a span
        // of 0 is used for every single-width key.
        static string Key(int row, int column, int span, string text) => $"<KeyboardGridKey><Position Row=\"{row}\" Column=\"{column}\" ColumnSpan=\"{span}\" /><Design BackColorHex=\"FFFFFFFF\" KeyType=\"Text\" TextShow=\"{text}\" Image=\"\" /><Action TextColorHex=\"FF000000\" KeyAction=\"Text\" TextOut=\"{text}\" /></KeyboardGridKey>";
        // Grid of 3 rows by 4 columns: row 1 has b, c and x in columns 2 to 4 and no key in column
        // 1, row 2 has d spanning columns 1 to 3 and f in column 4, and row 3 is g, h, i, j.
        var keys = Key(1, 2, 0, "b") + Key(1, 3, 0, "c") + Key(1, 4, 0, "x") + Key(2, 1, 3, "d") + Key(2, 4, 0, "f") + Key(3, 1, 0, "g") + Key(3, 2, 0, "h") + Key(3, 3, 0, "i") + Key(3, 4, 0, "j");
        string Layout(string prms) => $"<?xml version=\"1.0\" encoding=\"utf-8\"?><KeyboardLayout KbdType=\"Grid\" KbdVer=\"1\"><Layout Rows=\"3\" Columns=\"4\" Prms=\"{prms}\" /><Design BackColorHex=\"FF808080\" /><Keys>{keys}</Keys></KeyboardLayout>";
        var dir = Directory.CreateTempSubdirectory("mdh-").FullName;
        // Two layouts share the keys and differ only in Prms, one LowerCase Numeric and one
        // UpperCase, packed as the Vlastni write keyboard.
        AppRun.Pack(dir, "write/kbds", "Vlastni", ("KeyboardLayoutA.xml", Layout("LowerCase Numeric")), ("KeyboardLayoutB.xml", Layout("UpperCase")));
        // WriteKbdName names the zip, so the write screen opens with this layout.
        using var app = new AppRun(dir, ExtDev, ("WriteKbdName", "Vlastni.zip"));
        // The first printed row starts at b, because its first cell is empty.
        Assert.Contains("b | c | x", app.Do("tap Intro"));
        app.Do("key VcNumPad6");
        Assert.Contains("* h", app.Do("key VcNumPad2"));
        Assert.Contains("* b", app.Do("key VcNumPad8"));
        app.Do("key VcNumPad2");
        app.Do("key VcNumPad6");
        // Down, right and up end on d, the wide key that starts at column 1.
        Assert.Contains("* d", app.Do("key VcNumPad8"));
        // Hitting d types the text "d".
        Assert.Contains("text \"d\"", app.Do("key VcNumPadEnter"));
        app.Do("key VcNumPad2");
        Assert.DoesNotContain("ERROR", app.Do("key VcNumPad2"));
        Assert.DoesNotContain("ERROR", app.Do("key VcNumPadEnter"));
        // After two more downward moves and a hit cause no ERROR, NumPad6 lands on b, the first
        // key in row 1.
        Assert.Contains("* b", app.Do("key VcNumPad6"));
    }

    [Fact]
    public void NumPad_InWrite_MovesOverKeys_HitTypes_LeavingClearsEveryHighlight()
    {
        using var app = AppRun.WithDefaults(ExtDev);
        // Six right presses from the start leave the highlight on u in the default keyboard.
        for (int i = 0; i < 6; i++) app.Do("key VcNumPad6");
        Assert.Contains("| * u |", app.Output);
        // After Subtract leaves the write screen, the row holding "q | w" must have no "* " left
        // in it.
        Assert.DoesNotContain("* ", app.Do("key VcNumPadSubtract").Split('\n').Single(l => l.Contains("q | w")));
        app.Do("key VcNumPad6");
        // Coming back in with Enter puts the highlight on q.
        Assert.Contains("* q |", app.Do("key VcNumPadEnter"));
        Assert.Contains("| * a |", app.Do("key VcNumPad2"));
        Assert.Contains("text \"a\"", app.Do("key VcNumPadEnter"));
        for (int i = 0; i < 4; i++) app.Do("key VcNumPad2");
        for (int i = 0; i < 5; i++) app.Do("key VcNumPad6");
        Assert.Contains("| * ABC", app.Output);
        // Hitting the "ABC" key switches the printed row to capitals, "Q | W".
        Assert.Contains("* Q | W", app.Do("key VcNumPadEnter"));
    }

    [Fact]
    public void VirtualNext_MovesTheHighlightEverySecond()
    {
        // ExtControlVrtNextPeriod is 1 here, so the highlight should move once every second with
        // no key pressed.
        using var app = AppRun.WithDefaults(ExtDev, ("ExtControlVrtNextPeriod", "1"));
        // Returns the text between "* " and the next " |", or "" when no key is highlighted.
        static string Highlighted(string screen) => System.Text.RegularExpressions.Regex.Match(screen, @"\* (\S+) \|").Groups[1].Value;
        var first = Highlighted(app.Do("wait 2500"));
        Assert.NotEqual("", first);
        // The asserts need a highlight after 2.5 s, and a different one 2 s later.
        Assert.NotEqual(first, Highlighted(app.Do("wait 2000")));
    }

    [Fact]
    public void SpecialKeyboard_ScannedPickedEnabled_ItsKeysDrive_DisabledWhenLeft()
    {
        using var app = AppRun.WithDefaults(ExtDev);
        app.Do("tap Set");
        app.Do("tap Další");
        app.Do("tap Externí ovládací zařízení");
        // Scanning lists the device as fields joined by " / ", and the next tap picks it by its
        // first two fields.
        Assert.Contains("ExampleSoft / Special Keyboard / 1240 / 63 / XXX / 00", app.Do("tap Action"));
        app.Do("tap ExampleSoft / Special Keyboard");
        app.Do("tap Back");
        // Leaving settings prints "USB-DEVICE: command 2", and entering settings again prints
        // "command 1".
        Assert.Contains("USB-DEVICE: command 2", app.Do("back"));
        // The device's down and hit inputs move to a and type it, the same as the number-pad keys
        // do.
        app.Do("usb InDown");
        Assert.Contains("| * a |", app.Output);
        Assert.Contains("text \"a\"", app.Do("usb InHit"));
        Assert.Contains("USB-DEVICE: command 1", app.Do("tap Set"));
    }
}
