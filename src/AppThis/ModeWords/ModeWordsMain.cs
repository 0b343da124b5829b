/*
 * Builds the word-table screens from text files under the app data folder, and speaks a cell's
 * text when the cell is tapped. ReadFiles walks each target in tasks/words and reads its Main.txt
 * for THEME and FILE lines. It passes each FILE to CreateGroup, which turns a pipe-separated table
 * into a Grid of labels and images inside a ScrollView. Each cell view is registered in dicts with
 * its DataItem and given the one shared tap recognizer, so TextSpeak can find what to say from the
 * tapped view alone. Clear empties the themes and the map and sets reload, which Init needs before
 * it reads anything.
 */
using AppThis.Global;
using Microsoft.Maui.Controls;
using MujDruhyHlas;
using Utils;

namespace AppThis.ModeWords
{
    /// <summary>
    /// All state is static and shared by the whole mode; the themes in ThemeGroupItem and the view
    /// lookups in dicts are rebuilt together on each reload.
    /// </summary>
    internal class ModeWordsMain
    {
        /// <summary>
        /// Starts false, so Init loads nothing until Clear has been called; ReadFiles does not
        /// reset it, so each later Init reads the files again.
        /// </summary>
        public static bool reload = false;
        /// <summary>
        /// Holds the loaded themes; ReadFiles adds one DataTheme per target that produced at least
        /// one group.
        /// </summary>
        public static UtilsThemeGroupItem ThemeGroupItem = new();

        /// <summary>
        /// One recognizer instance is attached to every cell view, so a single handler serves all
        /// cells and the sender tells which cell was tapped.
        /// </summary>
        private static TapGestureRecognizer gestureRecognizer = new ();
        /// <summary>
        /// Maps each cell view to the text and extra action read for it; the key is the view
        /// instance that CreateGroup placed in the grid.
        /// </summary>
        private static Dictionary<View, DataItem> dicts = new();

        static ModeWordsMain()
        {
            // Subscribed once in the static constructor, so the handler is not added again however
            // many views share the recognizer.
            gestureRecognizer.Tapped += async (s, e) =>
            {
                await TextSpeak((View)s);
            };
        }

        //****************************************
        public static async Task TextSpeak(View ve)
        {
            // A view tapped after Clear no longer has an entry here and is ignored.
            DataItem di = dicts.GetValueOrDefault(ve);
            if (di != null)
            {
                // Speech is skipped for an empty OutText, but the extra action below still runs.
                if (!string.IsNullOrEmpty(di.OutText))
                {
                    await GlobalStatic.mainPage.HeaderActTextOrSpeak(MainPage.EnHeaderActionType.Speak, "Zastavit čtení", di.OutText);
                }
                // Runs after speech is requested; when the cell had no third field, ExtraAction
                // and ExtraPrms keep whatever defaults DataItem gives them.
                await UtilsExtraPrms.ExtraPrms(di.ExtraAction, di.ExtraPrms);
            }
        }

        //****************************************
        public static void Clear()
        {
            // Emptying both stores together keeps dicts from pointing at views of themes that are
            // gone.
            ThemeGroupItem.Reset();
            dicts.Clear();
            reload = true;
        }

        //****************************************
        public static async Task Init(double picHeight)
        {
            if (reload)
            {
                await  ReadFiles(picHeight);
            }
        }

        //****************************************
        private static async Task ReadFiles(double picHeight)
        {
            // Clearing here as well as in Clear means a repeated Init rebuilds from scratch
            // instead of appending duplicates.
            ThemeGroupItem.Reset();
            dicts.Clear();

            // Each entry is a target name relative to tasks/words; a null or empty result leaves
            // the mode with no themes.
            string[]? targetNames = UtilsFilesWork.GetAllDirsAndFiles(System.IO.Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "words"), UtilsFilesWork.EnTargetType.All);
            if (targetNames == null || targetNames.Length == 0)
            { return; }

            foreach (string targetName in targetNames)
            {
                string? lineMain = null;
                string? lineWords = null;
                try
                {
                    // TargetOpen sets the current target inside UtilsFilesData; TargetReadTxtLines
                    // here and in CreateGroup read relative to it until TargetClose in the finally
                    // block.
                    if (UtilsFilesData.TargetOpen(System.IO.Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "words"), targetName))
                    {
                        string[]? linesMain = UtilsFilesData.TargetReadTxtLines("Main.txt");
                        if (linesMain == null || linesMain.Length == 0)
                        {
                            // Caught by the outer handler, which reports the target name and moves
                            // on to the next target.
                            throw new Exception("Neni 'Main' soubor");
                        }
                        string? key = null;
                        string? value = null;

                        DataTheme? dataTheme = null;
                        foreach (string line in linesMain)
                        {
                            // Kept outside the try so the error alerts can show the line being
                            // parsed.
                            lineMain = line;
                            try
                            {
                                if (line.StartsWith("!"))
                                { continue; }

                                (key, value) = UtilsFiles01.GetHashKeySpaceValue(line);
                                if (key != null && value != null)
                                {
                                    switch (key)
                                    {
                                        case "THEME":
                                            // "Name;Short" gives both names; with no semicolon the
                                            // short name equals the full one, so "Animals" gives
                                            // Animals for both.
                                            string[] nms = value.Split(';');
                                            dataTheme = new ()
                                            {
                                                Name = nms[0],
                                                NameShort = nms.Length > 1 ? nms[1] : nms[0]
                                            };
                                            break;

                                        case "FILE":
                                            (string? lineGroup, DataGroup? dataGroup) = CreateGroup(value, picHeight);
                                            if (dataGroup != null)
                                            {
                                                // A FILE line needs an earlier THEME line in the
                                                // same Main.txt; otherwise dataTheme is null here
                                                // and the line-level alert fires.
                                                dataTheme!.groups.Add(dataGroup);
                                            }
                                            // A non-null lineGroup means CreateGroup failed and
                                            // holds the table row it stopped on, shown as Data in
                                            // a later alert.
                                            if(lineGroup!=null)
                                            {
                                                lineWords = lineGroup;
                                            }
                                            break;
                                    }
                                }
                            }
                            catch
                            {
                                // A bad line is reported and reading continues with the next line
                                // of Main.txt.
                                await App.Current.MainPage.DisplayAlert("!!! Načítání dat !!!", "Chyba při načítání dat! Soubor:\n'" + targetName + "'\nŘádek: " + lineMain + "\nData: " + lineWords, "OK");
                            }
                        }
                        // A theme with no loaded groups is dropped, so a target in which every
                        // FILE failed adds nothing.
                        if (dataTheme != null && dataTheme.groups.Count>0)
                        {
                            ThemeGroupItem.ThemeValues.Add(dataTheme);
                        }
                        dataTheme = null;
                    }
                }
                catch (Exception)
                {
                    await App.Current.MainPage.DisplayAlert("!!! Načítání dat !!!", "Chyba při načítání souboru :\n'" + targetName + "'\nŘádek: " + lineMain + "\nData: " + lineWords, "OK");
                }
                finally
                {
                    // Runs on success and on failure, so the next target opens with no leftover
                    // target state.
                    UtilsFilesData.TargetClose(true);
                }
                // Reset for each target so an alert for the next target does not show text from
                // this one.
                lineMain = null;
                lineWords = null;
            }
        }

        //****************************************
        private static (string? lineWords, DataGroup? dataGroup) CreateGroup(string fileName, double picHeight)
        {
            // fileName is read from the target opened by ReadFiles, and its directory part is
            // where image cells look for pictures.
            string[]? lines = UtilsFilesData.TargetReadTxtLines(fileName);
            if (lines == null || lines.Length == 0)
            {
                return (null, null);
            }

            DataGroup? group = null;
            Grid? gr = null;
            // The first row that is neither a comment nor a # line is the header: it fixes the
            // column count and uses the header font.
            bool header = true;

            string? key = null;
            string? value = null;

            string? line = null;
            try
            {
                foreach (string lineRead in lines)
                {
                    line = lineRead;
                    if (line.StartsWith("!"))
                    { continue; }

                    // Any # line other than GROUP is parsed and ignored.
                    if (line.StartsWith("#"))
                    {
                        (key, value) = UtilsFiles01.GetHashKeySpaceValue(line);

                        if (key == "GROUP")
                        {
                            // A GROUP line must come before the data rows; without one gr stays
                            // null, the first row throws, and that row is returned as the error
                            // line.
                            string[] nms = value!.Split(';');
                            group = new DataGroup
                            {
                                Name = nms[0],
                                NameShort = nms.Length > 1 ? nms[1] : nms[0]
                            };
                            gr = new Grid
                            {
                                Margin = new Thickness(5)
                            };
                            // Scrolling both ways lets a wide or long table exceed the screen.
                            group.ve = new ScrollView()
                            {
                                Content = gr,
                                Orientation = Microsoft.Maui.ScrollOrientation.Both,
                                HorizontalScrollBarVisibility = Microsoft.Maui.ScrollBarVisibility.Always,
                                VerticalScrollBarVisibility = Microsoft.Maui.ScrollBarVisibility.Always,
                            };
                        }
                    }
                    else
                    {
                        string[] rowValues = line.Split('|');

                        if (header)
                        {
                            for (int i = 0; i < rowValues.Length; i++)
                            {
                                // With vertical lines on, each cell gets a following separator
                                // column: a 3-cell header makes 6 Auto columns, with cells in 0, 2
                                // and 4 and separators in 1, 3 and 5.
                                gr!.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
                                if (GlobalSetup.Data.WordsItemVerLineYes)
                                {
                                    gr!.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
                                }
                            }
                        }
                        // Each data row gets its own grid row, whose index Count - 1 is used below
                        // to place the cells.
                        gr!.RowDefinitions.Add(new RowDefinition());

                        for (int i = 0; i < rowValues.Length; i++)
                        {
                            rowValues[i] = rowValues[i].Trim();
                            // A cell is "display;spoken;extra": the first field is shown, the
                            // second is read aloud and the third is the extra action with its
                            // parameters.
                            string[] colValues = rowValues[i].Trim().Split(';');
                            if (colValues != null && colValues.Length > 0)
                            {
                                View? ve = null;
                                // A field wrapped in braces names an image; the braces are
                                // stripped, and picHeight is truncated to int for its height.
                                if (colValues[0].StartsWith('{'))
                                {
                                    colValues[0] = colValues[0].Replace("{", "");
                                    colValues[0] = colValues[0].Replace("}", "");
                                    ve = UtilsFiles01.CreateImage(Path.GetDirectoryName(fileName)!, colValues[0], (int)picHeight);
                                }
                                else
                                {
                                    // An empty cell creates no view but still uses up its index i,
                                    // so later cells in the row keep their columns.
                                    if (!string.IsNullOrEmpty(rowValues[i]))
                                    {
                                        (ve, _) = UtilsFiles01.CreateLabel(colValues[0], header ? GlobalSetup.Data.WordsHeaderFontSize : GlobalSetup.Data.WordsItemFontSize);
                                        ve.Margin = new Thickness(20, 0, 20, 0);
                                    }
                                }
                                if (ve != null)
                                {
                                    ve.GestureRecognizers.Add(gestureRecognizer);
                                    gr.Children.Add(ve);
                                    Grid.SetRow(ve, gr.RowDefinitions.Count - 1);
                                    // Cell index i maps to column 2*i when separator columns are
                                    // interleaved.
                                    Grid.SetColumn(ve, GlobalSetup.Data.WordsItemVerLineYes ? 2 * i : i);

                                    DataItem di = new ();
                                    if (colValues.Length > 1)
                                    {
                                        (di.OutText,di.OutPrms)=UtilsFiles01.GetTextAndPrms(colValues[1]);
                                    }
                                    // Without a spoken field, the display field's text is read
                                    // instead; for an image cell that is the picture name with its
                                    // braces already removed.
                                    if (string.IsNullOrWhiteSpace(di.OutText))
                                    {
                                        (string text, _) = UtilsFiles01.GetTextAndPrms(colValues[0]);
                                        di.OutText = text;
                                    }
                                    if (colValues.Length > 2)
                                    {
                                        (di.ExtraAction, di.ExtraPrms)=UtilsFiles01.GetTextAndPrms(colValues[2]);
                                    }
                                    dicts[ve] = di;
                                }
                            }
                        }

                        if (header)
                        {
                            // The header underline takes a row of its own after the header row and
                            // spans every column.
                            if (GlobalSetup.Data.WordsHeaderLineWidth > 0)
                            {
                                gr.RowDefinitions.Add(new RowDefinition());
                                var headerLine = new Microsoft.Maui.Controls.Shapes.Rectangle()
                                {
                                    Fill = Brush.Black,
                                    Stroke = Brush.Black,
                                    StrokeThickness = 5,
                                    HeightRequest = GlobalSetup.Data.WordsHeaderLineWidth
                                };
                                gr.Children.Add(headerLine);
                                Grid.SetRow(headerLine, gr.RowDefinitions.Count - 1);
                                Grid.SetColumn(headerLine, 0);
                                Grid.SetColumnSpan(headerLine, gr.ColumnDefinitions.Count);
                            }
                            header = false;

                        }

                    }
                }

                if (GlobalSetup.Data.WordsItemVerLineYes)
                {
                    // Odd columns are the separator columns added for the header. Each line starts
                    // at row 0 and spans every row.
                    for (int i = 0; i < gr!.ColumnDefinitions.Count; i++)
                    {
                        if (i % 2 != 0)
                        {
                            // Its width comes from WordsItemVerLineWidth, and the Auto separator
                            // column sizes itself to it.
                            var ve = new Microsoft.Maui.Controls.Shapes.Rectangle()
                            {
                                Fill = Brush.LightGray,
                                Stroke = Brush.LightGray,
                                StrokeThickness = 5,
                                WidthRequest = GlobalSetup.Data.WordsItemVerLineWidth
                            };
                            gr.Children.Add(ve);
                            Grid.SetColumn(ve, i);
                            Grid.SetRow(ve, 0);
                            Grid.SetRowSpan(ve, gr.RowDefinitions.Count);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The failing row goes back to ReadFiles, which keeps it for its error alert; the
                // partly built group is not returned.
                return (line, null);
            }
            // group stays null when the file held no GROUP line and no data rows, and ReadFiles
            // then adds nothing.
            return (null, group);
        }

    }
}
