/*
 * Builds the sentences mode from the archives in the tasks/sents data folder. ReadFiles opens each
 * archive, reads its Main.txt, and turns each THEME line into a theme. Each FILE line becomes a
 * group through CreateGroup, which must run while that archive is still open. CreateGroup renders
 * every sentence as a tappable label inside a scrollable panel and records the label's DataItem in
 * dicts. One shared tap recognizer routes every label to ItemProcess, which speaks the text and
 * runs any extra action. Clear sets the reload flag, and the next Init call rebuilds everything.
 */
using AppThis.Global;
using MujDruhyHlas;
using Utils;
using XUtils.Others;
using static Utils.DataItem;
using static Utils.UtilsThemeGroupItem;

namespace AppThis.ModeSentences;

internal class ModeSentsMain
{
    /// <summary>
    /// Starts false, so Init does nothing until Clear has been called.
    /// </summary>
    public static bool reload = false;

    /// <summary>
    /// Holds the loaded themes. Both Clear and ReadFiles empty it before any rebuild.
    /// </summary>
    public static UtilsThemeGroupItem ThemeGroupItem = new UtilsThemeGroupItem();
    /// <summary>
    /// A single instance is attached to every label. The handler tells labels apart by the sender
    /// it receives.
    /// </summary>
    static TapGestureRecognizer lblGestureRecognizer = new TapGestureRecognizer();

    /// <summary>
    /// The keys are the label instances themselves. The back label is never added, which is why
    /// ItemProcess checks for it first.
    /// </summary>
    static Dictionary<Label, DataItem> dicts = new Dictionary<Label, DataItem>();

    /// <summary>
    /// Must be set before an item with an extra action is tapped, because ItemProcess dereferences
    /// it with the null-forgiving operator.
    /// </summary>
    public static ModeSentsContent? modeSentsContent = null;

    public static EnThemeGroupItems typZobrazeni = EnThemeGroupItems.None;

    /// <summary>
    /// A static constructor, so the handler is attached exactly once, however many labels share the
    /// recognizer.
    /// </summary>
    static ModeSentsMain()
    {
        lblGestureRecognizer.Tapped += async (s, e) => { await ItemProcess((Label)s!); };
    }

    public static async Task ItemProcess(Label label)
    {
        // The back label has no entry in dicts, and the indexer below would throw for it. Instead
        // it is forwarded to the main page as an InHit input.
        if (label.ClassId == "Back")
        {
            GlobalStatic.mainPage!.ExtControl(GlobalConsts.EnExtControl.InHit);
            return;
        }

        // Throws KeyNotFoundException for any label that CreateGroup did not register.
        DataItem dataItem = dicts[label];

        if (dataItem != null)
        {
            // Speech runs only for Text items with non-blank text. An item can both speak and then
            // run an extra action.
            if (dataItem.OutType == EnOutType.Text && !string.IsNullOrWhiteSpace(dataItem.OutText))
            {
                await GlobalStatic.mainPage!.HeaderActTextOrSpeak(MujDruhyHlas.MainPage.EnHeaderActionType.Speak, "Zastavit čtení", dataItem.OutText);
            }

            // Short-circuit evaluation tries the handlers in order: first the content's
            // theme-group handler, then the main page's video/audio handler. The generic ExtraPrms
            // handler runs only when both of them return false.
            if (!string.IsNullOrEmpty(dataItem.ExtraAction) && !modeSentsContent!.ExtraActionThemeGroup(dataItem.ExtraAction, dataItem.ExtraPrms) && !GlobalStatic.mainPage!.ExtraActionVideoAudio(dataItem.ExtraAction, dataItem.ExtraPrms, ThemeGroupItem))
            {
                await UtilsExtraPrms.ExtraPrms(dataItem.ExtraAction, dataItem.ExtraPrms);
            }
        }
    }

    /// <summary>
    /// Does not reload right away. It only marks the data as stale for the next Init call.
    /// </summary>
    public static void Clear()
    {
        ThemeGroupItem.Reset();
        dicts.Clear();
        reload = true;
    }

    public static async Task Init()
    {
        if (reload)
        {
            await ReadFiles();
        }
    }

    static async Task ReadFiles()
    {
        ThemeGroupItem.Reset();
        dicts.Clear();
        // Lists every entry in the sents folder. Each entry is treated as one theme archive.
        string[]? nameSents = Utils.UtilsFilesWork.GetAllDirsAndFiles(Path.Combine(GlobalStatic.dirAppDataBase, GlobalConsts.subDirTasks, GlobalConsts.subDirSents), Utils.UtilsFilesWork.EnTargetType.All);

        // With no entries, ThemeGroupItem is left empty.
        if (nameSents == null || nameSents.Length == 0)
        {
            return;
        }

        foreach (string name in nameSents)
        {
            try
            {
                // Opens the entry using the temp folder. The following TargetReadTxtLines calls,
                // including those inside CreateGroup, read from the opened entry.
                if (UtilsFilesData.TargetOpen(Path.Combine(GlobalStatic.dirAppDataBase, GlobalConsts.subDirTasks, GlobalConsts.subDirSents), name, Path.Combine(GlobalStatic.dirAppDataBase, GlobalConsts.subDirTemp)))
                {
                    string[]? lines = UtilsFilesData.TargetReadTxtLines("Main.txt");

                    if (lines == null || lines.Length == 0)
                    {
                        // An empty or missing Main.txt is routed to the catch block, so it
                        // produces the same alert as any other load error.
                        throw new Exception();
                    }
                    string? theKey = null;
                    string? theValue = null;
                    DataTheme? theme = null;
                    foreach (string line in lines)
                    {
                        // Lines starting with "!" are ignored.
                        if (!line.StartsWith("!"))
                        {
                            (theKey, theValue) = Utils.UtilsFiles01.GetHashKeySpaceValue(line);
                            if (theKey != null && theValue != null)
                            {
                                switch (theKey)
                                {
                                    case "THEME":
                                        // A value such as "Home;Hm" gives Name "Home" and
                                        // NameShort "Hm". Without a semicolon, both get the same
                                        // value. A later THEME line replaces the earlier theme.
                                        string[] values = theValue.Split(';');
                                        theme = new DataTheme() { Name = values[0], NameShort = values.Length > 1 ? values[1] : values[0] };
                                        theme.TargetName = name;
                                        break;

                                    case "FILE":
                                        DataGroup? group = CreateGroup(theValue);
                                        if (group != null)
                                        {
                                            // If a FILE line comes before any THEME line, theme is
                                            // null here. The resulting exception is caught, and
                                            // the entry is reported in an alert.
                                            theme!.groups.Add(group);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    // A theme without any groups is dropped, even when it parsed successfully.
                    if (theme != null && theme.groups.Count > 0)
                    {
                        ThemeGroupItem.ThemeValues.Add(theme);
                    }
                }
            }
            catch
            {
                await Application.Current!.MainPage!.DisplayAlert("!!! Načítání dat !!!", "Chyba při načítání dat / souboru vět: '" + name + "'", "OK");
            }
            finally
            {
                // Runs for every entry, including failed ones, so the next entry starts with
                // nothing open.
                UtilsFilesData.TargetClose(true);
            }
        }
    }

    /// <summary>
    /// Reads a group file from the currently open entry and returns the group built from it, or
    /// null for an empty file.
    /// </summary>
    static DataGroup? CreateGroup(string? fileName)
    {
        string[]? lines = UtilsFilesData.TargetReadTxtLines(fileName!);

        if (lines == null || lines.Length == 0)
        {
            return null;
        }

        DataGroup? group = null;
        StackLayout? panelItems = null;
        int number= 0;
        foreach (string line in lines)
        {
            if (!line.StartsWith("!"))
            {
                if (line.StartsWith("#"))
                {
                    (string theKey, string theValue) = Utils.UtilsFiles01.GetHashKeySpaceValue(line);
                    // A later GROUP line replaces both the group and its panel, so only the last
                    // group is returned.
                    if (theKey == "GROUP")
                    {
                        string[] values = theValue.Split(';');
                        group = new DataGroup() { Name = values[0], NameShort = values.Length > 1 ? values[1] : values[0] };
                        panelItems = new StackLayout() { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };


                        // The panel is placed in the ScrollView now. Labels added to it later
                        // still appear inside the view.
                        group.ve = new ScrollView() { Content = panelItems, HorizontalOptions = LayoutOptions.FillAndExpand };
                    }
                }
                else
                {
                    // An item line has the form "label;spoken text;extra action". Only the first
                    // field is required.
                    string[] spl = line.Trim().Split(';');
                    if (spl != null && spl.Length >= 1)
                    {
                        string itmName = spl[0];

                        (Label labelSnt, string text) = Utils.UtilsFiles01.CreateLabel(itmName, GlobalSetup.Data.SentsItemFontSize, GlobalSetup.Data.SentsItemNumbers? ++number:0);
                        labelSnt.GestureRecognizers.Add(lblGestureRecognizer);
                        panelItems!.Children.Add(labelSnt);

                        DataItem dataItem = new DataItem();
                        // The label's own text is spoken by default. It is replaced when a second
                        // field exists.
                        dataItem.OutText = text;
                        dataItem.OutType = Utils.DataItem.EnOutType.Text;
                        if (spl.Length > 1)
                        {
                            (dataItem.OutText, dataItem.OutPrms) = Utils.UtilsFiles01.GetTextAndPrms(spl[1]);
                        }

                        if (spl.Length > 2)//Extra Items
                        {
                            (dataItem.ExtraAction, dataItem.ExtraPrms) = Utils.UtilsFiles01.GetTextAndPrms(spl[2]);
                        }

                        dicts[labelSnt] = dataItem;
                    }
                }
            }
        }

        // Added only for KeysSpecsExt, the one control type that carries _ExtDev, and only when
        // the back-item setting is on. Insert(0) places it at the top, but it takes the next
        // number: after three numbered items it gets 4 while being shown first.
        if (GlobalSetup.Data.ExtControlType.HasFlag(GlobalConsts.EnExtControlType._ExtDev) && GlobalSetup.Data.ExtControlUseItmBack)
        {
            Label lbl = Utils.UtilsFiles01.CreateLabel("< Zpet na seznam skupin >" + "[ForeColor=Red]", GlobalSetup.Data.SentsItemFontSize, GlobalSetup.Data.SentsItemNumbers? ++number:0).Item1;
            lbl.ClassId = "Back";
            lbl.GestureRecognizers.Add(lblGestureRecognizer);
            panelItems!.Children.Insert(0,lbl);
        }
        return group;
    }
}
