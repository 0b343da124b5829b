/*
 * Exercises the writing mode through AppRun: on-screen keys, cursor keys, long-press selection,
 * layout switching, a PC keyboard, and keyboard and abbreviation packs. Each test types, then
 * checks the drawn text line or the SPEAK and CLIPBOARD lines that actions print.
 */
namespace MujDruhyHlas.Tests;

public class WriteTests
{
    [Fact]
    public void OnScreenKeys_TypeSpeakAndCopy()
    {
        using var app = AppRun.WithDefaults();
        foreach (var key in new[] { "⇧", "a", "h", "o", "j", "mezera", "m", "d", "h", "x" }) app.Do("tap " + key);
        Assert.Contains("text \"Ahoj mdhx\"", app.Output);
        Assert.Contains("text \"Ahoj mdh\"", app.Do("tap ⌫"));
        // ⇧ capitalised only the next letter; after ⌫ drops x, Zkr swaps mdh before the cursor for
        // its expansion.
        Assert.Contains("text \"Ahoj Můj druhý hlas\"", app.Do("tap Zkr"));
        Assert.Contains("SPEAK: Ahoj Můj druhý hlas", app.Do("tap Mluv"));
        Assert.Contains("CLIPBOARD: Ahoj Můj druhý hlas", app.Do("tap Schr"));
    }

    [Fact]
    public void CursorKeys_InsertWhereTheCursorIs_BackSpaceAtStartDeletesNothing()
    {
        using var app = AppRun.WithDefaults();
        // ← puts the cursor between a and b, so x lands there; → steps past b before y.
        foreach (var key in new[] { "a", "b", "←", "x", "→", "y" }) app.Do("tap " + key);
        Assert.Contains("text \"axby\"", app.Output);
        // Shifted ↑ moves to the start, where ⌫ changes nothing; shifted ↓ moves to the end, where
        // z is appended.
        app.Do("tap ⇧");
        app.Do("tap ↑");
        Assert.Contains("text \"axby\"", app.Do("tap ⌫"));
        app.Do("tap ⇧");
        app.Do("tap ↓");
        Assert.Contains("text \"axbyz\"", app.Do("tap z"));
    }

    [Fact]
    public void LongPress_SelectsWordThenSentence_SpeekSpeaksSelection()
    {
        using var app = AppRun.WithDefaults();
        foreach (var key in new[] { "a", "b", "mezera", "c", "d", ".", "mezera", "e" }) app.Do("tap " + key);
        // Longer holds widen the shadowed selection: 1300 ms the word "ab", 2300 ms the sentence
        // "ab cd.", 3500 ms all text; Mluv speaks only the selection.
        app.Do("hold gvWriteText 1300");
        Assert.Contains("text \"ab\" #000000 shadow", app.Output);
        Assert.Contains("SPEAK: ab", app.Do("tap Mluv"));
        app.Do("hold gvWriteText 2300");
        Assert.Contains("text \"ab cd.\" #000000 shadow", app.Output);
        app.Do("hold gvWriteText 3500");
        Assert.Contains("text \"ab cd. e\" #000000 shadow", app.Output);
    }

    [Fact]
    public void LongPress_AgainAfterAQuickRelease_SelectsAgain()
    {
        // A 0.1 setting keeps each 300 ms hold long enough to select, so the second hold checks
        // that a released one does not block the next.
        using var app = AppRun.WithDefaults(("WriteTimeSelectToEnd", "0.1"));
        app.Do("tap a");
        Assert.Contains("shadow", app.Do("hold gvWriteText 300"));
        Assert.Contains("shadow", app.Do("hold gvWriteText 300"));
    }

    [Fact]
    public void LayoutKey_SwitchesLayouts_ShiftMakesOneCapital()
    {
        using var app = AppRun.WithDefaults();
        Assert.Contains("| abc", app.Do("tap ABC"));
        Assert.Contains("Q | W | E", app.Output);
        app.Do("tap Q");
        Assert.Contains("q | w | e", app.Do("tap abc"));
        // Back on the lower-case layout ⇧ capitalises only w, giving "QWe" after the Q from the
        // upper layout.
        app.Do("tap ⇧");
        app.Do("tap w");
        Assert.Contains("text \"QWe\"", app.Do("tap e"));
    }

    [Fact]
    public void PcKeyboard_TypesSpeaksAndClears()
    {
        // KeysSpecs takes a PC keyboard: type enters text, key sends named keys; VcHome and VcEnd
        // move the cursor, VcF9 speaks and VcF11 clears.
        using var app = AppRun.WithDefaults(("ExtControlType", "KeysSpecs"));
        app.Do("type ahoj");
        Assert.Contains("text \"aho\"", app.Do("key VcBackspace"));
        app.Do("key VcHome");
        Assert.Contains("text \"xaho\"", app.Do("type x"));
        app.Do("key VcEnd");
        app.Do("type j");
        Assert.Contains("SPEAK: xahoj", app.Do("key VcF9"));
        Assert.DoesNotContain("xahoj", app.Do("key VcF11"));
    }

    [Fact]
    public void KeyboardPack_MissingOrWithBadLayout()
    {
        using (var missing = new AppRun(null, ("WriteKbdName", "Nic.zip")))
            Assert.Contains("nebyla nalezena", missing.Do("tap Intro"));

        var dir = Directory.CreateTempSubdirectory("mdh-").FullName;
        var name = "Vychozi Typ C [Pub=ExampleSoft][Ver=V01.00.001][Lng=CZ]";
        using var zip = System.IO.Compression.ZipFile.OpenRead(Path.Combine(AppContext.BaseDirectory, "Raw", "FilesExt", "write", "kbds", name + ".zip"));
        var layout = new StreamReader(zip.GetEntry(name + "/KeyboardLayoutA.xml")!.Open()).ReadToEnd();
        // Layout B replaces every FF808080 with a non-hexadecimal word; ABC must then still show
        // the lower-case q w e row.
        AppRun.Pack(dir, "write/kbds", "Test", ("KeyboardLayoutA.xml", layout), ("KeyboardLayoutB.xml", layout.Replace("FF808080", "šedá")));
        using var app = new AppRun(dir, ("WriteKbdName", "Test.zip"));
        app.Do("tap Intro");
        Assert.Contains("q | w | e", app.Do("tap ABC"));
    }

    [Fact]
    public void AbbreviationPack_LinesWithoutASpaceAreSkipped()
    {
        var dir = Directory.CreateTempSubdirectory("mdh-").FullName;
        var kbds = Path.Combine(dir, "external", "Documents", "Data", "tasks", "write", "kbds");
        Directory.CreateDirectory(kbds);
        var kbd = "Vychozi Typ C [Pub=ExampleSoft][Ver=V01.00.001][Lng=CZ].zip";
        // A copy of the bundled keyboard pack sits beside the abbreviation pack.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Raw", "FilesExt", "write", "kbds", kbd), Path.Combine(kbds, kbd));
        // "ab" has no space and the next line is empty, so both are skipped; "xy Ahoj světe" maps
        // xy to the rest of the line, and the intro must not contain "zkratek".
        AppRun.Pack(dir, "write/abvs", "Moje", ("Main.txt", "#FILE Z.txt\n"), ("Z.txt", "ab\n\nxy Ahoj světe\n"));
        using var app = new AppRun(dir, ("WriteKbdName", kbd));
        Assert.DoesNotContain("zkratek", app.Do("tap Intro"));
        app.Do("tap x");
        app.Do("tap y");
        Assert.Contains("text \"Ahoj světe\"", app.Do("tap Zkr"));
    }
}
