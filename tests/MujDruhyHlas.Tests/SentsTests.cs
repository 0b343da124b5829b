/*
 * Tests the sentences mode: tapping an item speaks it, with an overlay to stop the reading, and
 * Next, Prev and List move through groups and themes. AppGoTo items jump to a group without
 * speaking. Packs that are broken or point to missing places must leave the app where it was and
 * show each alert or hint only once.
 */
namespace MujDruhyHlas.Tests;

public class SentsTests
{
    [Fact]
    public void TapSentence_SpeaksIt_OverlayStopsIt()
    {
        using var app = AppRun.WithDefaults();
        Assert.Contains("#List Základní / Pozdr", app.Do("tap Věty"));
        var screen = app.Do("tap Dobrý den");
        Assert.Contains("SPEAK: Dobrý den, jak se máte?", screen);
        Assert.Contains("!!! Zastavit čtení !!!", screen);
        Assert.Contains("SPEAK-STOP", app.Do("tap Zastavit čtení"));
        // Stopping closes the overlay, so the last printed screen no longer has it.
        Assert.DoesNotContain("!!! Zastavit čtení !!!", app.Output);
    }

    [Fact]
    public void Browsing_NextPrevListAndThemes()
    {
        using var app = AppRun.WithDefaults();
        // Prev is disabled on the first group; after one Next, Next is disabled, so this theme has
        // two groups.
        Assert.Contains("#Prev ‹ ‹ ‹ (disabled)", app.Do("tap Věty"));
        var screen = app.Do("tap Next");
        Assert.Contains("#List Základní / Potř", screen);
        Assert.Contains("#Next › › › (disabled)", screen);
        Assert.Contains("#1 Potřeby", app.Do("tap List"));
        Assert.Contains("Mám hlad", app.Do("tap Potřeby"));
        Assert.Contains("#0 Základní věty", app.Do("tap Věty"));
        Assert.Contains("#1 Potřeby", app.Do("tap Základní věty"));
    }

    [Fact]
    public void AppGoTo_JumpsToTheGroup()
    {
        using var app = AppRun.WithDefaults();
        app.Do("tap Věty");
        var screen = app.Do("tap Chci něco");
        Assert.Contains("#List Základní / Potř", screen);
        // An AppGoTo item only moves; it prints no SPEAK.
        Assert.DoesNotContain("SPEAK", screen);
    }

    [Fact]
    public void AppGoTo_UnknownThemeOrGroup_StaysWhereItWas()
    {
        var dir = Directory.CreateTempSubdirectory("mdh-").FullName;
        // Nikam names a theme that does not exist, and Jinam a group that does not exist; both
        // should leave the view on M / J.
        AppRun.Pack(dir, "sents", "Moje", ("Main.txt", "#THEME Moje;M\n#FILE S.txt\n"),
            ("S.txt", "#GROUP Jedna;J\nNikam;;AppGoTo[Theme Nic][Group Jedna]\nJinam;;AppGoTo[Theme Moje][Group Nic]\n"));
        using var app = new AppRun(dir);
        app.Do("tap Intro");
        app.Do("tap Věty");
        foreach (var item in new[] { "Nikam", "Jinam" })
        {
            var screen = app.Do("tap " + item);
            Assert.DoesNotContain("ERROR", screen);
            Assert.Contains("#List M / J", screen);
        }
    }

    [Fact]
    public void BrokenPack_AlertedOnce_OtherPackStillLoads_NoPackShowsHintOnce()
    {
        var dir = Directory.CreateTempSubdirectory("mdh-").FullName;
        using (var empty = new AppRun(dir))
        {
            empty.Do("tap Intro");
            empty.Do("tap Věty");
            // Even after Věty is tapped twice, the no-data hint appears on only one line.
            Assert.Single(empty.Do("tap Věty").Split('\n'), line => line.Contains("Nejsou dostupné žádné 'Věty'!"));
        }
        // This pack has no Main.txt, only a group file, so loading it fails.
        AppRun.Pack(dir, "sents", "Rozbite", ("Skupina.txt", "#GROUP A\nAhoj\n"));
        // The label carries a [ForeColor=Red] attribute, but it is still tapped by its plain text
        // "Ahoj".
        AppRun.Pack(dir, "sents", "Dobre", ("Main.txt", "#THEME Moje;M\n#FILE S.txt\n"), ("S.txt", "#GROUP Jedna;J\nAhoj[ForeColor=Red];Ahoj všichni\n"));
        using var app = new AppRun(dir);
        app.Do("tap Intro");
        // The wait lets loading finish, and the alert for the broken pack must appear exactly
        // once.
        Assert.Single(app.Do("wait 2500").Split('\n'), line => line.StartsWith("ALERT: !!! Načítání dat !!! / Chyba při načítání dat / souboru vět: 'Rozbite.zip'"));
        app.Do("tap Věty");
        Assert.Contains("#List M / J", app.Do("answer OK"));
        Assert.Contains("SPEAK: Ahoj všichni", app.Do("tap Ahoj"));
    }
}
