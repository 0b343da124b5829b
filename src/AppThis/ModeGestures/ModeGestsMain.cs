/*
 * Loads gesture themes from the app data folder and, for one chosen theme, builds the picture
 * areas (blocks) and the gestures made from them. Clear resets the theme list and sets reload, and
 * Init then rereads every theme folder through ReadFiles into ThemeGroupItem.ThemeValues.
 * CreateGroup reads one theme's Gestures.txt, loads its picture through ModeGestsCanvas.LoadImage,
 * which sets pictureWidth and pictureHeight, and then fills blocks and gestures for the canvas to
 * draw. All of this state is static and shared with ModeGestsCanvas.
 */
using AppThis.Global;
using Microsoft.Maui.Graphics;
using SharpHook;
using System;
using System.Drawing;
using System.Globalization;
using Utils;

namespace AppThis.ModeGestures
{
    class ModeGestsMain
    {
        #region interface

        public static void Clear()
        {
            ThemeGroupItem.Reset();
            reload = true;
        }

        /// <summary>
        /// Reads only while reload is true; the field starts false, so Init does nothing until
        /// Clear has run.
        /// </summary>
        public static async Task Init()
        {
            if (reload)
                await ReadFiles();
        }

        #endregion

        #region private

        /// <summary>
        /// Each entry under tasks/gests is opened as a target and its Main.txt is scanned. A theme
        /// is kept only if it has a THEME line and at least one FILE line.
        /// </summary>
        private static async Task ReadFiles()
        {
            ThemeGroupItem.Reset();
            string[] gests = UtilsFilesWork.GetAllDirsAndFiles(
                Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "gests"),
                UtilsFilesWork.EnTargetType.All);

            if (gests == null || gests.Length == 0)
                return;
            // The try is inside the loop, so a failing entry is reported and the rest still load;
            // the finally closes the target after every entry, even when TargetOpen returned
            // false.
            foreach (string gest in gests)
                try
                {
                    if (UtilsFilesData.TargetOpen(
                        Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "gests"),
                        gest))
                    {
                        // A missing or empty Main.txt throws here, and the catch below turns that
                        // into an alert for this entry.
                        string[] list = UtilsFilesData.TargetReadTxtLines("Main.txt");
                        if (list == null || list.Length == 0)
                            throw new Exception("Neni 'Main' soubor");
                        string line;
                        string hashKey = null, hashValue = null;
                        DataTheme dataTheme = null;
                        for (int i = 0; i < list.Length; i++)
                        {
                            line = list[i];
                            if (line.StartsWith('!'))
                                continue;
                            (hashKey, hashValue) = UtilsFiles01.GetHashKeySpaceValue(line);
                            if (hashKey == null || hashValue == null)
                                continue; // muze byt jen - pokracovani !!
                            switch (hashKey)
                            {
                                case "THEME":
                                    // The value is 'Name;ShortName'. 'Animals;An' gives Name
                                    // Animals and NameShort An, while 'Animals' alone gives
                                    // Animals for both.
                                    string[] values = hashValue.Split(';');
                                    dataTheme = new DataTheme { Name = values[0], NameShort = values.Length > 1 ? values[1] : values[0] };
                                    dataTheme.TargetName = gest;
                                    continue;
                                case "FILE":
                                    // Each FILE line adds one group to the current theme; the text
                                    // after FILE is not read here. A FILE line before any THEME
                                    // line has no theme to add to, and the exception ends this
                                    // entry through the catch.
                                    DataGroup dataGroup = new DataGroup();
                                    if (dataGroup != null)
                                    {
                                        dataTheme.groups.Add(dataGroup);
                                    }
                                    continue;
                                default:
                                    continue;
                            }
                        }
                        // Themes without groups are dropped.
                        if (dataTheme != null)
                            if (dataTheme.groups.Count > 0)
                            {
                                ThemeGroupItem.ThemeValues.Add(dataTheme);
                            }
                    }
                }
                catch (Exception ex)
                {
                    // Awaited inside the loop, so the alerts for failing entries appear one at a
                    // time, each with the entry name and the error message.
                    await Application.Current.MainPage.DisplayAlert("!!! Načítání dat !!!", "Chyba při načítání dat / souboru obrázků: '" + gest + "'\n" + "(" + ex.Message + ")", "OK");
                }
                finally
                {
                    UtilsFilesData.TargetClose();
                }
        }

        #endregion

        #region-- compare B

        /// <summary>
        /// Rebuilds blocks and gestures from the target's Gestures.txt. Each line is 'name value':
        /// names starting with # set the picture, the coordinate mode or the block size, and any
        /// other name is a comma-separated list of cells that form one gesture, whose text is the
        /// value. A setting affects only the lines after it, so #PICTURE and #RESOLUTION must come
        /// before the sizes and the cells. Exceptions are not caught here; the finally closes the
        /// target and the error reaches the caller.
        /// </summary>
        public static void CreateGroup(string targetName)
        {
            blocks.Clear();
            gestures.Clear();

            string name = String.Empty;
            string value = String.Empty;

            // The mode starts as Absolute on each call, but blockWidth and blockHeight are static
            // and are not reset, so a file without #BLOCKSIZE lines keeps the previous sizes (40
            // at start).
            EnFilePosType posType = EnFilePosType.Absolute;
            int posX = 0, posY = 0;
            double doubleX = 0, doubleY = 0;
            int column = 0, row = 0;
            List<OneBlock> gestureBlocks=null;

            if (UtilsFilesData.TargetOpen(
                Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "gests"),
                targetName))
                try
                {
                    string[] list = UtilsFilesData.TargetReadTxtLines("Gestures.txt");
                    if (list == null || list.Length == 0)
                        return;
                    foreach (string line in list)
                    {
                        if (string.IsNullOrWhiteSpace(line) || line.StartsWith("!")) // comment
                            continue;
                        // Splits at the first space. A line with no space gives -1, and Substring
                        // throws.
                        int pos = line.IndexOf(' ');
                        name = line.Substring(0, pos).Trim();
                        value = line.Substring(pos + 1).Trim();
                        if (name == "#NAME")
                            continue;
                        if (name == "#PICTURE")
                        {
                            ModeGestsCanvas.LoadImage(value);
                            continue;
                        }
                        if (name == "#RESOLUTION")
                        {
                            if (value == "ABSOLUTE")
                                posType = EnFilePosType.Absolute;
                            else if (value == "RELATIVE")
                                posType = EnFilePosType.Relative;
                            else if (char.IsLetter(value[0]) && char.IsDigit(value[1]))
                            {
                                column = value[0] - 'A' + 1;
                                row = int.Parse(value.Substring(1));
                                posType = EnFilePosType.Matrix;
                            }
                            continue;
                        }
                        if (name == "#BLOCKSIZEX" || name == "#BLOCKSIZEY")
                        {
                            // Invariant culture, so '2.5' parses the same under every locale.
                            double size = double.Parse(value, CultureInfo.InvariantCulture);
                            switch (posType)
                            {
                                case EnFilePosType.Absolute:
                                    if (name == "#BLOCKSIZEX")
                                        blockWidth = (int)size;
                                    if (name == "#BLOCKSIZEY")
                                        blockHeight = (int)size;
                                    continue;
                                case EnFilePosType.Relative:
                                    // Relative and Matrix use pictureWidth and pictureHeight, so
                                    // the picture size must be set first. Relative sizes are in
                                    // percent of the picture, like Relative positions.
                                    if (name == "#BLOCKSIZEX")
                                        blockWidth = (int)((double)pictureWidth / 100 * size);
                                    if (name == "#BLOCKSIZEY")
                                        blockHeight = (int)((double)pictureHeight / 100 * size);
                                    continue;
                                case EnFilePosType.Matrix:
                                    // Divides the picture by the size, so a 300 px wide picture
                                    // and size 6 give blockWidth 50.
                                    if (name == "#BLOCKSIZEX")
                                        blockWidth = (int)(pictureWidth / size);
                                    if (name == "#BLOCKSIZEY")
                                        blockHeight = (int)(pictureHeight / size);
                                    continue;
                            }
                            continue;
                        }
                        // A new list for each line becomes the key in gestures. List keys compare
                        // by reference, so two lines with the same cells make two separate
                        // entries.
                        gestureBlocks = new List<OneBlock>();
                        string[] cells = name.Split(',');
                        foreach (string item in cells)
                        {
                            // A Matrix cell counts from zero and maps to the center of its grid
                            // cell. With 'B2', a 300x400 picture and grid C4: posX = 300/3*1.5 =
                            // 150 and posY = 400/4*1.5 = 150.
                            if (posType == EnFilePosType.Matrix)
                            {
                                posX = item[0] - 'A';
                                posY = int.Parse(item.Substring(1)) - 1;
                                posX = (int)((double)pictureWidth / column * (posX + 0.5f));
                                posY = (int)((double)pictureHeight / row * (posY + 0.5f));
                            }
                            if (posType == EnFilePosType.Relative)
                            {
                                // A Relative cell such as 'X25Y50' gives percentages after X and
                                // after Y; on an 800x600 picture that is posX 200 and posY 300.
                                doubleX = double.Parse(item.Substring(1, item.IndexOf('Y') - 1), CultureInfo.InvariantCulture);
                                doubleY = double.Parse(item.Substring(item.IndexOf('Y') + 1), CultureInfo.InvariantCulture);
                                posX = (int)((double)pictureWidth / 100 * doubleX);
                                posY = (int)((double)pictureHeight / 100 * doubleY);
                            }
                            if (posType == EnFilePosType.Absolute)
                            {
                                // An Absolute cell such as 'X10Y20' gives picture pixels 10 and 20
                                // directly.
                                posX = int.Parse(item.Substring(1, item.IndexOf('Y') - 1));
                                posY = int.Parse(item.Substring(item.IndexOf('Y') + 1));
                            }
                            // Blocks are keyed by their pixel center, so cells on any line that
                            // land on the same point share one OneBlock.
                            string blockIdent = "X" + posX.ToString() + "Y" + posY.ToString();
                            OneBlock oneBlockSelected = blocks.Find(item => item.Block == blockIdent);
                            if (oneBlockSelected == null)
                            {
                                oneBlockSelected = new OneBlock
                                {
                                    State = OneBlock.EnState.Normal,
                                    Block = blockIdent
                                };
                                
                                // blockWidth and blockHeight act as half sizes, and the rectangle
                                // is centered on the point. A center of 150,150 with both sizes 40
                                // gives X 110, Y 110, 80x80.
                                oneBlockSelected.Rect.X = posX-blockWidth;
                                oneBlockSelected.Rect.Y = posY-blockHeight;
                                oneBlockSelected.Rect.Width = 2 * blockWidth;
                                oneBlockSelected.Rect.Height = 2 * blockHeight;
                                blocks.Add(oneBlockSelected);
                            }
                            gestureBlocks.Add(oneBlockSelected);
                        }
                        gestures[gestureBlocks] = value;
                    }
                }
                finally
                {
                    UtilsFilesData.TargetClose();
                }            
        }

        #endregion

        #region-- privated data

        /// <summary>
        /// How cells and block sizes are read: Absolute as picture pixels, Relative as percent of
        /// the picture, Matrix as cells of a letter-number grid.
        /// </summary>
        private enum EnFilePosType { Absolute, Relative, Matrix }
        
        #endregion

        #region public data

        public static bool reload = false;
        public static UtilsThemeGroupItem ThemeGroupItem =new UtilsThemeGroupItem();

        public static List<OneBlock> blocks = new List<OneBlock>(); // aktualni definice znamych oblasti
        public static Dictionary<List<OneBlock>, string> gestures = new Dictionary<List<OneBlock>, string>(); // aktualni vyhledane gesta
        /// <summary>
        /// Set by ModeGestsCanvas.LoadImage. Until a picture is loaded these are zero, so Relative
        /// and Matrix sizes and positions computed earlier come out as zero.
        /// </summary>
        public static int pictureWidth = 0;
        public static int pictureHeight = 0;
        /// <summary>
        /// Half the width and half the height of a block rectangle, in picture pixels.
        /// </summary>
        public static  int blockWidth = 40;
        static int blockHeight = 40;

        #endregion
    }

    // ----------
    public class OneBlock
    {
        public enum EnState { Normal, Selected }
        public EnState State { get; set; }
        /// <summary>
        /// Built as 'X&lt;posX&gt;Y&lt;posY&gt;' from the block's center in picture pixels, and
        /// used to find an existing block.
        /// </summary>
        public string Block { get; set; } = String.Empty; // "X1Y2"
        /// <summary>
        /// Area in picture pixels; the canvas scales and offsets it when drawing.
        /// </summary>
        public System.Drawing.Rectangle Rect = new();
    }
}
