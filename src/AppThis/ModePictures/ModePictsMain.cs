/*
 * Builds picture pages from text files on disk and reacts to taps and swipes on those pictures.
 * ReadFiles walks every target under the tasks/picts data folder and reads its Main.txt for a
 * theme name and a list of group files. CreateGroup turns each group file into a MAUI view tree
 * plus DataItemPict records. Each created Image is registered in a shared dictionary and given the
 * shared recognizers, so Hit can later find the item behind a tapped image and speak its text or
 * run its extra action. Clear empties the data and sets the reload flag, and Init rebuilds only
 * while that flag is set.
 */
using AppThis.Global;
using MujDruhyHlas;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Maui.Layouts;
using Utils;
using static MujDruhyHlas.MainPage;

namespace AppThis.ModePictures
{
    /// <summary>
    /// All state is static, so the loaded themes, the image map and the recognizers are shared by
    /// every page that shows pictures.
    /// </summary>
    class ModePictsMain
    {
        /// <summary>
        /// Layout kinds named by the TYPE directive of a group file; the file text must match these
        /// names exactly, because Enum.Parse is called without ignoring case and throws on an
        /// unknown name.
        /// </summary>
        enum EnLayoutType { None = 0, SINGLE = 1, GRID = 2, MATRIX = 3, FLOW = 4 }
        /// <summary>
        /// Starts false and is set by Clear; Init reads the picture files only while it is true.
        /// </summary>
        public static bool reload = false;
        /// <summary>
        /// Holds the loaded themes; ReadFiles resets and refills it, and Hit passes it on to
        /// video/audio actions.
        /// </summary>
        public static UtilsThemeGroupItem ThemeGroupItem = new ();
        /// <summary>
        /// One instance serves every picture; its handler takes the tapped image from the sender,
        /// so a single subscription covers all images.
        /// </summary>
        static TapGestureRecognizer imgGestureRecognizer = new ();
        /// <summary>
        /// Maps each created Image to its data item so Hit can find the text, areas and actions for
        /// a tap; CreateGroup fills it, and Clear and ReadFiles empty it.
        /// </summary>
        static Dictionary<Image, DataItemPict> dicts = new();
        /// <summary>
        /// Shared by all pictures outside FLOW layouts; left and right swipes page between groups
        /// through modePictsContent.
        /// </summary>
        static SwipeGestureRecognizer swipeGestureRecognizer = new()
        {
            Direction = SwipeDirection.Left | SwipeDirection.Right
        };
        /// <summary>
        /// Must be set by the content page before swipes do anything, and Hit needs it whenever an
        /// item has an extra action.
        /// </summary>
        public static ModePictsContent modePictsContent = null;
        /// <summary>
        /// Wires the shared recognizers once, before any member of the class is first used.
        /// </summary>
        static ModePictsMain()
        {
            imgGestureRecognizer.Tapped += async (s, e) =>
            {
                Image img = (Image)s;
                // Position relative to the image, which Hit converts into percentages of the image
                // size; when it is null, area matching is skipped.
                Point? p = e.GetPosition(img);
                await Hit(img, p);
            };
            swipeGestureRecognizer.Swiped += (s, e) =>
            {
                if (modePictsContent is null)
                    return;
                // A left swipe asks for the next group and a right swipe for the previous one.
                if (e.Direction == SwipeDirection.Left || e.Direction == SwipeDirection.Right)
                    modePictsContent.NavigationOnTappedStr(e.Direction == SwipeDirection.Left ? "Next" : "Prev");
            };
        }

        // Tap na obrazek: Text action, Extra action, text video/audio
        public static async Task Hit(Image i, Point? point)
        {
            // The image must have been registered by CreateGroup; the indexer throws
            // KeyNotFoundException for any other image.
            DataItemPict dataPict = dicts[i];
            DataItemPictArea dataArea = null;
            if (!(dataPict is null))
            {
                string textToOut = dataPict.OutText;
                // 1) textToOut - oblast nebo obecný
                if (point != null && (dataPict.areas != null))
                {
                    // Converts the tap into whole percentages of the displayed size; for example,
                    // X 150 on a 200-wide image gives 75, and Y 30 on a 100-high image gives 30.
                    // The int cast truncates, and area rectangles are compared in these same 0–100
                    // units.
                    int posXproc = (int)((point.Value.X / i.Width) * 100);
                    int posYproc = (int)((point.Value.Y / i.Height) * 100);
                    // When areas overlap, the first one in file order that contains the point
                    // wins.
                    dataArea = dataPict.areas.FirstOrDefault(e => e.rect.Contains(posXproc, posYproc));
                    if(!(dataArea is null))
                    {
                        // An area's text overrides the picture's text only when it is non-empty;
                        // otherwise the picture's general text is used.
                        if (!string.IsNullOrEmpty(dataArea.OutText))
                            textToOut = dataArea.OutText;
                    }
                }
                // Nothing is spoken when both the area text and the picture text are empty.
                if (!string.IsNullOrEmpty(textToOut))
                    await GlobalStatic.mainPage.HeaderActTextOrSpeak(EnHeaderActionType.Speak, "Zastavit čtení", textToOut);
                // 2) ExtraAction - oblast nebo obecný
                string exAction = dataPict.ExtraAction;
                string exPrms = dataPict.ExtraPrms;
                // An area's action and its parameters replace the picture's as a pair, so an area
                // action is never run with the picture's parameters.
                if (!(dataArea is null))
                {
                    if (!string.IsNullOrEmpty(dataArea.ExtraAction))
                    {
                        exAction = dataArea.ExtraAction;
                        exPrms = dataArea.ExtraPrms;
                    }
                }
                // Handlers are tried in order: theme-group handling in the content page, then
                // video/audio on the main page. The generic extra-parameter handler runs only if
                // both return false.
                if (!string.IsNullOrEmpty(exAction) && !modePictsContent.ExtraActionThemeGroup(exAction, exPrms))
                    if (!GlobalStatic.mainPage.ExtraActionVideoAudio(exAction, exPrms, ThemeGroupItem))
                        await UtilsExtraPrms.ExtraPrms(exAction, exPrms);
            }
        }
        /// <summary>
        /// Drops all loaded data and image mappings, then marks the data to be read again on the
        /// next Init.
        /// </summary>
        public static void Clear()
        {
            ThemeGroupItem.Reset();
            dicts.Clear();
            reload = true;
        }
        /// <summary>
        /// picHeight is passed through to FLOW pictures as their requested height.
        /// </summary>
        public static async Task Init(double picHeight)
        {
            if (reload) await ReadFiles(picHeight);
        }
        static async Task ReadFiles(double picHeight)
        {
            // Clearing first ensures a rebuild never keeps themes or image mappings from an
            // earlier load.
            ThemeGroupItem.Reset();
            dicts.Clear();
            // Asks for both folders and files; nothing is loaded if the folder yields none.
            string[] targetFiles = UtilsFilesWork.GetAllDirsAndFiles(Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "picts"), UtilsFilesWork.EnTargetType.All);
            if (targetFiles == null || targetFiles.Length == 0)
                return;
            foreach (string targetTheme in targetFiles)
            {
                try
                {
                    // TargetOpen makes this target current, so Main.txt and the group file names
                    // are read relative to it until TargetClose runs in finally.
                    if (UtilsFilesData.TargetOpen(Path.Combine(GlobalStatic.dirAppDataBase, "tasks", "picts"), targetTheme))
                    {
                        string[] lines = UtilsFilesData.TargetReadTxtLines("Main.txt");
                        // A target without a usable Main.txt is reported through the catch block
                        // and skipped.
                        if (lines == null || lines.Length == 0) throw new Exception("Neni 'Main' soubor");
                        string[] parts;
                        var (textType, textVal) = ("", "");
                        DataTheme newTheme = null;
                        foreach (var item in lines)
                        {
                            if (item.StartsWith("!")) continue; // Komentář
                            (textType, textVal) = UtilsFiles01.GetHashKeySpaceValue(item);
                            // Lines that the key/value split cannot handle are skipped.
                            if (textType is null || textVal is null) continue;
                            switch (textType)
                            {
                                // The THEME value is "name;short name", and the full name is
                                // reused when no short name is given. Each THEME line replaces
                                // newTheme, so only the last one in a Main.txt is kept.
                                case "THEME":
                                    parts = textVal.Split(';');
                                    newTheme = new DataTheme
                                    {
                                        Name = parts[0],
                                        NameShort = (parts.Length > 1) ? parts[1] : parts[0]
                                    };
                                    newTheme.TargetName = targetTheme;
                                    break;
                                case "FILE":
                                    // The group file is read from the currently open target. A
                                    // FILE line must come after THEME, because the group is added
                                    // to newTheme; groups that come back null are skipped.
                                    DataGroup newGroup = CreateGroup(textVal, picHeight);
                                    if (newGroup != null)
                                    {
                                        newTheme.groups.Add(newGroup);
                                    }
                                    break;
                            }                            
                        }
                        // Themes without any loaded group are not added.
                        if (newTheme != null && newTheme.groups.Count > 0)
                        {
                            ThemeGroupItem.ThemeValues.Add(newTheme);
                        }
                    }
                }
                catch (Exception e)
                {
                    // An error skips only this target; after the alert is closed, the loop
                    // continues with the next one.
                    await Application.Current.MainPage.DisplayAlert("!!! Načítání dat !!!", "Chyba při načítání dat / souboru obrázků: '" + targetTheme + "'\n(" + e.Message + ")", "OK");
                }
                finally
                {
                    // Runs after both success and failure, so each target is closed before the
                    // next one is opened.
                    UtilsFilesData.TargetClose(true);
                }
            }
        }
        /// <summary>
        /// Parses one group file line by line. Lines beginning with "#" set up layout and options
        /// for the lines after them, and any other line adds a picture. GROUP must come before TYPE
        /// and before pictures, and TYPE must come before ROWS, COLS, ROW, FLEX, SEPARATOR and
        /// LABEL. Returns null for an empty or unreadable file.
        /// </summary>
        static DataGroup? CreateGroup(string fileName, double picHeight)
        {
            string[] lines = UtilsFilesData.TargetReadTxtLines(fileName);
            if (lines == null || lines.Length == 0) return null;
            string[] parts;
            var (typeData, typeValue) = ("", "");
            DataGroup? newGroup = null;
            DataItemPict? newItem = null;
            Grid gridLayout = null;
            StackLayout flowLayout = null;
            FlexLayout flexLayout = null;
            Grid gridLayLine = null;
            // Set by BORDER and kept for all later pictures of the group.
            bool pictsWithBorder = false;
            // Stays None until TYPE; a picture read before TYPE is registered but added to no
            // layout.
            EnLayoutType layType = EnLayoutType.None;
            foreach (var item in lines)
            {
                if (string.IsNullOrWhiteSpace(item)) continue; // Blank
                if (item.StartsWith("!")) continue; // Komentář

                if (item.StartsWith("#"))
                {
                    (typeData, typeValue) = UtilsFiles01.GetHashKeySpaceValue(item);
                    switch (typeData)
                    {
                        case "GROUP":
                            // Uses the same "name;short name" convention as THEME.
                            parts = typeValue.Split(';');
                            newGroup = new DataGroup
                            {
                                Name = parts[0],
                                NameShort = (parts.Length > 1) ? parts[1] : parts[0]
                            };
                            break;
                        case "TYPE":
                            // SINGLE, MATRIX and GRID share one centred Grid, while FLOW uses a
                            // vertical stack inside a scroll view with an always-visible scroll
                            // bar. The chosen view becomes the group's root view.
                            layType = Enum.Parse<EnLayoutType>(typeValue);
                            switch(layType)
                            {
                                case EnLayoutType.SINGLE:
                                case EnLayoutType.MATRIX:
                                case EnLayoutType.GRID:
                                    gridLayout = new Grid
                                    {
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.Center,
                                    };
                                    newGroup.ve = gridLayout;
                                    break;
                                case EnLayoutType.FLOW:
                                    flowLayout = new StackLayout
                                    {
                                        Orientation = StackOrientation.Vertical,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        InputTransparent = true
                                    };
                                    newGroup.ve = new ScrollView
                                    {
                                        Content = flowLayout,
                                        Orientation = ScrollOrientation.Vertical,
                                        VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                                    };
                                    break;
                            }
                            break;
                        case "ROWS":
                            // Adds the given number of equal rows to the grid.
                            for (int i = 0; i < int.Parse(typeValue); i++)
                            {
                                gridLayout.RowDefinitions.Add(new RowDefinition());
                            }
                            break;
                        case "COLS":
                            // In a GRID layout the COLS value is ignored, and the line starts a
                            // new row holding its own inner grid, just like ROW. In SINGLE and
                            // MATRIX it adds that many columns.
                            if (layType == EnLayoutType.GRID)
                            {
                                gridLayout.RowDefinitions.Add(new RowDefinition());
                                gridLayLine = new Grid
                                {
                                    HorizontalOptions = LayoutOptions.Center,
                                };
                                gridLayout.Children.Add(gridLayLine);
                                Grid.SetRow(gridLayLine, gridLayout.RowDefinitions.Count - 1);
                            }
                            else
                            {
                                for (int i = 0; i < int.Parse(typeValue); i++)
                                {
                                    gridLayout.ColumnDefinitions.Add(new ColumnDefinition());
                                }
                            }
                            break;
                        case "ROW":
                            // Starts a new row of the GRID layout; each later picture gets its own
                            // column in this row's inner grid, so rows can hold different numbers
                            // of pictures.
                            gridLayout.RowDefinitions.Add(new RowDefinition());
                            gridLayLine = new Grid
                            {
                                HorizontalOptions = LayoutOptions.Center,
                            };
                            gridLayout.Children.Add(gridLayLine);
                            Grid.SetRow(gridLayLine, gridLayout.RowDefinitions.Count - 1);
                            break;
                        case "FLEX":
                            // Starts a new wrapping block in the FLOW stack; later pictures go
                            // into this block until the next FLEX.
                            flexLayout = new FlexLayout
                            {
                                Wrap = FlexWrap.Wrap,
                                JustifyContent = FlexJustify.Center,
                                AlignItems = FlexAlignItems.Center,
                                VerticalOptions = LayoutOptions.Start,
                                AlignContent = FlexAlignContent.Start,
                                Direction = FlexDirection.Row,
                                Margin = 10,
                            };
                            flowLayout.Children.Add(flexLayout);
                            break;
                        case "SEPARATOR":
                            // A horizontal rule in the FLOW stack, with its thickness taken from
                            // the setup.
                            flowLayout.Children.Add(new Microsoft.Maui.Controls.Shapes.Rectangle
                            {
                                HorizontalOptions = LayoutOptions.Fill,
                                Stroke = Brush.Black,
                                StrokeThickness = GlobalSetup.Data.PictsFlowSeparWidth,
                                Margin = new Thickness(20, 0, 20, 0),
                                InputTransparent = true
                            });
                            break;
                        case "LABEL":
                            // Only the created view is used; the second returned value is
                            // discarded.
                            var (label, _) = UtilsFiles01.CreateLabel(typeValue, GlobalSetup.Data.PictsFlowLabelSize);
                            flowLayout.Children.Add(label);
                            break;
                        case "AREA":
                            // The whole line is split, so the first part still contains the
                            // directive key, and the rectangle is matched within it. The second
                            // part is the area's text and the third its extra action. The area
                            // attaches to the most recent picture, so AREA lines follow the
                            // picture they describe; a line without a matching rectangle is
                            // ignored together with its text and action.
                            string[] coord = item.Split(';');
                            DataItemPictArea newArea = null;
                            if (coord != null && coord.Length > 0)
                            {
                                Match match = UtilsFiles01.regexRectAndText.Match(coord[0]);
                                if (match.Success)
                                {
                                    newArea = new DataItemPictArea();
                                    // These bounds are compared in Hit against the tap position
                                    // expressed in percent of the picture size.
                                    newArea.rect.Left = int.Parse(match.Groups["left"].Value);
                                    newArea.rect.Top = int.Parse(match.Groups["top"].Value);
                                    newArea.rect.Right = int.Parse(match.Groups["right"].Value);
                                    newArea.rect.Bottom = int.Parse(match.Groups["bottom"].Value);
                                    if (newItem.areas is null)
                                        newItem.areas = new List<DataItemPictArea>();
                                    newItem.areas.Add(newArea);
                                }
                            }
                            if (newArea != null && coord != null && coord.Length > 1)
                            {
                                (newArea.OutText, newArea.OutPrms) = UtilsFiles01.GetTextAndPrms(coord[1]);
                                newArea.OutType = DataItem.EnOutType.Text;
                            }
                            if (newArea != null && coord != null && coord.Length > 2)
                            {
                                (newArea.ExtraAction, newArea.ExtraPrms) = UtilsFiles01.GetTextAndPrms(coord[2]);
                            }
                            break;

                        case "ROTATE":
                            if (typeValue.ToUpper() == "YES") 
                            {
                                // ROTATE may come before the first picture, so a placeholder item
                                // is made to carry the flag until the next picture's item copies it.
                                if (newItem == null) newItem = new DataItemPict();
                                newItem.Rotate = true;
                            }
                            break;
                        case "BORDER":
                            // Any value other than YES, in any letter case, turns borders off for
                            // the pictures that follow.
                            pictsWithBorder = (typeValue.ToUpper() == "YES");
                            break;
                    }
                }
                else
                {
                    // Image
                    parts = item.Split(';');
                    if (parts == null || parts.Length == 0) continue;
                    Image image = null;
                    // NONE gives an empty Image that still takes a place in the layout and is
                    // registered for taps, leaving a gap.
                    if (parts[0] == "NONE")
                    {
                        image = new Image();
                        image.ClassId = "NONE";
                    }
                    else
                    {
                        // The picture path is relative to the folder of the group file.
                        image = UtilsFiles01.CreateImage(Path.GetDirectoryName(fileName), parts[0]);

                        // Checks the previous item's flag, so a ROTATE line rotates the pictures
                        // that follow it; RotateTo animates the image to -90 degrees over 250 ms.
                        if (newItem != null && newItem.Rotate)
                        {
                            image.RotateTo(-90, 250);
                        }
                    }
                    if (image != null)
                    {
                        // The global setting turns each picture upside down by 180 degrees.
                        if(GlobalSetup.Data.PictsRotateRight)
                        {
                            image.Rotation = 180;
                        }
                        // Pic tap actions
                        image.GestureRecognizers.Add(imgGestureRecognizer);
                        // FLOW pictures get no swipe recognizer, so swiping between groups works
                        // only on the grid-based layouts.
                        if (layType != EnLayoutType.FLOW)
                            image.GestureRecognizers.Add(swipeGestureRecognizer);
                        // The same setup margin is also put on the border from CreateBorder, so a
                        // bordered picture gets it on both the image and the border.
                        image.Margin = new Thickness(GlobalSetup.Data.PictsItemPictMargin);
                        // Copies Rotate from the previous item or from the ROTATE placeholder, so
                        // once set it stays on for every later picture of the group; the
                        // placeholder itself is never added to the group.
                        newItem = new DataItemPict { Rotate = newItem != null && newItem.Rotate };
                        // newGroup must already exist, so GROUP has to come before the first
                        // picture line.
                        newGroup.items.Add(newItem);
                        // Keyed by the Image itself and not by any border around it, because the
                        // tap recognizer sits on the image.
                        dicts[image] = newItem;

                        // A picture line reads "file;text;extra action", and the last two parts
                        // are optional.
                        if (parts.Length > 1)
                        {
                            (newItem.OutText, newItem.OutPrms) = UtilsFiles01.GetTextAndPrms(parts[1]);
                            newItem.OutType = DataItem.EnOutType.Text;
                        }
                        if (parts.Length > 2)
                        {
                            (newItem.ExtraAction, newItem.ExtraPrms) = UtilsFiles01.GetTextAndPrms(parts[2]);
                        }

                        if (layType == EnLayoutType.SINGLE)
                        {
                            image.HorizontalOptions = LayoutOptions.Center;
                            image.VerticalOptions = LayoutOptions.Center;
                            // SINGLE pictures get no row or column, so all of them land in the
                            // first cell of the same grid and overlap.
                            View boxView = pictsWithBorder ? CreateBorder(image) : image;
                            gridLayout.Children.Add(boxView);
                        }
                        else if (layType == EnLayoutType.MATRIX)
                        {
                            image.HorizontalOptions = LayoutOptions.Center;
                            image.VerticalOptions = LayoutOptions.Center;
                            View boxView = pictsWithBorder ? CreateBorder(image) : image;
                            gridLayout.Children.Add(boxView);
                            // Pictures are placed row by row from the child count; with 3 columns,
                            // the fifth picture (index 4) goes to row 1, column 1. COLS must have
                            // been given, because the column count is the divisor.
                            int row = (gridLayout.Children.Count - 1) / gridLayout.ColumnDefinitions.Count;
                            int col = (gridLayout.Children.Count - 1) % gridLayout.ColumnDefinitions.Count;
                            Grid.SetColumn(boxView, col);
                            Grid.SetRow(boxView, row);
                        }
                        else if (layType == EnLayoutType.GRID)
                        {
                            View boxView = pictsWithBorder ? CreateBorder(image) : image;
                            // Each picture adds a column to the current row's inner grid, so ROW
                            // or COLS must come before it.
                            gridLayLine.ColumnDefinitions.Add(new ColumnDefinition());
                            gridLayLine.Children.Add(boxView);
                            Grid.SetColumn(boxView, gridLayLine.ColumnDefinitions.Count - 1);
                        }
                        else if (layType == EnLayoutType.FLOW)
                        {
                            // FLOW pictures take the height passed to Init, and FLEX must come
                            // before them, because they are added to the current flex block.
                            image.HeightRequest = picHeight;
                            View boxView = pictsWithBorder ? CreateBorder(image) : image;
                            flexLayout.Children.Add(boxView);
                        }
                    }
                }
            }
            return newGroup;
        }
        /// <summary>
        /// Wraps a picture in a black border with rounded corners of radius 10; the stroke width
        /// and margin come from the setup.
        /// </summary>
        static Border CreateBorder(View viewContent)
        {
            return new Border
            {
                Content = viewContent,
                Stroke = Brush.Black,
                StrokeThickness = GlobalSetup.Data.PictsItemBordersWidth,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 10 },
                Margin = new Thickness(GlobalSetup.Data.PictsItemPictMargin)
            };
        }
    }
    /// <summary>
    /// Picture item; Rotate is set from ROTATE lines and areas from AREA lines.
    /// </summary>
    class DataItemPict : DataItem
    {
        public bool Rotate { get; set; } = false;
        /// <summary>
        /// Stays null until the first AREA line for this picture, and Hit checks for null before
        /// matching areas.
        /// </summary>
        public List<DataItemPictArea> areas = null;
    }
    class DataItemPictArea : DataItem
    {
        /// <summary>
        /// Bounds in percent of the picture size, filled from the AREA rectangle.
        /// </summary>
        public Rect rect;
    }
}
