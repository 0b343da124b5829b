/*
 * Tests the gestures and drawing screens by sending drag, tap and hold commands to gvDraw. The
 * host prints each drawn element (image, fill-rect, path) with its position and size, and the
 * asserts check those printed lines. Gesture tests check where the gesture blocks are drawn and
 * which drags speak a gesture; drawing tests check strokes, colours and clearing.
 */
namespace MujDruhyHlas.Tests;

/// <summary>
/// The host decodes the pack's picture as a platform does (500 x 400 here), and draws the view at
/// 1000 x 400: the picture is fitted at scale 1 from x 250, so matrix cell A1 (centre 50,50) is at
/// 300,50 on the screen.
/// </summary>
public class GestsDrawTests
{
    [Fact]
    public void Gestures_BlocksAtCellCentres_DragThroughAGestureSpeaksIt()
    {
        using var app = AppRun.WithDefaults();
        var screen = app.Do("tap Gesta");
        Assert.Contains("image 250,0 500x400", screen);
        // A block 82x80 at 259,10 has its centre at 300,50, which is cell A1; the block at 659,310
        // has its centre at 700,350.
        Assert.Contains("fill-rect #A0AAAAAA 259,10 82x80", screen);
        Assert.Contains("fill-rect #A0AAAAAA 659,310 82x80", screen);
        Assert.Contains("SPEAK: Jedu do centra", app.Do("drag gvDraw 300,50 400,50 500,50"));
        // This drag runs over block centres too, but the host prints no SPEAK for it.
        Assert.DoesNotContain("SPEAK", app.Do("drag gvDraw 500,50 500,150 300,150"));
        Assert.Contains("SPEAK: Jdu k lékaři", app.Do("drag gvDraw 700,350 600,350"));
        // Tapping Gesta again prints the theme list, where the bundled pack shows as "#0 Metro".
        Assert.Contains("#0 Metro", app.Do("tap Gesta"));
    }

    [Fact]
    public void Gestures_RelativePack_BlockSizesInPercentOfThePicture()
    {
        var dir = Directory.CreateTempSubdirectory("mdh-").FullName;
        // Pack in relative mode: positions and block sizes are percentages of the picture.
        AppRun.Pack(dir, "gests", "Rel", ("Main.txt", "#THEME Rel;Rel\n#FILE Gestures.txt\n"),
            ("Gestures.txt", "#PICTURE metro.png\n#RESOLUTION RELATIVE\n#BLOCKSIZEX 10\n#BLOCKSIZEY 10\nX10Y12.5,X30Y12.5 Jedu\n"));
        var name = "Metro Typ A [Pub=ExampleSoft][Ver=V01.00.000][Lng=CZ]";
        // The pack has no picture of its own, so metro.png is copied in from the bundled Metro zip
        // under Raw/FilesExt/gests, into the entry Rel/metro.png.
        using (var bundled = System.IO.Compression.ZipFile.OpenRead(Path.Combine(AppContext.BaseDirectory, "Raw", "FilesExt", "gests", name + ".zip")))
        using (var zip = System.IO.Compression.ZipFile.Open(Path.Combine(dir, "external", "Documents", "Data", "tasks", "gests", "Rel.zip"), System.IO.Compression.ZipArchiveMode.Update))
        using (var png = zip.CreateEntry("Rel/metro.png").Open())
            bundled.GetEntry(name + "/metro.png")!.Open().CopyTo(png);
        using var app = new AppRun(dir);
        app.Do("tap Intro");
        var screen = app.Do("tap Gesta");
        // On the 500x400 picture drawn from x 250, X10Y12.5 is at 300,50; 10 percent reaches 50 to
        // each side in x and 40 in y, giving a block from 250,10 of size 100x80.
        Assert.Contains("fill-rect #A0AAAAAA 250,10 100x80", screen);
        // X30 gives a centre x of 250+150=400, so this block starts at 350.
        Assert.Contains("fill-rect #A0AAAAAA 350,10 100x80", screen);
        Assert.Contains("SPEAK: Jedu", app.Do("drag gvDraw 300,50 400,50"));
    }

    [Fact]
    public void Gestures_DragOffTheBlocksPans_ZeroResets()
    {
        using var app = AppRun.WithDefaults();
        app.Do("tap Gesta");
        // A drag that starts off every block pans the picture by its own offset of 50,50, moving
        // it from 250,0 to 300,50.
        Assert.Contains("image 300,50 500x400", app.Do("drag gvDraw 100,100 150,150"));
        Assert.Contains("image 250,0 500x400", app.Do("tap Zero"));
    }

    [Fact]
    public void Draw_StrokesInColours_ClearLastAndClearAll()
    {
        using var app = AppRun.WithDefaults();
        app.Do("tap Kresba");
        app.Do("drag gvDraw 10,10 20,20 30,30");
        app.Do("tap Color0");
        var screen = app.Do("drag gvDraw 50,50 60,60");
        // The first stroke, drawn before any colour is chosen, has 3 points in #000000; after
        // Color0 the second stroke has 2 points in #FF0000.
        Assert.Contains("path #000000 points=3", screen);
        Assert.Contains("path #FF0000 points=2", screen);
        // A hold adds no stroke, so there are still 2 paths.
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(app.Do("hold gvDraw 10"), "path ").Count);
        screen = app.Do("tap ClearLast");
        // ClearLast removes only the newest stroke, the red one.
        Assert.Contains("path #000000", screen);
        Assert.DoesNotContain("#FF0000", screen);
        Assert.DoesNotContain("path", app.Do("tap ClearAll"));
    }
}
