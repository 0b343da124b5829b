/*
 * Shows sentence data arranged as themes, groups and items, and lets the user move through it by
 * taps or by an external control device. Init applies size settings when ModeSentsMain.reload is
 * set, initializes ModeSentsMain, then shows either the theme list or a group's items.
 * ShowThemeGroupList and ShowThemeGroupItems replace the single child of gSentsData, and Focus,
 * ShowRequiredItemInList, ExtControl and ShowThemeGroupItems then cast that child to a ScrollView
 * holding a StackLayout. Tap navigation keeps its highlight in itemShowNum and elmLast. External
 * control keeps the highlighted row index as text in the StackLayout's ClassId.
 * ModeSentsMain.typZobrazeni records which level is shown, and that level decides what a hit or
 * escape does.
 */
using Microsoft.Maui.Controls.Shapes;

namespace AppThis.ModeSentences;

public partial class ModeSentsContent : ContentView
{
    #region Enums

    /// <summary>
    /// The low four bits, selected by MaskBase, pick the base position, and Select and Round are
    /// flags OR'd on top; for example Number | Select is 0x16, which masks to 6 (Number) with the
    /// Select bit still set.
    /// </summary>
    public enum EnShowItemPos
    {
        None = 0,
        /// <summary>Zobrazit 1. záznam</summary>
        First = 1,
        /// <summary>Zobrazit záznam ve 30%</summary>
        Start = 2,
        /// <summary>Zobrazit záznam uprostřed</summary>
        Center = 3,
        /// <summary>Zobrazit záznam ve 70%</summary>
        End = 4,
        /// <summary>Zobrazit poslední záznam</summary>
        Last = 5,
        /// <summary>Zobrazit záznam dle dodaného čísla</summary>
        Number = 6,
        /// <summary>Zobrazit další/dolní záznam</summary>
        Next = 0x0A,
        /// <summary>Zobrazit předchozí/horní záznam</summary>
        Prev = 0x0B,
        /// <summary>Maska bázpvých hodnot</summary>
        MaskBase = 0x0F,
        /// <summary>Vybrat zobrazený záznam</summary>
        Select = 0x10,
        /// <summary>Použít cyklování</summary>
        Round = 0x20,
    }

    /// <summary>
    /// Same layout as EnShowItemPos: the low nibble is the base action and Round is a flag; Hit and
    /// None fall to the default branch of ExtControlItem, so they leave the highlighted index
    /// unchanged.
    /// </summary>
    public enum EnItemAct
    {
        None = 0,
        /// <summary>Zobrazit 1. záznam</summary>
        First = 1,
        /// <summary>Zobrazit další záznam</summary>
        Down = 2,
        /// <summary>Zobrazit předchozí záznam</summary>
        Up = 3,
        /// <summary>Stisk záznamu</summary>
        Hit = 4,
        /// <summary>Odejít z režimu</summary>
        Leave = 5,
        /// <summary>Maska bázpvých hodnot</summary>
        MaskBase = 0x0F,
        /// <summary>Použít cyklování</summary>
        Round = 0x10,
    }
    #endregion


    #region Last selected item
    /// <summary>
    /// Number built from digits tapped on the number pad; it is reset by "X" and after a tap on a
    /// position rectangle.
    /// </summary>
    private int itemNumber;
    /// <summary>
    /// Zero-based index of the row last shown by ShowRequiredItemInList; Next and Prev step from
    /// this value.
    /// </summary>
    private int itemShowNum;
    /// <summary>
    /// Row last scrolled to; its background is cleared on the next call, so it must be a Label.
    /// </summary>
    private Element elmLast;
    #endregion


    #region Constructor

    /// <summary>
    ///     Konstruktor
    /// </summary>
    public ModeSentsContent()
    {
        this.InitializeComponent();
    }
    #endregion



    #region Methods for this control

    /// <summary>
    ///     Vyčistí komponentu
    /// </summary>
    public void Clear()
    {
        // Removes the shown view first, then clears ModeSentsMain's state.
        gSentsData.Children.Clear();

        ModeSentsMain.Clear();
    }


    /// <summary>
    ///     Inicializuje komponentu
    /// </summary>
    public async Task Init()
    {
        // Size settings are applied only when reload is set, and reload is cleared at the end of
        // Init, so later calls skip this block until it is set again.
        if (ModeSentsMain.reload)
        {
            // Velikostní nastavení
            lPrev.FontSize = lInfo.FontSize = lNext.FontSize = Global.GlobalSetup.Data.SentsBarFontSize;
            gSentsFastGoto.IsVisible = Global.GlobalSetup.Data.SentsFastGoto;
            // With fast goto on, column 3 gets a star width from the settings; otherwise an
            // absolute width of 0 collapses it.
            gSentsMain.ColumnDefinitions[3].Width = new GridLength(Global.GlobalSetup.Data.SentsFastGoto ? Global.GlobalSetup.Data.SentsFastGotoWidth : 0, Global.GlobalSetup.Data.SentsFastGoto ? GridUnitType.Star : GridUnitType.Absolute);

            gSentsNumbers.IsVisible = Global.GlobalSetup.Data.SentsNumsShowYes;
            if (Global.GlobalSetup.Data.SentsNumsShowYes)
            {
                // The numbers font size is stored in the view's resources under this key, so
                // anything that looks up that key gets the configured size.
                this.Resources["NumsFontSizeValue"] = Global.GlobalSetup.Data.SentsNumsFontSize;
            }
        }

        // Awaited before anything is shown, because both display paths below read
        // ModeSentsMain.ThemeGroupItem.
        await ModeSentsMain.Init();

        // In special-key mode the theme list opens with its first row selected. Otherwise the
        // items are shown directly: EnSetAction.This when reload was set, TotalFirst when it was
        // not.
        if (Global.GlobalSetup.Data.ExtControlType.HasFlag(Global.GlobalConsts.EnExtControlType._SpecKey))
        {
            ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme, true);
        }
        else
        {
            ShowThemeGroupItems(ModeSentsMain.reload ? Utils.UtilsThemeGroupItem.EnSetAction.This : Utils.UtilsThemeGroupItem.EnSetAction.TotalFirst);
        }

        ModeSentsMain.reload = false;
    }


    /// <summary>
    ///     Nastaví/Zruší vybrání souboru v komponentě inicializovaném seznamem
    /// </summary>
    /// <param name="select">Mám vybrat / Zrušit vybrání (true)</param>
    public void Focus(bool select)
    {
        // Same layout assumption as ExtControl: the first child must be a ScrollView with a
        // StackLayout; without loaded data there is nothing to select.
        if (!ModeSentsMain.ThemeGroupItem.IsData) return;
        // Passing true resets the external-control highlight to row 0; passing false clears every
        // row and empties the stored index.
        var scrollView = (ScrollView)this.gSentsData.Children[0];
        StackLayout stLay = (StackLayout)(scrollView.Content);

        if (select)
        {
            ExtControlItem(EnItemAct.First, stLay);
        }

        if (!select)
        {
            ExtControlItem(EnItemAct.Leave, stLay);
        }
    }


    /// <summary>
    ///     Project tap
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Event params</param>
    private void NavigationOnTapped(object sender, TappedEventArgs e)
    {
        // The tapped label's ClassId chooses previous group, next group or the group list; any
        // other value is ignored.
        string prms = ((Label)sender).ClassId;

        switch (prms)
        {
            case "Prev":
                ShowThemeGroupItems(Utils.UtilsThemeGroupItem.EnSetAction.Prev);
                break;
            case "Next":
                ShowThemeGroupItems(Utils.UtilsThemeGroupItem.EnSetAction.Next);
                break;
            case "List":
                {
                    ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Group);
                }
                break;
            default: break;
        }
    }


    /// <summary>
    ///     Zobrazí seznam skupin Témat
    /// </summary>
    /// <param name="action">Zobrazit Seznam skupin/Seznam témat</param>
    /// <param name="selectFirst">Nastavit zaměření na 1. položku</param>
    public void ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems action, bool selectFirst = false)
    {
        // Without data nothing is redrawn, so the previous content and info text stay on screen.
        if (!ModeSentsMain.ThemeGroupItem.IsData) return;

        // Themes show "[Témata]"; groups show the active theme's short name followed by
        // "[Skupiny]".
        lInfo.Text = action == Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme ? "[Témata]" : ModeSentsMain.ThemeGroupItem.ThemeValues[ModeSentsMain.ThemeGroupItem.ThemeActive].NameShort + " / " + "[Skupiny]";

        // Zobrazím seznam Skupin nebo seznam Témat
        gSentsData.Children.Clear();
        // Tapping a group row makes it the active group and shows its items. Tapping a theme row
        // makes it active and opens its group list, with the first row preselected only in
        // special-key mode.
        var stackLayout = ModeSentsMain.ThemeGroupItem.CreateThemeGroupList(action, Global.GlobalSetup.Data.SentsListFontSize, Global.GlobalSetup.Data.SentsListNumbers, (type, index) =>
        {
            if (type == Utils.UtilsThemeGroupItem.EnThemeGroupItems.Group)
            {
                ModeSentsMain.ThemeGroupItem.ThemeValues[ModeSentsMain.ThemeGroupItem.ThemeActive].groupActive = index;
                ShowThemeGroupItems(Utils.UtilsThemeGroupItem.EnSetAction.This);
            }
            else if (type == Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme)
            {
                ModeSentsMain.ThemeGroupItem.ThemeActive = index;
                ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Group, Global.GlobalSetup.Data.ExtControlType.HasFlag(Global.GlobalConsts.EnExtControlType._SpecKey));
            }
        });
        // Wrapping in a ScrollView keeps the ScrollView/StackLayout shape that the other methods
        // cast to.
        var scrollView = new ScrollView { Content = stackLayout, };

        gSentsData.Children.Add(scrollView);

        // Už nejsou Položky
        lPrev.IsEnabled = lNext.IsEnabled = false;

        // The shown level is recorded only with an external device, so that ExtControl knows
        // whether a hit opens a theme or a group. Passing 1 with Number selects the first row,
        // because Number is 1-based.
        if (Global.GlobalSetup.Data.ExtControlType.HasFlag(Global.GlobalConsts.EnExtControlType._ExtDev))
        {
            ModeSentsMain.typZobrazeni = action;

            if (selectFirst)
            {
                ShowRequiredItemInList(EnShowItemPos.Number | EnShowItemPos.Select, 1);
            }
        }
    }


    /// <summary>
    ///     Zpracuje požadavek
    /// </summary>
    /// <param name="extraAction"></param>
    /// <param name="extraPrms"></param>
    public bool ExtraActionThemeGroup(string extraAction, string extraPrms)
    {
        // Only "AppGoTo" is handled, with theme and group names read from the parameter string;
        // any other action returns false, and a handled one returns true.
        if(extraAction == "AppGoTo")
        {
            ShowThemeGroupItems(Utils.UtilsThemeGroupItem.EnSetAction.Name, Utils.UtilsFiles01.GetPrmByName(extraPrms, "Theme"), Utils.UtilsFiles01.GetPrmByName(extraPrms, "Group"));
        }
        else
        {
            return false;
        }

        return true;
    }


    /// <summary>
    ///     Zobrazí položku(y)
    /// </summary>
    /// <param name="action">Zobrazit předchozí/následující/dodaný záznam/první/první z datumu</param>
    /// <param name="theme">Téma (Název)</param>
    /// <param name="group">Skupina (Název)</param>
    public void ShowThemeGroupItems(Utils.UtilsThemeGroupItem.EnSetAction action, string theme = null, string group = null)
    {
        // Without data a red bold message replaces the content, and the method returns before any
        // external-device setup.
        if (!ModeSentsMain.ThemeGroupItem.IsData)
        {
            gSentsData.Children.Clear();
            gSentsData.Children.Add(new Label() { Text = "" +
                "Nejsou dostupné žádné 'Věty'!\n" +
                "Přejdete do nastavení:\n" +
                @"- Použijte výchozí z aplikace" + "\n" +
                @"- Stáhněte potřebné z WWW", FontSize = Global.GlobalSetup.Data.SentsListFontSize, FontAttributes = FontAttributes.Bold, TextColor = Colors.Red, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center });
            return;
        }

        // The content is rebuilt only when SetThemeGroupActive returns true for this action and
        // these names.
        if (ModeSentsMain.ThemeGroupItem.SetThemeGroupActive(action, theme, group))
        {
            gSentsData.Children.Clear();

            int iGroupActive = ModeSentsMain.ThemeGroupItem.ThemeValues[ModeSentsMain.ThemeGroupItem.ThemeActive].groupActive;

            // The group's own stored view is added instead of a newly built one.
            gSentsData.Children.Add(ModeSentsMain.ThemeGroupItem.ThemeValues[ModeSentsMain.ThemeGroupItem.ThemeActive].groups[iGroupActive].ve);
            lInfo.Text = ModeSentsMain.ThemeGroupItem.ThemeValues[ModeSentsMain.ThemeGroupItem.ThemeActive].NameShort + " / " + ModeSentsMain.ThemeGroupItem.ThemeValues[ModeSentsMain.ThemeGroupItem.ThemeActive].groups[iGroupActive].NameShort;

            // For example, with 5 groups and index 0 active, Prev is disabled and Next enabled;
            // with index 4 active, Next is disabled.
            lPrev.IsEnabled = iGroupActive > 0;
            lNext.IsEnabled = iGroupActive < ModeSentsMain.ThemeGroupItem.ThemeValues[ModeSentsMain.ThemeGroupItem.ThemeActive].groups.Count - 1;
        }

        // This runs whether or not the content was replaced above, so it acts on whatever child
        // gSentsData holds.
        if (Global.GlobalSetup.Data.ExtControlType.HasFlag(Global.GlobalConsts.EnExtControlType._ExtDev))
        {
            ModeSentsMain.typZobrazeni = Utils.UtilsThemeGroupItem.EnThemeGroupItems.Items;

            // The group's view is reused, so the index it kept from an earlier visit is reset too.
            ExtControlItem(EnItemAct.First, (StackLayout)((ScrollView)this.gSentsData.Children[0]).Content);
            // After the index reset, row 1 (index 0) is also highlighted and recorded in
            // itemShowNum and elmLast.
            ShowRequiredItemInList(EnShowItemPos.Number | EnShowItemPos.Select, 1);
        }
    }


    /// <summary>
    ///     Zobrazí dodanou položku
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Atributy události 'Tap'</param>
    private void ShowRequiredItemOnTapped(object sender, TappedEventArgs e)
    {
        // The rectangle's ClassId must name an EnShowItemPos member, such as "Center", or
        // Enum.Parse throws. itemNumber is then reset, so the next digit tap starts a new number.
        EnShowItemPos action = Enum.Parse<EnShowItemPos>(((Rectangle)sender).ClassId);

        ShowRequiredItemInList(action);

        itemNumber = 0;
    }


    /// <summary>
    ///     Validace velikosti čísla
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Atributy události 'Tap'</param>
    private void NumberOnSizeChanged(object sender, EventArgs e)
    {
    }


    /// <summary>
    ///     Zobrazím vybrané číslo
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Atributy události 'Tap'</param>
    private void NumberOnTapped(object sender, TappedEventArgs e)
    {
        // Digits accumulate in decimal: tapping "1" then "2" gives 0*10+1 = 1, then 1*10+2 = 12,
        // and row 12 is shown. "X" resets the number to 0, and Number then shows the first row.
        string number = ((Label)sender).ClassId;

        if (number == "X")
        {
            itemNumber = 0;
        }
        else
        {
            itemNumber *= 10;
            itemNumber += int.Parse(number);
        }

        ShowRequiredItemInList(EnShowItemPos.Number, itemNumber);
    }


    /// <summary>
    ///     Najde a nastaví zobrazení s pozadím dodané položky
    /// </summary>
    /// <param name="posType">Typ operace</param>
    /// <param name="number">Číslo položky</param>
    private void ShowRequiredItemInList(EnShowItemPos posType, int number = -1)
    {
        // Turns posType and number into a zero-based row index, scrolls to that row, moves the
        // highlight and stores the index for the next call.
        var scrollView = (ScrollView)this.gSentsData.Children[0];
        StackLayout stLay = (StackLayout)scrollView.Content;
        int count = stLay.Children.Count;
        Microsoft.Maui.Controls.View selLbl = null;
        ScrollToPosition pozice = ScrollToPosition.MakeVisible;

        // Positions are derived from the row count; with 10 rows, Start = 10/3 = 3, Center = 10/2
        // = 5, End = 20/3 = 6 and Last = 9, using integer division.
        switch (posType & EnShowItemPos.MaskBase)
        {
            case EnShowItemPos.First:
                number = 0;
                pozice = ScrollToPosition.Start;
                break;
            case EnShowItemPos.Start:
                number = count / 3;
                pozice = ScrollToPosition.Center;
                break;
            case EnShowItemPos.Center:
                number = count / 2;
                pozice = ScrollToPosition.Center;
                break;
            case EnShowItemPos.End:
                number = count * 2 / 3;
                pozice = ScrollToPosition.Center;
                break;
            case EnShowItemPos.Last:
                number = count - 1;
                pozice = ScrollToPosition.End;
                break;

            // Next stays on the last row unless Round is set, in which case it wraps to 0.
            case EnShowItemPos.Next:
                if (itemShowNum < count - 1)
                {
                    itemShowNum++;
                }
                else
                {
                    if (posType.HasFlag(EnShowItemPos.Round)) itemShowNum = 0;
                }

                number = itemShowNum;
                break;
            // Prev never wraps; it stops at row 0.
            case EnShowItemPos.Prev:
                if (itemShowNum > 0)
                {
                    itemShowNum--;
                }
                number = itemShowNum;
                break;
            // Number is 1-based and clamped: 1 maps to index 0, 0 stays 0, and 25 with 10 rows
            // becomes 24 and is then clamped to 9.
            case EnShowItemPos.Number:
                if (number > 0)
                {
                    number--;
                }
                if (number >= count)
                {
                    number = count - 1;
                }
                pozice = ScrollToPosition.Center;
                break;
            default: break;
        }

        selLbl = (Microsoft.Maui.Controls.View)stLay.Children[number];
        // The scroll is started but not awaited, so the highlight below changes while the scroll
        // may still be running.
        scrollView.ScrollToAsync(selLbl, pozice, false);

        // The previous row loses its background even without Select, so a plain move leaves no row
        // highlighted.
        if (elmLast != null)
        {
            ((Label)elmLast).BackgroundColor = Colors.Transparent;
        }

        if (posType.HasFlag(EnShowItemPos.Select))
        {
            // Every non-transparent row is cleared first, which also removes highlights that did
            // not come through elmLast, so one row ends up green.
            foreach (Label l in stLay.Children) if (l.BackgroundColor != Colors.Transparent) l.BackgroundColor = Colors.Transparent;

            ((Label)selLbl).BackgroundColor = Color.FromRgb(180, 250, 180);
        }

        elmLast = selLbl;

        // Uložím poslední číslo
        itemShowNum = number;

        // Typ zobrazení
        switch (ModeSentsMain.typZobrazeni)
        {
            case Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme:
                ModeSentsMain.ThemeGroupItem.ThemeActive = number;
                break;
            case Utils.UtilsThemeGroupItem.EnThemeGroupItems.Group:
                ModeSentsMain.ThemeGroupItem.ThemeValues[ModeSentsMain.ThemeGroupItem.ThemeActive].groupActive = number;
                break;
            default: break;
        }
    }
    #endregion



    #region Extra control

    /// <summary>
    ///     Zpracuje událost - stisk tlačítka upřesňujícího stisk frekventované položky
    /// </summary>
    /// <param name="extAct">Typ stisku</param>
    /// <returns>Odejít (True)</returns>
    public async Task<bool> ExtControl(Global.GlobalConsts.EnExtControl extAct)
    {
        // The data grid's first child is a ScrollView holding a StackLayout. Without loaded data
        // there is nothing to move over, so control goes back to choosing a mode.
        if (!ModeSentsMain.ThemeGroupItem.IsData) return true;
        // Returning true leaves the mode and false stays in it. Down and Next wrap at the bottom
        // because of Round; Up stops at the top row.
        var scrollView = (ScrollView)this.gSentsData.Children[0];
        StackLayout stLay = (StackLayout)scrollView.Content;
        Label lblElm = null;


        switch (extAct)
        {
            case Global.GlobalConsts.EnExtControl.InDown:
            case Global.GlobalConsts.EnExtControl.InNext:

                lblElm = ExtControlItem(EnItemAct.Down | EnItemAct.Round, stLay);

                await scrollView.ScrollToAsync(lblElm, ScrollToPosition.Center, false);

                break;
            case Global.GlobalConsts.EnExtControl.InUp:

                lblElm = ExtControlItem(EnItemAct.Up, stLay);

                await scrollView.ScrollToAsync(lblElm, ScrollToPosition.Center, false);

                break;
            case Global.GlobalConsts.EnExtControl.InHit:

                // Hit does not move the highlight and returns the current row. If no row was
                // highlighted, ExtControlItem first highlights and returns row 0.
                lblElm = ExtControlItem(EnItemAct.Hit, stLay);

                // A row with ClassId "Back" climbs one level: from items to groups, from groups to
                // themes, and from themes out of the mode.
                if (lblElm.ClassId == "Back")
                {
                    switch (ModeSentsMain.typZobrazeni)
                    {
                        case Utils.UtilsThemeGroupItem.EnThemeGroupItems.Items:
                            ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Group, true);
                            break;
                        case Utils.UtilsThemeGroupItem.EnThemeGroupItems.Group:
                            ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme, true);
                            break;
                        case Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme:
                            ExtControlItem(EnItemAct.Leave, stLay);
                            return true;
                        default: break;
                    }
                }
                else
                {
                    // Nevraceli záměrně
                    switch (ModeSentsMain.typZobrazeni)
                    {
                        case Utils.UtilsThemeGroupItem.EnThemeGroupItems.Items:
                            // For group and theme rows, the ClassId is parsed as the group or
                            // theme index; a non-numeric ClassId makes int.Parse throw.
                            await ModeSentsMain.ItemProcess(lblElm);
                            break;
                        case Utils.UtilsThemeGroupItem.EnThemeGroupItems.Group:
                            int groupIndex = int.Parse(lblElm.ClassId);

                            ModeSentsMain.ThemeGroupItem.ThemeValues[ModeSentsMain.ThemeGroupItem.ThemeActive].groupActive = groupIndex;
                            ShowThemeGroupItems(Utils.UtilsThemeGroupItem.EnSetAction.This);
                            break;
                        case Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme:
                            int themeIndex = int.Parse(lblElm.ClassId);

                            ModeSentsMain.ThemeGroupItem.ThemeActive = themeIndex;
                            ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Group, true);
                            break;
                        default: break;
                    }
                }

                break;
            // Escape climbs levels in the same way as a "Back" row.
            case Global.GlobalConsts.EnExtControl.InEsc:
                switch (ModeSentsMain.typZobrazeni)
                {
                    case Utils.UtilsThemeGroupItem.EnThemeGroupItems.Items:
                        ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Group, true);
                        break;
                    case Utils.UtilsThemeGroupItem.EnThemeGroupItems.Group:
                        ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme, true);
                        break;
                    case Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme:
                        ExtControlItem(EnItemAct.Leave, stLay);
                        return true;
                    default: break;
                }
                break;
            // Home clears the highlight and leaves at any level.
            case Global.GlobalConsts.EnExtControl.InHome:
                ExtControlItem(EnItemAct.Leave, stLay);
                return true;
            default:
                break;
        }

        return false;
    }


    /// <summary>
    /// Static, because all its state is kept in the StackLayout: sl.ClassId holds the highlighted
    /// index as text, so a reused group view keeps its position. Returns the highlighted Label, or
    /// null when the layout is missing, empty or nothing is highlighted.
    /// </summary>
    public static Label ExtControlItem(EnItemAct itemAct, StackLayout sl)
    {
        if (sl == null || sl.Children.Count == 0) return null;

        int id = 0;
        int idOld = -1;
        Label lblNew = null;

        try
        {
            // An empty or non-numeric ClassId throws, and the catch keeps idOld at -1. This means
            // no known highlight, so a later change clears every row.
            id = int.Parse(sl.ClassId);
            idOld = id;
        }
        catch
        {
            id = 0;
        }

        switch (itemAct & EnItemAct.MaskBase)
        {
            // idOld = -1 forces all rows to be cleared and row 0 repainted, even if row 0 was
            // already highlighted.
            case EnItemAct.First:
                id = 0;
                idOld = -1;
                break;
            // With 4 rows and index 3, Down | Round wraps to 0; without Round the index stays 3
            // and nothing is repainted.
            case EnItemAct.Down:
                if (id < (sl.Children.Count - 1))
                {
                    id++;
                }
                else
                {
                    if (itemAct.HasFlag(EnItemAct.Round)) id = 0;
                }
                break;
            case EnItemAct.Up:
                if (id > 0)
                {
                    id--;
                }
                break;
            // -1 and -2 always differ, so the block below clears every row and empties ClassId,
            // leaving no highlight.
            case EnItemAct.Leave:
                id = -1;
                idOld = -2;
                break;
            default: break;
        }

        // When the index is unchanged, as with Up at row 0 or with Hit, nothing is repainted and
        // ClassId is kept.
        if (idOld != id)
        {
            // A known old row is cleared on its own; with no known old row, all rows are cleared.
            if (idOld >= 0)
            {
                ((Label)sl.Children[idOld]).Background = Colors.Transparent;
            }
            else
            {
                foreach (Label l in sl.Children)
                {
                    l.Background = Colors.Transparent;
                }
            }

            if (id >= 0)
            {
                lblNew = (Label)sl.Children[id];
                lblNew.Background = Color.FromRgb(180, 250, 180);

                sl.ClassId = id.ToString();
            }
            else
            {
                sl.ClassId = string.Empty;
            }
        }

        // Returns the row at the final index even when it did not change, which is how Hit gets
        // the current row.
        return (id >= 0) ? (Label)sl.Children[id] : null;
    }
    #endregion
}
