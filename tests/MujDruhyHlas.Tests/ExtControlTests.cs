namespace MujDruhyHlas.Tests;

public class ExtControlTests
{
    static readonly (string, string) ExtDev = ("ExtControlType", "KeysSpecsExt");

    [Fact]
    public void NumPad_LeavesWrite_MovesToSentences_HighlightAndHitSpeaks()
    {
        using var app = AppRun.WithDefaults(ExtDev);
        app.Do("key VcNumPadSubtract");
        Assert.Contains("* #Words Slova", app.Do("key VcNumPad4"));
        app.Do("key VcNumPad4");
        Assert.Contains("* #0 Základní věty", app.Do("key VcNumPad4"));
        app.Do("key VcNumPadEnter");
        Assert.Contains("* #0 Pozdravy", app.Do("key VcNumPadEnter"));
        Assert.Contains("* #1 Potřeby", app.Do("key VcNumPad2"));
        app.Do("key VcNumPadEnter");
        Assert.Contains("* Mám žízeň", app.Do("key VcNumPad2"));
        Assert.Contains("SPEAK: Mám žízeň, prosím o pití.", app.Do("key VcNumPadEnter"));
    }

    [Fact]
    public void NumPad_InWrite_MovesOverKeys_HitTypes_LeavingClearsEveryHighlight()
    {
        using var app = AppRun.WithDefaults(ExtDev);
        for (int i = 0; i < 6; i++) app.Do("key VcNumPad6");
        Assert.Contains("| * u |", app.Output);
        Assert.DoesNotContain("* ", app.Do("key VcNumPadSubtract").Split('\n').Single(l => l.Contains("q | w")));
        app.Do("key VcNumPad6");
        Assert.Contains("* q |", app.Do("key VcNumPadEnter"));
        Assert.Contains("| * a |", app.Do("key VcNumPad2"));
        Assert.Contains("text \"a\"", app.Do("key VcNumPadEnter"));
        for (int i = 0; i < 4; i++) app.Do("key VcNumPad2");
        for (int i = 0; i < 5; i++) app.Do("key VcNumPad6");
        Assert.Contains("| * ABC", app.Output);
        Assert.Contains("* Q | W", app.Do("key VcNumPadEnter"));
    }

    [Fact]
    public void VirtualNext_MovesTheHighlightEverySecond()
    {
        using var app = AppRun.WithDefaults(ExtDev, ("ExtControlVrtNextPeriod", "1"));
        static string Highlighted(string screen) => System.Text.RegularExpressions.Regex.Match(screen, @"\* (\S+) \|").Groups[1].Value;
        var first = Highlighted(app.Do("wait 2500"));
        Assert.NotEqual("", first);
        Assert.NotEqual(first, Highlighted(app.Do("wait 2000")));
    }

    [Fact]
    public void SpecialKeyboard_ScannedPickedEnabled_ItsKeysDrive_DisabledWhenLeft()
    {
        using var app = AppRun.WithDefaults(ExtDev);
        app.Do("tap Set");
        app.Do("tap Další");
        app.Do("tap Externí ovládací zařízení");
        Assert.Contains("ExampleSoft / Special Keyboard / 1240 / 63 / XXX / 00", app.Do("tap Action"));
        app.Do("tap ExampleSoft / Special Keyboard");
        app.Do("tap Back");
        Assert.Contains("USB-DEVICE: command 2", app.Do("back"));
        app.Do("usb InDown");
        Assert.Contains("| * a |", app.Output);
        Assert.Contains("text \"a\"", app.Do("usb InHit"));
        Assert.Contains("USB-DEVICE: command 1", app.Do("tap Set"));
    }
}
