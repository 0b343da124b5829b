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
}
