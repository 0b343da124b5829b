using System;
using System.Linq;
using System.Threading.Tasks;
using AppThis.Global;
using CommunityToolkit.Maui.Core.Primitives;
using Microsoft.Maui.Animations;
using SharpHook;
using static Utils.UtilsThemeGroupItem;

#if ANDROID
using _Microsoft.Android.Resource.Designer;
using Android.Views.Animations;
#else
#endif

namespace AppThis.ModeWords;

public partial class ModeWordsContent : ContentView
{

    EnThemeGroupItems zobrazeno;
    int itemShowNum;
    
    View viewLast;
    static int lastX = 0, lastY = 0;

    public enum EnShowItemPos : int
    {
        None = 0,
        First = 1,
        Start = 2,
        Center = 3,
        End = 4,
        Last = 5,
        Number = 6,
        Next = 10,
        Prev = 11,
        MaskBase = 15,
        Select = 16,
    }

    public ModeWordsContent()
    {
        InitializeComponent();
    }

    public void Clear()
    {
        gWordsData.Children.Clear();
        ModeWordsMain.Clear();
    }

    public async Task Init(double devHeight)
    {
        if (ModeWordsMain.reload)
        {
            lPrev.FontSize = lInfo.FontSize = lNext.FontSize = GlobalSetup.Data.WordsBarFontSize;
        }
        
        await ModeWordsMain.Init(devHeight * (GlobalSetup.Data.WordsItemPictsHeight / 100d));
        if (GlobalSetup.Data.ExtControlType.HasFlag(GlobalConsts.EnExtControlType._ExtDev))
        {
            ShowThemeGroupList(EnThemeGroupItems.Theme);
        }
        else
        {
            ShowThemeGroupItems(EnSetAction.This);
        }
        ModeWordsMain.reload = false;
    }

    private void NavigationOnTapped(object sender, TappedEventArgs e)
    {

        switch ((sender as Label).ClassId)
        {
            case "Prev":
                ShowThemeGroupItems(EnSetAction.Prev);
                break;
            case "Next":
                ShowThemeGroupItems(EnSetAction.Next);
                break;
            case "List":
                ShowThemeGroupList(EnThemeGroupItems.Group);
                break;
        }

    }

    public void ShowThemeGroupList(EnThemeGroupItems action, bool selectFirst = false)
    {
        if (!ModeWordsMain.ThemeGroupItem.IsData) return;

        lInfo.Text = action == EnThemeGroupItems.Theme ? "[Témata]" : ModeWordsMain.ThemeGroupItem.ThemeValues[ModeWordsMain.ThemeGroupItem.ThemeActive].NameShort + " / [Skupiny]";

        gWordsData.Children.Clear();
        // The new list starts at its first entry.
        itemShowNum = 0;
        StackLayout sl = ModeWordsMain.ThemeGroupItem.CreateThemeGroupList(action, GlobalSetup.Data.SentsListFontSize, GlobalSetup.Data.SentsListNumbers, SLOnTapped);
        gWordsData.Children.Add(new ScrollView() { Content = sl });

        void SLOnTapped(EnThemeGroupItems type, int index)
        {
            switch (type)
            {
                // vyber skupinu
                case EnThemeGroupItems.Group:
                    ModeWordsMain.ThemeGroupItem.ThemeValues[ModeWordsMain.ThemeGroupItem.ThemeActive].groupActive = index;
                    ShowThemeGroupItems(EnSetAction.This);
                    break;
                case EnThemeGroupItems.Theme:
                    ModeWordsMain.ThemeGroupItem.ThemeActive = index;
                    ShowThemeGroupList(EnThemeGroupItems.Group);
                    break;
            }
        }

        if (GlobalSetup.Data.ExtControlType.HasFlag(GlobalConsts.EnExtControlType._ExtDev))
        {
            zobrazeno = action;
            if (selectFirst)
            {
                ShowRequiredItemInList(EnShowItemPos.Number | EnShowItemPos.Select, 1);
            }
        }
    }

    private void ShowThemeGroupItems(EnSetAction action)
    {
        if (!ModeWordsMain.ThemeGroupItem.IsData)
        {
            gWordsData.Children.Clear();
            gWordsData.Children.Add(new Label()
            {
                Text = "Nejsou dostupná žádná 'Slova'!\nPřejdete do nastavení:\n- Použijte výchozí z aplikace\n- Stáhněte potřebné z WWW",
                FontSize = GlobalSetup.Data.WordsListFontSize,
                FontAttributes = FontAttributes.Bold,
                TextColor = Colors.Red,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
            return;
        }

        if (ModeWordsMain.ThemeGroupItem.SetThemeGroupActive(action))
        {
            gWordsData.Children.Clear();
            int activeGroup = ModeWordsMain.ThemeGroupItem.ThemeValues[ModeWordsMain.ThemeGroupItem.ThemeActive].groupActive;
            gWordsData.Children.Add(ModeWordsMain.ThemeGroupItem.ThemeValues[ModeWordsMain.ThemeGroupItem.ThemeActive].groups[activeGroup].ve);
            lInfo.Text = ModeWordsMain.ThemeGroupItem.ThemeValues[ModeWordsMain.ThemeGroupItem.ThemeActive].NameShort + " / " + ModeWordsMain.ThemeGroupItem.ThemeValues[ModeWordsMain.ThemeGroupItem.ThemeActive].groups[activeGroup].Name;
            lPrev.IsEnabled = activeGroup > 0;
            lNext.IsEnabled = activeGroup < ModeWordsMain.ThemeGroupItem.ThemeValues[ModeWordsMain.ThemeGroupItem.ThemeActive].groups.Count - 1;

        }

        zobrazeno = EnThemeGroupItems.Items;

        if (GlobalSetup.Data.ExtControlType.HasFlag(GlobalConsts.EnExtControlType._ExtDev))
        {
            var sv = ((ScrollView)gWordsData.Children[0]);
            var grid = (Grid)sv.Content;

            // Uvolnení všech buněk gridu z označení
            foreach (var item in grid.Children)
            {
                if (item is Label)
                    (item as Label).BackgroundColor = Colors.Transparent;
            }
            
            // výchozí je buňka v prvním řádku prvního sloupce
            foreach (var item in grid.Children)
                if (item is Label)
                {
                    (item as Label).BackgroundColor = Color.FromRgb(180, 250, 180);
                    viewLast = item as View;

                    lastX = Grid.GetColumn(item as View);
                    lastY = Grid.GetRow(item as View);
                    sv.ScrollToAsync(item as Label, ScrollToPosition.Center, false);
                    break;
                }

        }

    }

    public void ShowRequiredItemInList( EnShowItemPos posType, int number = -1)
    {
        var sv = ((ScrollView)gWordsData.Children[0]);
        var sl = (StackLayout)sv.Content;
        int count = sl.Children.Count;
        View item = null;
        ScrollToPosition spos = ScrollToPosition.MakeVisible;

        switch (posType & EnShowItemPos.MaskBase)
        {
            case EnShowItemPos.First:
                number = 0;
                spos = ScrollToPosition.Start;
                break;
            case EnShowItemPos.Start:
                number = count / 3;
                spos = ScrollToPosition.Center;
                break;
            case EnShowItemPos.Center:
                number = count / 2;
                spos = ScrollToPosition.Center;
                break;
            case EnShowItemPos.End:
                number = count * 2 / 3;
                spos = ScrollToPosition.Center;
                break;
            case EnShowItemPos.Last:
                number = count - 1;
                spos = ScrollToPosition.End;
                break;
            case EnShowItemPos.Next:
                if (itemShowNum < count - 1)
                    itemShowNum++;
                number = itemShowNum;
                break;
            case EnShowItemPos.Prev:
                if (itemShowNum > 0)
                    itemShowNum--;
                number = itemShowNum;
                break;
            case EnShowItemPos.Number:
                if (number > 0)
                    number--;
                if (number >= count)
                    number = count - 1;
                spos = ScrollToPosition.Center;
                break;
        }

        item = (View)sl.Children[number];
        
        sv.ScrollToAsync(item, spos, false);

        if (viewLast != null)
            viewLast.BackgroundColor = Colors.Transparent;

        if (posType.HasFlag(EnShowItemPos.Select))
        {
            // odselectuju vse
            foreach (View vi in sl.Children)
            {
                if (vi.BackgroundColor !=Colors.Transparent)
                    vi.BackgroundColor = Colors.Transparent;
            }
            item.BackgroundColor = Color.FromRgb(180, 250, 180);
        }

        viewLast = item;
        itemShowNum = number;

        switch (zobrazeno)
        {
            case EnThemeGroupItems.Theme:
                ModeWordsMain.ThemeGroupItem.ThemeActive = number;
                break;
            case EnThemeGroupItems.Group:
                ModeWordsMain.ThemeGroupItem.ThemeValues[ModeWordsMain.ThemeGroupItem.ThemeActive].groupActive = number;
                break;
        }

    }


    internal async Task<bool> ExtControl(GlobalConsts.EnExtControl action)
    {
        if (zobrazeno == EnThemeGroupItems.Theme && action == GlobalConsts.EnExtControl.InEsc)
        {
            // odznaceni
            if (viewLast != null)
            {
                viewLast.BackgroundColor = Colors.Transparent;
                viewLast = null;
            }
            return true;
        }

        if (zobrazeno == EnThemeGroupItems.Items && action != GlobalConsts.EnExtControl.InEsc)
        {

            var sv = ((ScrollView)gWordsData.Children[0]);
            var grid = (Grid)sv.Content;
            int actColum = lastX, actRow = lastY;
            View item = null;
            
            switch (action)
            {
                case GlobalConsts.EnExtControl.InDown:
                    do
                    {
                        actRow++;
                        item = (View)grid.Children.Where(z => z is Label || z is Image)
                            .FirstOrDefault(item => Grid.GetRow((View)item) == actRow && Grid.GetColumn((View)item) == actColum);

                        if (item != null || actRow >= grid.RowDefinitions.Count - 1) break;
                    } while (true);
                    break;
                case GlobalConsts.EnExtControl.InUp:

                    do
                    {
                        actRow--;
                        item = (View)grid.Children.Where(z => z is Label || z is Image)
                            .FirstOrDefault(item => Grid.GetRow((View)item) == actRow && Grid.GetColumn((View)item) == actColum);

                        if (item != null || actRow <= 0) break;
                    } while (true);
                    break;
                case GlobalConsts.EnExtControl.InRight:
                    do
                    {
                        actColum++;
                        item = (View)grid.Children.Where(z => z is Label || z is Image)
                            .FirstOrDefault(item => Grid.GetRow((View)item) == actRow && Grid.GetColumn((View)item) == actColum);

                        if (item != null || actColum >= grid.ColumnDefinitions.Count - 1) break;
                    } while (true);
                    break;
                case GlobalConsts.EnExtControl.InLeft:
                    do
                    {
                        actColum--;
                        item = (View)grid.Children.Where(z => z is Label || z is Image)
                            .FirstOrDefault(item => Grid.GetRow((View)item) == actRow && Grid.GetColumn((View)item) == actColum);


                        if (item != null || actColum <= 0) break;
                    } while (true);
                    break;
                case GlobalConsts.EnExtControl.InHit:

                    await ModeWordsMain.TextSpeak(viewLast);
                    return false;
            }

            if (item == null)
            {
                return false;
            }


            int oldColum = lastX, oldRow = lastY;
            
            lastX = actColum;
            lastY = actRow;

            
            if (item != null)
            {
                viewLast = item;
            }

            var itemOld = grid.Children.Where(z => z is Label || z is Image).FirstOrDefault(item => Grid.GetRow((View)item) == oldRow && Grid.GetColumn((View)item) == oldColum);

            if (itemOld != null)
            {
                (itemOld as View).BackgroundColor = Colors.Transparent;
            }
            
            
            if (item != null)
            {
                item.BackgroundColor = Color.FromRgb(180, 250, 180);
                sv.ScrollToAsync(item, ScrollToPosition.Center, false);

            }

        }
        else
        {
            switch (action)
            {
                case GlobalConsts.EnExtControl.InDown:
                    ShowRequiredItemInList(EnShowItemPos.Next | EnShowItemPos.Select);
                    break;
                case GlobalConsts.EnExtControl.InUp:
                    // prev
                    ShowRequiredItemInList(EnShowItemPos.Prev | EnShowItemPos.Select);
                    break;
                // Enter; potvrdi posun do nasledujiciho
                case GlobalConsts.EnExtControl.InHit:

                    switch (zobrazeno)
                    {
                        case EnThemeGroupItems.Theme:
                            ShowThemeGroupList(EnThemeGroupItems.Group, true);
                            break;
                        case EnThemeGroupItems.Group:
                            ShowThemeGroupItems(EnSetAction.This);
                            break;
                    }
                    break;
                // Esc; vratim se o jedno menu zpet
                // tzn, pokud je kurzor ve snimcich
                // pak se vratim do seznamu skupin
                // pokud je kurzor v seznamu skupin
                // pak se vratim do seznamu temat
                case GlobalConsts.EnExtControl.InEsc:
                    switch (zobrazeno)
                    {
                        case EnThemeGroupItems.Items:
                            ShowThemeGroupList(EnThemeGroupItems.Group, true);
                            break;
                        case EnThemeGroupItems.Group:
                            ShowThemeGroupList(EnThemeGroupItems.Theme, true);
                            break;
                    }

                    break;
            }
        }
        return false;
    }

}
