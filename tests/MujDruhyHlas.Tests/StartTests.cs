/*
 * Drives the app through AppRun to check start-up: the intro shows first, a tap replaces it with
 * every mode header enabled and the writing mode selected, and an intro timeout that fires after
 * an early tap leaves the chosen screen alone.
 */
namespace MujDruhyHlas.Tests;

public class StartTests
{
    [Fact]
    public void Start_IntroThenTap_RunsWithModeHeadersAndStartMode()
    {
        using var app = new AppRun();
        Assert.Contains("V01.15.000", app.Output);
        var screen = app.Do("tap Intro");
        Assert.DoesNotContain("V01.15.000", screen);
        foreach (var mode in new[] { "Věty", "Obrázky", "Slova", "Psaní", "Gesta", "Kresba" })
            Assert.Contains(mode, screen);
        Assert.DoesNotContain("(disabled)", screen);
        Assert.Contains("GraphicsView gvWriteText", screen);
        Assert.Contains("* #Write Psaní", screen);
    }

    [Fact]
    public void IntroTimeout_AfterAnEarlyTap_DoesNotRestartTheApp()
    {
        var dir = Directory.CreateTempSubdirectory("mdh-").FullName;
        using (var timeout = new AppRun(dir, ("AppIntroTimeOut", "True"), ("AppSpeakIntro", "False")))
        {
            Assert.Contains("V01.15.000", timeout.Output);
            // After 5500 ms the timeout alone has removed the intro, with no tap.
            Assert.DoesNotContain("V01.15.000", timeout.Do("wait 5500"));
        }
        AppRun.Pack(dir, "sents", "Vety", ("Main.txt", "#THEME Moje;M\n#FILE S.txt\n"), ("S.txt", "#GROUP Jedna;J\nAhoj\n"));
        using var app = new AppRun(dir);
        app.Do("tap Intro");
        app.Do("tap Věty");
        Assert.Contains("#0 Jedna", app.Do("tap List"));
        // Past the timeout, the opened Věty list must still be shown.
        Assert.Contains("#0 Jedna", app.Do("wait 5500"));
    }
}
