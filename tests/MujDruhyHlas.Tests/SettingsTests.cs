/*
 * Tests where settings are kept: preferences.json in the device folder, written when the settings
 * screen is left and read at the next start on the same folder. Clearing the settings keeps the
 * stored Activation, and clearing the data deletes tasks and empties WriteKbdName. A wrong
 * activation code is refused, and the default-data button copies a single bundled pack.
 */
namespace MujDruhyHlas.Tests;

public class SettingsTests
{
    /// <summary>
    /// Reads the file in which AppRun stores preferences before a start, and in which the app saves
    /// them.
    /// </summary>
    static string Prefs(AppRun app) => File.ReadAllText(Path.Combine(app.Dir, "preferences.json"));

    [Fact]
    public void ChangedSettings_SavedOnLeaving_LoadedAtNextStart()
    {
        string dir;
        // The test keeps the folder and starts a second run on it, to check that settings survive
        // a restart.
        using (var app = new AppRun())
        {
            dir = app.Dir;
            app.Do("tap Intro");
            app.Do("tap Set");
            app.Do("tap Věty");
            // Turns the sentences mode off; later asserts check that Věty is gone from the main
            // screen.
            app.Do("set Režim Věty false");
            app.Do("tap Obecné");
            Assert.Contains("Stepper: 50", app.Do("set Velikost písma záhlaví 50"));
            app.Do("tap Režim po spuštění");
            app.Do("tap Slova");
            var screen = app.Do("back");
            Assert.DoesNotContain("Věty", screen);
            // The header font size is stored as the string "50".
            Assert.Contains("\"AppHeaderFontSize\": \"50\"", Prefs(app));
        }
        using var again = new AppRun(dir);
        var main = again.Do("tap Intro");
        Assert.DoesNotContain("Věty", main);
        Assert.Contains("* #Words Slova", main);
        again.Do("tap Set");
        Assert.Contains("Stepper: 50", again.Do("tap Obecné"));
    }

    [Fact]
    public void ClearSettings_NotWrittenBackOnLeaving_DefaultsAtNextStart_ActivationKept()
    {
        string dir;
        // Both preferences are stored before the start, so clearing must remove SentsModeEnable
        // but keep Activation.
        using (var app = AppRun.WithDefaults(("Activation", "ULOZENO"), ("SentsModeEnable", "False")))
        {
            dir = app.Dir;
            app.Do("tap Set");
            app.Do("tap Obecné");
            // Clearing needs two "Ano" answers.
            app.Do("tap Vymazat nastavení");
            app.Do("answer Ano");
            app.Do("answer Ano");
            app.Do("back");
            // Leaving settings after a clear does not write the old values back.
            Assert.DoesNotContain("SentsModeEnable", Prefs(app));
        }
        using var again = new AppRun(dir);
        // After the clear, the next start shows the sentences mode again.
        Assert.Contains("#Sents Věty", again.Do("tap Intro"));
        Assert.Contains("\"Activation\": \"ULOZENO\"", Prefs(again));
    }

    [Fact]
    public void ClearData_DeletesTasks_ForgetsTheKeyboard()
    {
        using var app = AppRun.WithDefaults();
        app.Do("tap Set");
        app.Do("tap Obecné");
        app.Do("tap Vymazat data");
        app.Do("answer Ano");
        // Clearing the data removes the whole tasks folder.
        Assert.False(Directory.Exists(Path.Combine(app.DataDir, "tasks")));
        app.Do("back");
        Assert.Contains("\"WriteKbdName\": \"\"", Prefs(app));
    }

    [Fact]
    public void WrongActivationCode_Refused_NothingStored()
    {
        using var app = new AppRun();
        app.Do("tap Intro");
        var screen = app.Do("tap Set");
        Assert.Contains("Neaktivováno", screen);
        Assert.Contains("[Typ aktivace: 'Local']", screen);
        // Tapping infActType changes the shown activation type away from 'Local'.
        Assert.DoesNotContain("'Local'", app.Do("tap infActType"));
        app.Do("set infUsrCode ABCDEFGHIJ");
        Assert.Contains("ALERT: !!! Aktivace !!! / Chybný kód uživatele!", app.Do("tap Aktivovat"));
        // After the refusal, the entry still begins with "ABCDEFG".
        Assert.Contains("Entry infUsrCode: ABCDEFG", app.Do("answer OK"));
        Assert.DoesNotContain("Activation", Prefs(app));
        // The copied code starts with "And:" followed by capitals or digits.
        Assert.Matches("CLIPBOARD: And:[0-9A-Z]+", app.Do("tap Kopírovat kód"));
    }

    [Fact]
    public void DefaultDataButton_CopiesThePack_PublisherAddedIsSaved()
    {
        using var app = new AppRun();
        app.Do("tap Intro");
        app.Do("tap Set");
        app.Do("tap Obecné");
        Assert.Contains("Věty", app.Do("tap Výchozí Věty"));
        // Only the sentences pack is copied; the pictures folder stays empty.
        Assert.Single(Directory.GetFiles(Path.Combine(app.DataDir, "tasks", "sents")));
        Assert.Empty(Directory.GetFiles(Path.Combine(app.DataDir, "tasks", "picts")));
        app.Do("answer OK");
        app.Do("tap Přidat vydavatele");
        app.Do("back");
        // A newly added publisher is saved with "---" as its address and False after it.
        Assert.Contains("---|False", Prefs(app));
    }
}
