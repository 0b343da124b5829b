/*
 * Builds the on-screen keyboards for write mode, dispatches their taps, and loads the abbreviation
 * table. Init calls LoadKeyboard, which reads the layouts KeyboardLayoutA to E from the chosen
 * keyboard package into kbdLayouts, builds a hidden Grid for each, and shows one through
 * ChangedLayoutName. Every key is a Border whose ClassId holds "layoutName|keyIndex". A single
 * shared tap recognizer sends all taps to KeyHit, which maps the ClassId back to the key and then
 * switches layout, exits, or raises OnKeyEvent. LoadZkratkyFiles fills zkratky from the
 * abbreviation packages, and GetZkratka looks entries up there. All state is static and shared, so
 * the layout switch methods need a layout to be loaded and active first.
 */
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace AppThis.ModeWrite
{
    //+++ ModeWriteMain +++
    internal class ModeWriteMain
    {
        /// <summary>
        /// Init does nothing unless this is true.
        /// </summary>
        public static bool reload = false;
        /// <summary>
        /// Keyed by layout name ("KeyboardLayoutA" to "KeyboardLayoutE"); LoadKeyboard clears it
        /// and refills it with only the layouts that loaded and built.
        /// </summary>
        public static Dictionary<string, KeyboardGrid> kbdLayouts = new Dictionary<string, KeyboardGrid>();
        /// <summary>
        /// Name of the visible layout; ChangedLayoutName reads it to step to the next layout, and
        /// ChangedLayoutType reads it to toggle case, so both need it set to a loaded layout.
        /// </summary>
        public static string? kbdLayoutAct = null;
        /// <summary>
        /// One recognizer instance is attached to every key border of every layout, and the static
        /// constructor wires its handler once.
        /// </summary>
        private static Microsoft.Maui.Controls.TapGestureRecognizer keyGestureRecognizer = new Microsoft.Maui.Controls.TapGestureRecognizer();
        public static DelKeyEvent? OnKeyEvent = null;
        /// <summary>
        /// Abbreviation to expansion; keys are stored in upper case, and the first definition
        /// loaded wins.
        /// </summary>
        public static Dictionary<string, string> zkratky = new Dictionary<string, string>();

        static ModeWriteMain()
        {
            //+++ Button click +++
            keyGestureRecognizer.Tapped += (s, e) =>
            {
                // The sender is the tapped Border, whose ClassId CreateLayout set.
                KeyHit((View)s);
            };
        }

        /// <summary>
        /// Returns true only when the tap switched layouts. Exit and ordinary keys return false.
        /// </summary>
        public static bool KeyHit(View v)
        {
            // data[0] is the layout name and data[1] the key index, both written in CreateLayout.
            // The index is parsed as a byte, so it must lie between 0 and 255.
            string[] data = v.ClassId.Split('|');
            KeyboardGrid kbdGrid = kbdLayouts[data[0]];
            KeyboardGridKey key = kbdGrid.Keys[byte.Parse(data[1])];
            // Layout action names equal the dictionary keys built in LoadKeyboard
            // ("KeyboardLayoutA".."E", and "KeyboardLayoutNext" that ChangedLayoutName resolves), so
            // ToString serves as the layout name.
            if ((key.Action.KeyAction & ModeWriteConsts.EnKbdAction.MaskLayout) != 0)
            {
                ChangedLayoutName(key.Action.KeyAction.ToString());
                return true;
            }
            if (key.Action.KeyAction == ModeWriteConsts.EnKbdAction.Exit)
            {
                // Exit is passed to the main page as an Escape-like control command rather than to
                // OnKeyEvent.
                AppThis.Global.GlobalStatic.mainPage.ExtControl(AppThis.Global.GlobalConsts.EnExtControl.InEsc);
                return false;
            }
            // Every remaining action, including the default Text, goes to the subscriber with the
            // whole key, so it can read TextOut and the other settings.
            if (OnKeyEvent != null) OnKeyEvent(key);
            return false;
        }

        public static async Task Init(Microsoft.Maui.Controls.Grid grid)
        {
            if (ModeWriteMain.reload == false) return;


            //+++ Init control TextBox +++
            XUtils.ControlsExt.RichTextBox.RichTextBoxWork.Init();
            // The keyboard comes first, then the abbreviations, and each step reports its own load
            // errors in an alert.
            await LoadKeyboard(grid, AppThis.Global.GlobalSetup.Data.WriteKbdName);
            await LoadZkratkyFiles();
        }

        public static async Task LoadKeyboard(Microsoft.Maui.Controls.Grid gridKeyboards, string kbdName)
        {
            //+++ Prepare +++
            gridKeyboards.Clear();
            kbdLayouts.Clear();

            // TargetOpen opens the named package from the tasks/write/kbds folder. The XML and
            // image reads below resolve against it until TargetClose.
            if (string.IsNullOrEmpty(kbdName) || !Utils.UtilsFilesData.TargetOpen(Path.Combine(AppThis.Global.GlobalStatic.dirAppDataBase, "tasks", "write", "kbds"), kbdName))
            {
                Microsoft.Maui.Controls.Label errorLabel = new Microsoft.Maui.Controls.Label() { FontSize = AppThis.Global.GlobalSetup.Data.SentsListFontSize, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold, TextColor = Microsoft.Maui.Graphics.Colors.Red, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                if (string.IsNullOrEmpty(kbdName))
                {
                    errorLabel.Text += "Není nastavena / vybrána žádná klávesnice!\n";
                }
                else
                {
                    errorLabel.Text = "Klávesnice\n'" + Utils.UtilsFiles01.FileNameToNiceText(kbdName) + "'\nnebyla nalezena!\n";
                }
                errorLabel.Text += "Přejdete do nastavení:\n- Použijte výchozí z aplikace\n- Stáhněte potřebnou z WWW";
                gridKeyboards.Children.Add(errorLabel);
                return;
            }

            KeyboardGrid? keyboardLayout;
            try
            {
                // It tries a fixed five names, 'A' + 0 to 'A' + 4, giving KeyboardLayoutA to
                // KeyboardLayoutE. A missing file returns null and is skipped, so gaps such as A,
                // B, D are allowed.
                for (int i = 0; i < 5; i++)
                {
                    char c = (char)('A' + i);
                    string kbdLayoutName = "KeyboardLayout" + c;
                    keyboardLayout = Utils.UtilsFilesData.TargetReadXmlToClass<KeyboardGrid>(kbdLayoutName + ".xml");
                    if (keyboardLayout != null)
                    {
                        Grid? grid = CreateLayout(keyboardLayout, kbdLayoutName);
                        if (grid != null)
                        {
                            // Every layout starts hidden, and ChangedLayoutName below makes
                            // exactly one visible.
                            grid.IsVisible = false;
                            gridKeyboards.Children.Add(grid);
                            keyboardLayout.grid = grid;
                            keyboardLayout.name = kbdLayoutName;
                            kbdLayouts[kbdLayoutName] = keyboardLayout;
                        }
                    }
                }
            }
            catch
            {
                // An exception stops the loop, so layouts after the failing one are not loaded,
                // while those already added are kept.
                await Application.Current.MainPage.DisplayAlert("!!! Načítání dat !!!", "Chyba při načítání dat / souboru klávesnice: '" + kbdName + "'", "OK");
            }
            finally
            {
                // It runs on both success and failure, so the package is closed before the method
                // continues.
                Utils.UtilsFilesData.TargetClose();
            }

            // null selects KeyboardLayoutA; if A was not loaded, ChangedLayoutName returns early
            // and every layout stays hidden.
            ChangedLayoutName(null);
        }

        //+++ GetKeyboardLayout +++
        public static Microsoft.Maui.Controls.Grid CreateLayout(KeyboardGrid keyboardLayout, string kbdLayoutName)
        {
            // The Grid uses default definitions, so all rows and all columns share the space
            // equally.
            Microsoft.Maui.Controls.Grid grid = new Microsoft.Maui.Controls.Grid();

            for (int i = 0; i < keyboardLayout.Layout.Rows; i++)
            {
                grid.AddRowDefinition(new RowDefinition());
            }
            for (int i = 0; i < keyboardLayout.Layout.Columns; i++)
            {
                grid.AddColumnDefinition(new ColumnDefinition());
            }

            // The loop index, not a count of added views, goes into ClassId, so skipped keys (type
            // None or an image that fails to load) keep the indexes aligned with Keys.
            for (int i = 0; i < keyboardLayout.Keys.Length; i++)
            {
                var keyboardLayoutKey = keyboardLayout.Keys[i];
                View? element = null;
                if (keyboardLayoutKey.Design.KeyType.HasFlag(KeyboardGridKey.KeyDesignPrms.EnKeyType.Image))
                {
                    // The image is read from the still-open keyboard package, so CreateLayout must
                    // run between TargetOpen and TargetClose.
                    element = Utils.UtilsFilesData.TargetReadImage(keyboardLayoutKey.Design.Image);
                }
                else if (keyboardLayoutKey.Design.KeyType.HasFlag(KeyboardGridKey.KeyDesignPrms.EnKeyType.Text))
                {
                    element = new Microsoft.Maui.Controls.Label() { Text = keyboardLayoutKey.Design.TextShow, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    // Font size comes from the dynamic resource KeyboardKeySizeValue, so changing
                    // that resource resizes all text keys at once.
                    element.SetDynamicResource(Microsoft.Maui.Controls.Label.FontSizeProperty, "KeyboardKeySizeValue");
                }
                if (element != null)
                {
                    Border border = new Border()
                    {
                        Stroke = Microsoft.Maui.Controls.Brush.Black,
                        StrokeThickness = 2,
                        Margin = new Microsoft.Maui.Thickness(1),
                        Padding = new Microsoft.Maui.Thickness(3),
                        Content = element
                    };
                    // The inner view ignores input so the tap reaches the Border that carries the
                    // recognizer and the ClassId.
                    element.InputTransparent = true;
                    border.ClassId = kbdLayoutName + "|" + i.ToString();
                    border.GestureRecognizers.Add(keyGestureRecognizer);

                    if (keyboardLayoutKey.Design.BackColor != null) border.BackgroundColor = keyboardLayoutKey.Design.BackColor;
                    grid.Children.Add(border);
                    // This converts from 1-based positions; for example Row 2, Column 3 goes to
                    // grid row 1, column 2.
                    Microsoft.Maui.Controls.Grid.SetRow(border, keyboardLayoutKey.Position.Row - 1);
                    Microsoft.Maui.Controls.Grid.SetColumn(border, keyboardLayoutKey.Position.Column - 1);
                    if (keyboardLayoutKey.Position.ColumnSpan > 1) Microsoft.Maui.Controls.Grid.SetColumnSpan(border, keyboardLayoutKey.Position.ColumnSpan);
                }
            }

            grid.BackgroundColor = keyboardLayout.Design.BackColor;
            return grid;
        }

        /// <summary>
        /// null means KeyboardLayoutA. The name of the KeyboardLayoutNext action means the layout
        /// after the active one. Any other string is used as a layout name.
        /// </summary>
        public static void ChangedLayoutName(string? kbdLayoutName)
        {
            //+++ nacteni instrukce pro navigaci +++
            if (kbdLayoutName == null) kbdLayoutName = ModeWriteConsts.EnKbdAction.KeyboardLayoutA.ToString();
            if (kbdLayoutName == ModeWriteConsts.EnKbdAction.KeyboardLayoutNext.ToString())
            {
                // kbdLayoutAct must already hold a layout name that parses as an enum member; if
                // it is null, Enum.Parse throws.
                ModeWriteConsts.EnKbdAction key = Enum.Parse<ModeWriteConsts.EnKbdAction>(kbdLayoutAct);
                key++;
                // If the next enum member is not loaded, selection wraps to A; for example from
                // KeyboardLayoutB with C not loaded the result is KeyboardLayoutA.
                if (!kbdLayouts.Keys.Contains(key.ToString())) key = ModeWriteConsts.EnKbdAction.KeyboardLayoutA;
                kbdLayoutName = key.ToString();
            }

            //+++ najedem na cilovy layout a vsechny ostatni skryji +++
            if (!kbdLayouts.Keys.Contains(kbdLayoutName)) return;
            kbdLayoutAct = kbdLayoutName;
            foreach (KeyboardGrid layout in kbdLayouts.Values)
            {
                // Visibility is exclusive: only the layout whose name matches becomes visible.
                layout.grid.IsVisible = (layout.name == kbdLayoutAct);
            }
        }

        /// <summary>
        /// With toggle, the target case is the opposite of the active layout's: UpperCase active
        /// gives LowerCase, and anything else gives UpperCase. Without toggle, prm is used as
        /// passed.
        /// </summary>
        public static void ChangedLayoutType(bool toggle, KeyboardGrid.LayoutPrms.EnLayoutPrms prm = KeyboardGrid.LayoutPrms.EnLayoutPrms.None)
        {
            if (toggle)
            {
                // An indexer lookup, so kbdLayoutAct must name a loaded layout, or this throws.
                if (kbdLayouts[kbdLayoutAct].Layout.Prms.HasFlag(KeyboardGrid.LayoutPrms.EnLayoutPrms.UpperCase))
                {
                    prm = KeyboardGrid.LayoutPrms.EnLayoutPrms.LowerCase;
                }
                else
                {
                    prm = KeyboardGrid.LayoutPrms.EnLayoutPrms.UpperCase;
                }
            }

            //+++ najedem na cilovy layout a vsechny ostatni skryji +++
            foreach (KeyboardGrid layout in kbdLayouts.Values)
            {
                // Every layout with the flag becomes visible. HasFlag(None) is true, so with None
                // every layout shows.
                layout.grid.IsVisible = layout.Layout.Prms.HasFlag(prm);
                // When several layouts match, the last one in dictionary order becomes the active
                // one.
                if (layout.grid.IsVisible) kbdLayoutAct = layout.name;
            }
        }

        /// <summary>
        /// Layouts are searched in dictionary order, or only kbdLayout when one is given. The first
        /// key whose TextOut equals text exactly (case included) is returned, and null if none
        /// matches.
        /// </summary>
        public static KeyboardGridKey? FindKeyboardKey(string text, string? kbdLayout = null)
        {
            KeyboardGridKey? keyboardLayoutKey = null;
            foreach (string kbdLayoutKey in kbdLayouts.Keys)
            {
                if (kbdLayout == null || kbdLayoutKey == kbdLayout)
                {
                    keyboardLayoutKey = kbdLayouts[kbdLayoutKey].Keys.FirstOrDefault(item => item.Action.TextOut == text);
                    if (keyboardLayoutKey != null) return keyboardLayoutKey;
                }
            }
            return null;
        }

        private static async Task LoadZkratkyFiles()
        {
            // The table is emptied before reloading, so entries from a previous load do not
            // remain.
            zkratky.Clear();

            // Each entry in tasks/write/abvs is treated as a package to open, whether a file or a
            // folder.
            string[]? filesName = Utils.UtilsFilesWork.GetAllDirsAndFiles(Path.Combine(AppThis.Global.GlobalStatic.dirAppDataBase, "tasks", "write", "abvs"), Utils.UtilsFilesWork.EnTargetType.All);
            if (filesName == null || filesName.Length == 0) return;
            foreach (string fileName in filesName)
            {
                try
                {
                    if (Utils.UtilsFilesData.TargetOpen(Path.Combine(AppThis.Global.GlobalStatic.dirAppDataBase, "tasks", "write", "abvs"), fileName))
                    {
                        string[]? lines = Utils.UtilsFilesData.TargetReadTxtLines("Main.txt");
                        // An empty or missing Main.txt throws on purpose, so the catch below shows
                        // an alert naming this package.
                        if (lines == null || lines.Length == 0) throw new Exception();

                        string? key = null;
                        string? value = null;
                        foreach (string line in lines)
                        {
                            // Lines starting with "!" are skipped; of the rest, only "FILE"
                            // entries are used, and each names a text file read from the same open
                            // package.
                            if (!line.StartsWith("!"))
                            {
                                (key, value) = Utils.UtilsFiles01.GetHashKeySpaceValue(line);
                                if (key != null && value != null)
                                {
                                    if (key == "FILE")
                                    {
                                        LoadZkratkyFile(value);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    await Application.Current.MainPage.DisplayAlert("!!! Načítání dat !!!", "Chyba při načítání dat / souboru zkratek: '" + fileName + "'", "OK");
                }
                finally
                {
                    // This closes each package before the next opens, and it also runs when
                    // TargetOpen failed or an alert was shown.
                    Utils.UtilsFilesData.TargetClose();
                }
            }
        }

        /// <summary>
        /// Reads one abbreviation file from the open package. Each line is split at its first
        /// space; for example "abc  hello world" becomes key "ABC" and value "hello world".
        /// </summary>
        private static void LoadZkratkyFile(string fileName)
        {
            string[]? lines = Utils.UtilsFilesData.TargetReadTxtLines(fileName);
            if (lines == null || lines.Length == 0) return;
            foreach (string line in lines)
            {
                // A line without a space (an empty line too) holds no abbreviation and is skipped.
                if (!line.StartsWith("!") && line.Contains(' '))
                {
                    int index = line.IndexOf(' ');
                    string key = line.Substring(0, index).Trim();
                    string value = line.Substring(index + 1).Trim();
                    // The key is upper-cased and an existing key is not overwritten, so across all
                    // files the first definition loaded wins.
                    if (!zkratky.ContainsKey(key.ToUpper())) zkratky[key.ToUpper()] = value;
                }
            }
        }

        /// <summary>
        /// The lookup is exact against upper-cased keys, so callers must pass the abbreviation in
        /// upper case: "ABC" is found where "abc" returns null. It also returns null when nothing
        /// is loaded.
        /// </summary>
        public static string? GetZkratka(string zkratka)
        {
            if (zkratky.Count == 0 || !zkratky.ContainsKey(zkratka)) return null;
            return zkratky[zkratka];
        }

        /// <summary>
        /// Signature of OnKeyEvent, which KeyHit calls with the tapped key for every action except
        /// layout switches and Exit.
        /// </summary>
        public delegate void DelKeyEvent(KeyboardGridKey key);
    }
    //--- ModeWriteMain ---
}
