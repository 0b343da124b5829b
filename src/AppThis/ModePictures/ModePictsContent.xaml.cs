/*
 * Shows the picture mode's content area, which holds one of three things: a list of themes, a list
 * of the active theme's groups, or the pictures of the active group. The active theme, group and
 * picture data live in ModePictsMain.ThemeGroupItem, and this view only swaps what is placed in
 * gPictsData and updates the info and Prev/Next labels. Taps on the bar labels, the "AppGoTo"
 * extra action and external control keys (ExtControl) all lead into ShowThemeGroupList or
 * ShowThemeGroupItems. ShowRequiredItemInList then moves a highlight cursor inside whatever is
 * shown. The shown kind (zobrazeno), the two cursor indexes and the highlighted view (viewLast)
 * are shared by all of these, so each show method resets them for the new content.
 */
using CommunityToolkit.Maui.Views;
using AppThis.Global;
using Microsoft.Maui.Layouts;
using System.Collections.Generic;
using Utils;


namespace AppThis.ModePictures;

public partial class ModePictsContent : ContentView
{
    /// <summary>
    /// The low four bits pick a position kind; Select (0x10) is a flag that can be OR-ed onto it,
    /// and MaskBase strips it off. Only the list branch of ShowRequiredItemInList masks the value;
    /// the picture branches compare posType whole, so a value carrying Select matches none of their
    /// cases there.
    /// </summary>
    public enum EnShowItemPos { None = 0, First=1, Start=2, Center=3,End=4,Last=5, Number=6, Next=10,Prev=11,NextSub=12, PrevSub=13, MaskBase=0x0F, Select=0x10}
    /// <summary>
    /// Records which content is in gPictsData: Theme or Group list, or Items (pictures).
    /// ShowRequiredItemInList and ExtControl branch on it, so each show method must set it.
    /// </summary>
    UtilsThemeGroupItem.EnThemeGroupItems zobrazeno = UtilsThemeGroupItem.EnThemeGroupItems.Items;

    /// <summary>
    /// Cursor index: the list entry in list modes, or the row in picture modes.
    /// </summary>
    int itemShowNum=0;
    /// <summary>
    /// Column or position within the current row; only used for pictures.
    /// </summary>
    int itemSubShowNum = 0;
    /// <summary>
    /// The view currently highlighted; its background is reset when the highlight moves.
    /// </summary>
    View? viewLast = null;

    public ModePictsContent()
	{
		InitializeComponent();
	}


    /// <summary>
    /// Empties the displayed content and ModePictsMain's own data together.
    /// </summary>
    public void Clear()
    {
        gPictsData.Children.Clear();
        ModePictsMain.Clear();
    }
    /// <summary>
    /// Prepares the data for the current screen and shows the first content: the theme list when an
    /// external control device is configured, otherwise the active group's pictures.
    /// </summary>
    public async Task Init(double devHeight)
    {

        if (ModePictsMain.reload)
        {
            lInfo.FontSize = lNext.FontSize = lPrev.FontSize = GlobalSetup.Data.PictsBarFontSize;
        }
        // The picture height is a percentage of the device height, e.g. devHeight 800 and
        // PictsItemPictsHeight 25 give 800 * 0.25 = 200.
        await ModePictsMain.Init(devHeight * (GlobalSetup.Data.PictsItemPictsHeight / 100.0));

        if (GlobalSetup.Data.ExtControlType.HasFlag(GlobalConsts.EnExtControlType._ExtDev))
        {
            ShowThemeGroupList(UtilsThemeGroupItem.EnThemeGroupItems.Theme);
        }
        else
        {
            ShowThemeGroupItems(UtilsThemeGroupItem.EnSetAction.This);
        }
        // reload is cleared only after ModePictsMain.Init has read it.
        ModePictsMain.reload = false;
    }
    private void NavigationOnTapped(object sender, TappedEventArgs e)
    {
        // The tapped label's ClassId names the action; the Prev, List and Next labels are wired to
        // this handler.
        NavigationOnTappedStr(((Label)sender).ClassId);
    }

    /// <summary>
    /// Ids other than "Prev", "List" and "Next" are ignored.
    /// </summary>
    public void NavigationOnTappedStr(string strId)
    {
        switch (strId)
        {
            case "Prev":
                ShowThemeGroupItems(UtilsThemeGroupItem.EnSetAction.Prev);
                break;
            case "List":
                ShowThemeGroupList(UtilsThemeGroupItem.EnThemeGroupItems.Group);
                break;
            case "Next":
                ShowThemeGroupItems(UtilsThemeGroupItem.EnSetAction.Next);
                break;
        }
    }

    /// <summary>
    /// Replaces the content with a scrollable list of themes or of the active theme's groups.
    /// ShowRequiredItemInList relies on this layout: a ScrollView as the first child whose content
    /// is a StackLayout of entries.
    /// </summary>
    public void ShowThemeGroupList(UtilsThemeGroupItem.EnThemeGroupItems action, bool selectFirst = false)
    {
        // Without data nothing is changed, so the previous content stays shown.
        if (ModePictsMain.ThemeGroupItem.IsData==false) return;

        lInfo.Text = action == UtilsThemeGroupItem.EnThemeGroupItems.Theme ? "[Témata]":ModePictsMain.ThemeGroupItem.ThemeValues[ModePictsMain.ThemeGroupItem.ThemeActive].NameShort + " / [Skupiny]";

        gPictsData.Children.Clear();
        // The new list starts at its first entry.
        itemShowNum = 0;
        // Picking a group makes it active and shows its pictures; picking a theme makes it active
        // and then lists its groups.
        var stackLayout = ModePictsMain.ThemeGroupItem.CreateThemeGroupList(action, GlobalSetup.Data.PictsListFontSize, GlobalSetup.Data.PictsListNumbers, (type, index) =>
        {
            switch (type)
            {
                case UtilsThemeGroupItem.EnThemeGroupItems.Group:
                    ModePictsMain.ThemeGroupItem.ThemeValues[ModePictsMain.ThemeGroupItem.ThemeActive].groupActive = index;
                    ShowThemeGroupItems(UtilsThemeGroupItem.EnSetAction.This);
                    break;
                case UtilsThemeGroupItem.EnThemeGroupItems.Theme:
                    ModePictsMain.ThemeGroupItem.ThemeActive = index;
                    ShowThemeGroupList(UtilsThemeGroupItem.EnThemeGroupItems.Group);
                    break;
            };
        });
       

        gPictsData.Children.Add(new ScrollView() { Content = stackLayout });

        // Group stepping has no meaning while a list is shown.
        lPrev.IsEnabled = lNext.IsEnabled = false;
        zobrazeno = action;

        if (selectFirst)
        {
            // Number is 1-based, so 1 becomes index 0; this selects the first entry and also
            // writes index 0 back as the active theme or group.
            ShowRequiredItemInList(EnShowItemPos.Number | EnShowItemPos.Select, 1);
        }
    }
    
    /// <summary>
    /// Returns true when the action name is handled here, false otherwise. "AppGoTo" takes the
    /// theme and group names from the parameter string and shows that group.
    /// </summary>
    public bool ExtraActionThemeGroup(string extraAction, string extraPrms)
    {
        switch (extraAction)
        {
            case "AppGoTo":
                ShowThemeGroupItems(UtilsThemeGroupItem.EnSetAction.Name, UtilsFiles01.GetPrmByName(extraPrms, "Theme"), UtilsFiles01.GetPrmByName(extraPrms, "Group"));
                break;
            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Makes a group active through SetThemeGroupActive (this one, previous, next or one looked up
    /// by name) and shows its prebuilt view. With no data loaded, a red message is shown instead.
    /// </summary>
    public void ShowThemeGroupItems(UtilsThemeGroupItem.EnSetAction action, string? theme = null, string? group = null)
    {
        if (ModePictsMain.ThemeGroupItem.IsData==false)
        {
            gPictsData.Children.Clear();
            gPictsData.Children.Add(new Label() { Text ="Nejsou dostupné žádné 'Obrázky'!\nPřejdete do nastavení:\n- Použijte výchozí z aplikace\n- Stáhněte potřebné z WWW", 
                FontSize= GlobalSetup.Data.PictsListFontSize,
                FontAttributes= FontAttributes.Bold,
                TextColor = Colors.Red, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center});
            // Returning here leaves the cursor and zobrazeno unchanged.
            return;
        }
        if (ModePictsMain.ThemeGroupItem.SetThemeGroupActive(action, theme, group))
        {
            gPictsData.Children.Clear();
            // i is the 0-based index of the now active group in the active theme.
            int i = ModePictsMain.ThemeGroupItem.ThemeValues[ModePictsMain.ThemeGroupItem.ThemeActive].groupActive;
            gPictsData.Children.Add(ModePictsMain.ThemeGroupItem.ThemeValues[ModePictsMain.ThemeGroupItem.ThemeActive].groups[i].ve);
            // The position suffix appears only when the theme has more than one group; e.g. i = 2
            // of 5 groups gives " [3/5]".
            lInfo.Text = ModePictsMain.ThemeGroupItem.ThemeValues[ModePictsMain.ThemeGroupItem.ThemeActive].NameShort + " / " +
                        ModePictsMain.ThemeGroupItem.ThemeValues[ModePictsMain.ThemeGroupItem.ThemeActive].groups[i].Name +
                         (ModePictsMain.ThemeGroupItem.ThemeValues[ModePictsMain.ThemeGroupItem.ThemeActive].groups.Count == 1 ? "" : " [" + (i + 1).ToString() + "/" + ModePictsMain.ThemeGroupItem.ThemeValues[ModePictsMain.ThemeGroupItem.ThemeActive].groups.Count.ToString() + "]");
            // Prev is enabled unless the first group is shown, Next unless the last is shown.
            lPrev.IsEnabled = (i > 0);
            lNext.IsEnabled = (i < ModePictsMain.ThemeGroupItem.ThemeValues[ModePictsMain.ThemeGroupItem.ThemeActive].groups.Count - 1);
        }
        // The first move down goes to the first row of pictures, not on from the list's index.
        itemShowNum = -1; itemSubShowNum = 0;
        // This runs even when SetThemeGroupActive returned false, so whatever content is present
        // is then treated as pictures.
        zobrazeno = UtilsThemeGroupItem.EnThemeGroupItems.Items;
    }

    /// <summary>
    /// Moves the highlight. In list modes it works on the entry index, scrolls to the entry and
    /// makes it the active theme or group. In picture modes it moves a row/column cursor through
    /// one of three layouts. When the target does not exist, it keeps the previous position.
    /// </summary>
    public void ShowRequiredItemInList(EnShowItemPos posType, int number=-1)
    {
        if (zobrazeno != UtilsThemeGroupItem.EnThemeGroupItems.Items)
        {
            // List layout as built by ShowThemeGroupList.
            ScrollView scrollView = (ScrollView)gPictsData.Children[0];
            StackLayout sl = (StackLayout)scrollView.Content;
            int _max = sl.Children.Count;
            View? view = null;

            ScrollToPosition _pos = ScrollToPosition.MakeVisible;
            // Fixed positions are fractions of the entry count; with 9 entries First gives 0,
            // Start 9/3 = 3, Center 4, End 18/3 = 6, Last 8.
            switch (posType & EnShowItemPos.MaskBase)
            {
                case EnShowItemPos.First:
                    number = 0;
                    _pos = ScrollToPosition.Start;
                    break;
                case EnShowItemPos.Start:
                    number = _max / 3;
                    _pos = ScrollToPosition.Center;
                    break;
                case EnShowItemPos.Center:
                    number = _max / 2;
                    _pos = ScrollToPosition.Center;
                    break;
                case EnShowItemPos.End:
                    number = (_max * 2) / 3;
                    _pos = ScrollToPosition.Center;
                    break;
                case EnShowItemPos.Last:
                    number = _max - 1;
                    _pos = ScrollToPosition.End;
                    break;
                // Next and Prev stop at the ends instead of wrapping and keep the MakeVisible
                // scroll position.
                case EnShowItemPos.Next:
                    if (itemShowNum < _max - 1) itemShowNum++;
                    number = itemShowNum;
                    break;
                case EnShowItemPos.Prev:
                    if (itemShowNum > 0) itemShowNum--;
                    number = itemShowNum;
                    break;
                // A 1-based number is turned into an index and capped at the last entry, e.g. 12
                // with 9 entries gives 8; 0 stays 0.
                case EnShowItemPos.Number:
                    if (number > 0) number--;
                    if (number >= _max) number = _max - 1;
                    _pos = ScrollToPosition.Center;
                    break;
            }
            
            view = (View)sl.Children[number];

            // The scroll is started but not awaited.
            scrollView.ScrollToAsync(view, _pos, false);
            if (viewLast != null) viewLast.BackgroundColor = Colors.Transparent;

            // Without Select the old highlight is removed and no new one is drawn.
            if (posType.HasFlag(EnShowItemPos.Select))
            {
                // Every remaining highlight in the list is cleared, not just the one in viewLast,
                // so only the chosen entry is green.
                foreach (View item in sl.Children)
                {
                    if (item.BackgroundColor != Colors.Transparent) item.BackgroundColor = Colors.Transparent;
                }
                view.BackgroundColor = Color.FromRgb(180, 250, 180);
            }
            viewLast = view; itemShowNum = number;
            // The cursor also becomes the active theme or group. This lets InHit in ExtControl
            // open whatever the cursor rests on.
            switch (zobrazeno)
            {
                case UtilsThemeGroupItem.EnThemeGroupItems.Group:
                    ModePictsMain.ThemeGroupItem.ThemeValues[ModePictsMain.ThemeGroupItem.ThemeActive].groupActive = number;
                    break;
                case UtilsThemeGroupItem.EnThemeGroupItems.Theme:
                    ModePictsMain.ThemeGroupItem.ThemeActive = number;
                    break;
            }
        }
        else
        {
            View? view = null;
            // The old cursor is saved so that it can be restored when the move finds no target.
            int _showNum = itemShowNum, _showSubNum = itemSubShowNum;
            // Layout where the first child is a Grid: nested Grids are rows and their children are
            // the items.
            if (gPictsData.Children[0] is Grid)
            {
                Grid mainGrid = (Grid)gPictsData.Children[0];
                
                if (mainGrid.Children[0] is Grid)
                {
                    switch (posType)
                    {
                        case EnShowItemPos.First: itemShowNum = 0; itemSubShowNum = 0; break;
                        // Prev and PrevSub at index 0 return at once; Next and NextSub are not
                        // bounded here, and a move past the end is undone when no view is found.
                        case EnShowItemPos.Prev: if (itemShowNum > 0) itemShowNum--; else { return; } itemSubShowNum = 0; break;
                        case EnShowItemPos.Next: itemShowNum++; itemSubShowNum = 0; break;
                        case EnShowItemPos.PrevSub: if (itemSubShowNum > 0) itemSubShowNum--; else { return; }; break;
                        case EnShowItemPos.NextSub: itemSubShowNum++; break;
                    }
                    Grid? grid = null; int _ri=-1, _ci=-1;
                    // Only Grid children count as rows, so other children in mainGrid do not shift
                    // the numbering. itemShowNum of -1 after ShowThemeGroupItems makes the first
                    // Next land on row 0.
                    for (int r = 0; r < mainGrid.Children.Count; r++)
                    {
                        if(mainGrid.Children[r] is Grid)
                        {
                            _ri++;
                            if (_ri == itemShowNum)
                            {
                                grid = (Grid)mainGrid.Children[r];
                                break;
                            }

                        }
                    }
                    if (grid != null)
                    {
                        for (int c = 0; c < grid.Children.Count; c++)
                        {
                            _ci++;
                            if (_ci == itemSubShowNum)
                            {
                                view = (View)grid.Children[c];
                                break;
                            }
                        }
                    }
                    if (view != null)
                    {
                        // The new view is coloured before the previous one is cleared.
                        view.BackgroundColor = Color.FromRgb(180, 250, 180);
                        if (viewLast != null)
                        {
                            if (viewLast != null) viewLast.BackgroundColor = Colors.Transparent;
                        }
                        viewLast = view; 
                    }
                    else
                    {
                        itemShowNum = _showNum; itemSubShowNum = _showSubNum;
                    }
                }

                // Layout of one Grid whose cells hold the images at row/column positions; cells
                // whose ClassId is "NONE" do not count as targets.
                if (mainGrid.Children[0] is Image && mainGrid.Children.Count > 1)
                {
                    switch (posType)
                    {
                        case EnShowItemPos.First:
                            // Scans row by row, left to right, for the first real cell; if none is
                            // found, view stays null and the old cursor is restored.
                            bool _found = false;
                            itemShowNum = 0;
                            while (itemShowNum < mainGrid.RowDefinitions.Count)
                            {
                                itemSubShowNum = 0;
                                while (itemSubShowNum < mainGrid.ColumnDefinitions.Count)
                                {
                                    view = (View)mainGrid.Children.FirstOrDefault((item) => Grid.GetRow((View)item) == itemShowNum && Grid.GetColumn((View)item) == itemSubShowNum && ((View)item).ClassId != "NONE");
                                    if (view != null)
                                    {
                                        _found = true;
                                        break;
                                    }
                                    itemSubShowNum++;
                                }
                                if (_found) break;
                                itemShowNum++;
                            }
                            break;

                        // Moves down in the same column, skipping empty cells, until a cell is
                        // found or the last row is passed. E.g. from row 3 of 4 rows, itemShowNum
                        // becomes 4, no view is found, and the cursor returns to 3.
                        case EnShowItemPos.Next:
                            do
                            {
                                itemShowNum++;
                                view = (View)mainGrid.Children.FirstOrDefault((item) => Grid.GetRow((View)item) == itemShowNum && Grid.GetColumn((View)item) == itemSubShowNum && ((View)item).ClassId != "NONE");
                            }
                            while (view == null && itemShowNum < (mainGrid.RowDefinitions.Count - 1));
                            break;
                        // Moves up, skipping empty cells; from row 0 it tries row -1, finds
                        // nothing, and the cursor is restored.
                        case EnShowItemPos.Prev:
                            do
                            {
                                itemShowNum--;
                                view = (View)mainGrid.Children.FirstOrDefault((item) => Grid.GetRow((View)item) == itemShowNum && Grid.GetColumn((View)item) == itemSubShowNum && ((View)item).ClassId != "NONE");
                            }
                            while (view == null && itemShowNum > 0);
                            break;
                        // Moves right within the row, skipping empty cells, up to the last column.
                        case EnShowItemPos.NextSub:
                            do
                            {
                                itemSubShowNum++;
                                view = (View)mainGrid.Children.FirstOrDefault((item) => Grid.GetRow((View)item) == itemShowNum && Grid.GetColumn((View)item) == itemSubShowNum && ((View)item).ClassId != "NONE");
                            }
                            while (view == null && itemSubShowNum < (mainGrid.ColumnDefinitions.Count - 1));
                            break;
                        // Moves left within the row, skipping empty cells, down to column 0.
                        case EnShowItemPos.PrevSub:
                            do
                            {
                                itemSubShowNum--;
                                view = (View)mainGrid.Children.FirstOrDefault((item) => Grid.GetRow((View)item) == itemShowNum && Grid.GetColumn((View)item) == itemSubShowNum && ((View)item).ClassId != "NONE");
                            }
                            while (view == null && itemSubShowNum > 0);
                            break;
                    }
                    if (view != null)
                    {
                        ((Image)view).BackgroundColor = Color.FromRgb(180, 250, 180);
                        if (viewLast != null && viewLast is Image)
                        {
                            ((Image)viewLast).BackgroundColor = Colors.Transparent;
                        }
                        viewLast = view; 
                    }
                    else
                    {
                        itemShowNum = _showNum; itemSubShowNum = _showSubNum;
                    }
                }

            }
            else if (gPictsData.Children[0] is ScrollView)
            {
                // Layout of a StackLayout inside a ScrollView: each FlexLayout is a row, and its
                // Image children are the items.
                switch (posType)
                {
                    case EnShowItemPos.First: itemShowNum = 0; itemSubShowNum = 0; break;
                    case EnShowItemPos.Prev: if (itemShowNum > 0) itemShowNum--; else { return; } itemSubShowNum = 0; break;
                    case EnShowItemPos.Next: itemShowNum++; itemSubShowNum = 0; break;
                    case EnShowItemPos.PrevSub: if (itemSubShowNum > 0) itemSubShowNum--; else { return; }; break;
                    case EnShowItemPos.NextSub: itemSubShowNum++; break;
                }

                ScrollView scrollView = (ScrollView)gPictsData.Children[0];
                StackLayout sl = (StackLayout)scrollView.Content;
                FlexLayout? fl = null;
                int c = -1, d = -1;
                // Only FlexLayout children count as rows and only Image children as items, so
                // other children do not shift the indexes.
                for (int i = 0; i < sl.Children.Count; i++)
                {
                    if (sl.Children[i] is FlexLayout)
                    {
                        c++;
                        if (c == itemShowNum) 
                        { 
                            fl = (FlexLayout)sl.Children[i];
                            break; 
                        }
                    }
                }
                if (fl != null)
                {
                    for (int i = 0; i < fl.Children.Count; i++)
                    {
                        if (fl.Children[i] is Image)
                        {
                            d++; 
                            if(d== itemSubShowNum) 
                            { 
                                view = (View)fl.Children[i];
                                break; 
                            }
                        }
                    }

                }
                if (view != null)
                {
                    ((Image)view).BackgroundColor = Color.FromRgb(180, 250, 180);
                    // Brings the picture to the centre of the scroll area without animation.
                    scrollView.ScrollToAsync(view, ScrollToPosition.Center, false);
                    if (viewLast != null && viewLast is Image)
                    {
                            ((Image)viewLast).BackgroundColor = Colors.Transparent;
                    }
                    viewLast = view;
                }
                else
                {
                    itemShowNum = _showNum; itemSubShowNum = _showSubNum;
                }

            }
        }
    }
    
    /// <summary>
    /// Maps an external control key to navigation for the shown content. It returns true only for
    /// Esc while the theme list is shown, after removing the highlight; every other path returns
    /// false.
    /// </summary>
    internal async Task<bool> ExtControl(GlobalConsts.EnExtControl action)
    {
        if (zobrazeno == UtilsThemeGroupItem.EnThemeGroupItems.Theme && action == GlobalConsts.EnExtControl.InEsc)
        {
            if (viewLast != null)
            {
                viewLast.BackgroundColor = Colors.Transparent;
                viewLast = null;
            }
            return true;
        }
        switch (action)
        {
            case GlobalConsts.EnExtControl.InDown:
                // Pictures move without the Select flag, which the picture branches do not use;
                // lists pass it so that the moved-to entry is highlighted.
                if (zobrazeno == UtilsThemeGroupItem.EnThemeGroupItems.Items)
                    ShowRequiredItemInList(EnShowItemPos.Next, -1);
                else
                    ShowRequiredItemInList(EnShowItemPos.Next | EnShowItemPos.Select, -1);
                break;
            case GlobalConsts.EnExtControl.InUp:
                if (zobrazeno == UtilsThemeGroupItem.EnThemeGroupItems.Items)
                    ShowRequiredItemInList(EnShowItemPos.Prev, -1);
                else
                    ShowRequiredItemInList(EnShowItemPos.Prev | EnShowItemPos.Select, -1);
                break;

            // Left and right only step within a row of pictures; lists ignore them.
            case GlobalConsts.EnExtControl.InLeft:
                if (zobrazeno == UtilsThemeGroupItem.EnThemeGroupItems.Items)
                    ShowRequiredItemInList(EnShowItemPos.PrevSub, -1);
                break;
            case GlobalConsts.EnExtControl.InRight:
                if (zobrazeno == UtilsThemeGroupItem.EnThemeGroupItems.Items)
                    ShowRequiredItemInList(EnShowItemPos.NextSub, -1);
                break;

            case GlobalConsts.EnExtControl.InHit:
                switch (zobrazeno) 
                {
                    case UtilsThemeGroupItem.EnThemeGroupItems.Theme:
                        // The group list opens with its first entry selected, which also makes
                        // group 0 active.
                        ShowThemeGroupList(UtilsThemeGroupItem.EnThemeGroupItems.Group, true);
                        break;
                    case UtilsThemeGroupItem.EnThemeGroupItems.Group:
                        // The cursor in the group list has already made its entry active, so this
                        // shows that group's pictures.
                        ShowThemeGroupItems(UtilsThemeGroupItem.EnSetAction.This);
                        break;
                    case UtilsThemeGroupItem.EnThemeGroupItems.Items:
                        // A highlighted item is either an Image or a Border whose content is an
                        // Image; either way the Image is passed to ModePictsMain.Hit.
                        if (viewLast != null)
                        {
                            if (viewLast is Image) await ModePictsMain.Hit((Image)viewLast, null);
                            if (viewLast is Border) await ModePictsMain.Hit((Image)((Border)viewLast).Content, null);
                        }
                        break;
                }
                break;
            case GlobalConsts.EnExtControl.InEsc:
                // Esc steps one level up: from pictures to the group list and from groups to the
                // theme list. Each opens with its first entry selected.
                switch (zobrazeno)
                {
                    case UtilsThemeGroupItem.EnThemeGroupItems.Items:
                        ShowThemeGroupList(UtilsThemeGroupItem.EnThemeGroupItems.Group, true);
                        break;
                    case UtilsThemeGroupItem.EnThemeGroupItems.Group:
                        ShowThemeGroupList(UtilsThemeGroupItem.EnThemeGroupItems.Theme, true);
                        break;
                }
                break;
        }
        return false;
    }
}
