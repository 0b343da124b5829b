/*
 * Drives the host's data settings through AppRun: packs fetched from the StubServer.Publisher()
 * server into tasks/sents, a downloaded keyboard selected for writing, a folder pack zipped and
 * unzipped, and a Home Assistant setup that turns a tapped sentence into one POST. Each test taps
 * through the screens in a fixed order, because every Do waits for the host's "> ready" before the
 * next command is sent. Results are checked in two places: the printed screens, and the files
 * under the device folder. The Home Assistant test starts the host three times on one folder, so
 * files written in one run are read by the next.
 */
namespace MujDruhyHlas.Tests;

public class DataTests
{
    /// <summary>
    /// Builds the AppDataUrls preference from '|'-separated fields: the given server url with its
    /// fields, then an empty field, then a second address whose entry the download screen is
    /// expected to flag with "Adresa tohoto vydavatele není platná".
    /// </summary>
    static (string, string) Publishers(string url) => ("AppDataUrls", url + "|Test|True||http://127.0.0.1:9|Mrtvy|True");

    [Fact]
    public void Download_OnePackAndAll_DeadPublisherListedInvalid_RemoveOne()
    {
        using var publisher = StubServer.Publisher();
        using var app = new AppRun(null, Publishers(publisher.Url));
        // Downloaded sentence packs land in this folder, so counting its files shows what a
        // download or a removal did.
        var sents = Path.Combine(app.DataDir, "tasks", "sents");
        app.Do("tap Intro");
        app.Do("tap Set");
        app.Do("tap Věty");
        var screen = app.Do("tap Stáhnout");
        Assert.Contains("!!! Adresa tohoto vydavatele není platná !!!", screen);
        Assert.Contains("Stáhnout pouze ještě nestažená data", screen);
        Assert.Contains("se povedlo stáhnout!", app.Do("tap Název: Vety Web B"));
        app.Do("answer OK");
        // One tapped pack gives exactly one file here.
        Assert.Single(Directory.GetFiles(sents));
        // Asking again marks the pack "(již staženo)" instead of fetching it.
        Assert.Contains("(již staženo)", app.Do("tap Stáhnout"));
        // Downloading all fetches again even what is present, and the asserted count of 1 matches
        // the single file above.
        Assert.Contains("Počet skutečně stažených dat / souborů: 1", app.Do("tap Stáhnout všechny (i již stažená)"));
        app.Do("answer OK");
        // Removal picks the same pack by its name and needs the "Ano" confirmation before the file
        // goes.
        app.Do("tap Odstranit");
        app.Do("tap Název: Vety Web B");
        app.Do("answer Ano");
        Assert.Empty(Directory.GetFiles(sents));
        // With the folder empty, the selection screen has nothing to list.
        Assert.Contains("Nejsou žádné položky na výběr!", app.Do("tap Vybrat"));
    }

    [Fact]
    public void SelectKeyboard_BecomesTheWriteKeyboard()
    {
        using var publisher = StubServer.Publisher();
        using var app = new AppRun(null, Publishers(publisher.Url));
        app.Do("tap Intro");
        app.Do("tap Set");
        app.Do("tap Psaní");
        app.Do("tap Stáhnout");
        app.Do("tap Název: Klavesnice Web B");
        app.Do("answer OK");
        app.Do("tap Vybrat");
        Assert.Contains("Název: Klavesnice Web B", app.Do("tap Název: Klavesnice Web B"));
        // Going back shows the write screen, whose key row "q | w | e" comes from the selected
        // keyboard.
        Assert.Contains("q | w | e", app.Do("back"));
    }

    [Fact]
    public void ZipInThenZipOut_RoundTrip()
    {
        var dir = Directory.CreateTempSubdirectory("mdh-").FullName;
        // An unzipped folder pack is made on disk before the start, so the app finds it as a
        // folder and not as a zip.
        var pack = Path.Combine(dir, "external", "Documents", "Data", "tasks", "words", "Moje");
        Directory.CreateDirectory(pack);
        File.WriteAllText(Path.Combine(pack, "Main.txt"), "#THEME Moje\n");
        using var app = new AppRun(dir);
        app.Do("tap Intro");
        app.Do("tap Set");
        app.Do("tap Slova");
        app.Do("tap Zabalit");
        app.Do("tap Název: Moje");
        // Packing writes Moje.zip beside the folder, at the tasks/words level.
        Assert.True(File.Exists(pack + ".zip"));
        // Deleting the folder first proves that the unzip step rebuilds it from the zip alone.
        Directory.Delete(pack, true);
        app.Do("tap Rozbalit");
        app.Do("tap Název: Moje");
        Assert.Equal("#THEME Moje\n", File.ReadAllText(Path.Combine(pack, "Main.txt")));
        // The file is changed before a second unzip; the asserts then show that unzipping
        // overwrites it with the zipped text and reports no ERROR.
        File.WriteAllText(Path.Combine(pack, "Main.txt"), "#THEME Jiné\n");
        app.Do("tap Rozbalit");
        Assert.DoesNotContain("ERROR", app.Do("tap Název: Moje"));
        Assert.Equal("#THEME Moje\n", File.ReadAllText(Path.Combine(pack, "Main.txt")));
        // Popis.txt sits next to the zips, and the removal list offers it by its file name.
        File.WriteAllText(Path.Combine(pack, "..", "Popis.txt"), "Moje slova");
        app.Do("tap Odstranit");
        app.Do("tap Název: Popis.txt");
        app.Do("answer Ano");
        Assert.False(File.Exists(Path.Combine(pack, "..", "Popis.txt")));
    }

    [Fact]
    public void HomeAssistant_ConfigDownloaded_ItemSendsOnePost_NoneWhenDisabled()
    {
        using var publisher = StubServer.Publisher();
        using var ha = StubServer.HomeAssistant();
        var dir = Directory.CreateTempSubdirectory("mdh-").FullName;
        // The pack's Main.txt points to S.txt, whose one item carries a HomeAssistant action with
        // a Srv path and a Val name.
        AppRun.Pack(dir, "sents", "Dum", ("Main.txt", "#THEME Dům;Dům\n#FILE S.txt\n"),
            ("S.txt", "#GROUP Světla;Sv\nRozsviť;Rozsviť prosím;HomeAssistant[Srv=services/automation/trigger][Val=svetlo]\n"));
        // The first run only downloads the configuration, and ending its using block makes the
        // host quit before the test edits the file.
        using (var app = new AppRun(dir, Publishers(publisher.Url), ("OthersHomeAssistEnable", "True")))
        {
            app.Do("tap Intro");
            app.Do("tap Set");
            // "IP: ---" shows that nothing is configured yet.
            Assert.Contains("IP: ---", app.Do("tap Další"));
            app.Do("tap Stáhnout konfiguraci");
            app.Do("answer OK");
            app.Do("tap Název: HomeAssistCfg.xml");
            var screen = app.Do("answer OK");
            Assert.Contains("IP: 127.0.0.1 / 8123", screen);
            Assert.Contains("Token: ukazkovy-token", screen);
        }
        var cfg = Path.Combine(dir, "external", "Documents", "Data", "homeassistant", "HomeAssistCfg.xml");
        // The downloaded file names port 8123, and replacing that text with ha.Port points the app
        // at the local server; for a port of 50000, "8123" becomes "50000".
        File.WriteAllText(cfg, File.ReadAllText(cfg).Replace("8123", ha.Port.ToString()));
        using (var app = new AppRun(dir, ("OthersHomeAssistEnable", "True")))
        {
            app.Do("tap Intro");
            app.Do("tap Věty");
            app.Do("tap Rozsviť");
            // The wait leaves time for the request before disposing quits the host.
            app.Do("wait 1000");
        }
        // Exactly one request is recorded; it holds the method, the Srv path under /api/, the
        // token from the downloaded file, and a body where Val "svetlo" becomes entity_id
        // "automation.svetlo".
        Assert.Equal("POST /api/services/automation/trigger Bearer ukazkovy-token {\"entity_id\":\"automation.svetlo\"}", Assert.Single(ha.Lines));
        // With OthersHomeAssistEnable set to False, the same tap must send nothing, so the count
        // stays at one.
        using (var app = new AppRun(dir, ("OthersHomeAssistEnable", "False")))
        {
            app.Do("tap Intro");
            app.Do("tap Věty");
            app.Do("tap Rozsviť");
            app.Do("wait 1000");
        }
        Assert.Single(ha.Lines);
    }
}
