/*
 * Tests the pictures and words modes. Taps on whole images, on points inside an image, and swipes
 * check what is spoken and which group is shown, as "#List theme / group [n/count]". Broken
 * picture packs are alerted while the valid one still loads, and words cells speak their own text.
 */
namespace MujDruhyHlas.Tests;

public class PictsWordsTests
{
    [Fact]
    public void Pictures_TapSpeaks_AreaSpeaksItsText_NoneCellSpeaks()
    {
        using var app = AppRun.WithDefaults();
        Assert.Contains("#List Obr / Jídlo [1/4]", app.Do("tap Obrázky"));
        Assert.Contains("SPEAK: Mám hlad", app.Do("tap image:1"));
        // A tap with @x,y hits an area inside the image; the points 20,20 and 80,80 speak their
        // areas' texts.
        Assert.Contains("SPEAK: Chci polévku", app.Do("tap image:1 @20,20"));
        Assert.Contains("SPEAK: Chci dezert", app.Do("tap image:1 @80,80"));
        // The point 80,20 is in no area, so the image's own text is spoken.
        Assert.Contains("SPEAK: Mám hlad", app.Do("tap image:1 @80,20"));
        // A left swipe moves to the next group.
        Assert.Contains("#List Obr / Pití [2/4]", app.Do("swipe image:1 left"));
        var screen = app.Do("tap image:3");
        Assert.Contains("SPEAK: Chci džus", screen);
        // Tapping image 3 speaks and also moves the view to group 3.
        Assert.Contains("#List Obr / Pocity [3/4]", screen);
        Assert.Contains("SPEAK: Bolí mě to", app.Do("tap image:4"));
    }

    [Fact]
    public void Pictures_BackFromSettings_ShowsTheCurrentGroup()
    {
        using var app = AppRun.WithDefaults();
        app.Do("tap Obrázky");
        app.Do("tap Set");
        var screen = app.Do("back");
        Assert.Contains("#List Obr / Jídlo [1/4]", screen);
        Assert.Contains("[image:1]", screen);
    }

    [Fact]
    public void Pictures_UnknownType_Alerted_OtherPackListed()
    {
        var dir = Directory.CreateTempSubdirectory("mdh-").FullName;
        // The unknown #TYPE KRUH makes this pack fail to load; the other pack is a valid 1x1
        // MATRIX.
        AppRun.Pack(dir, "picts", "Spatne", ("Main.txt", "#THEME Špatné\n#FILE G.txt\n"), ("G.txt", "#GROUP G\n#TYPE KRUH\nNONE;Nic\n"));
        AppRun.Pack(dir, "picts", "Dobre", ("Main.txt", "#THEME Dobré;D\n#FILE G.txt\n"), ("G.txt", "#GROUP Skupina;S\n#TYPE MATRIX\n#ROWS 1\n#COLS 1\nNONE;Ahoj\n"));
        using var app = new AppRun(dir);
        app.Do("tap Intro");
        Assert.Contains("ALERT: !!! Načítání dat !!! / Chyba při načítání dat / souboru obrázků: 'Spatne.zip'", app.Do("tap Obrázky"));
        // Once the alert is answered, the list uses the short names given after ';' in #THEME and
        // #GROUP.
        Assert.Contains("#List D / S", app.Do("answer OK"));
        Assert.Contains("SPEAK: Ahoj", app.Do("tap image:1"));
    }

    [Fact]
    public void Words_CellSpeaksItsTextOrLabel()
    {
        using var app = AppRun.WithDefaults();
        Assert.Contains("#List Slova / Kdo co dělá", app.Do("tap Slova"));
        // The spoken text is lower case, unlike the label that was tapped.
        Assert.Contains("SPEAK: maminka", app.Do("tap Maminka"));
        Assert.Contains("SPEAK: jde", app.Do("tap jde"));
        Assert.Contains("SPEAK: vodu", app.Do("tap image:1"));
    }
}
