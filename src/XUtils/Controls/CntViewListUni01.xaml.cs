namespace XUtils.Controls;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Layouts;

public partial class CntViewListUni01 : ContentView
{
    public bool       SelectEnable { get; set; } = true;   // zda lze polozku oznacovat k pouziti

    public DataInOutUni01   dataInOut;          // obecna data vstup-vystup vcetne prvku pro zobrazeni seznamu
    public Border           borderSelected;     // posledni Border Item v seznamu, ktery byl kliknut
    public DataShowItemUni01 dataSelected;      // posledni DataShowItemUni01 v seznamu, ktery byl oznacen

    public CntViewListUni01()
    {
        InitializeComponent();
    }
    public string HeaderText
    {
        set { labelHeader.Text = value; }
    }
    public ListView ListViewItems
    {
        get { return lvItems; }
    }

    public void Init()                  // upravi data pro zobrazeni seznamu a nasetuje seznam
    {
        // Clearing ItemsSource first makes the ListView rebuild its cells even when UpDate returns
        // the same collection instance.
        lvItems.ItemsSource = null;
        dataInOut.UpDate();
        lvItems.ItemsSource = dataInOut.Items;
        if (!String.IsNullOrWhiteSpace(dataInOut.Text)) HeaderText = dataInOut.Text;
    }

    public void DeselectLast()          // nastavi vzhled posledniho pvku seznamu na puvodni 
    {
        if (borderSelected != null && dataSelected != null)
        {
           // A transparent item background would leave the restored border invisible, so light
           // gray is used instead.
           if (dataSelected.Background != Colors.Transparent)
           {
              borderSelected.Background = dataSelected.Background;
              borderSelected.StrokeThickness = 0.7;
           }
           else
           {
              borderSelected.Background = Colors.LightGray;
              borderSelected.StrokeThickness = 0.7;
           }
        }   
        // Cleared even when nothing was restored, so a half-set pair never survives.
        borderSelected = null;
        dataSelected = null;
    }

    private void OnItemTapped(object sender, EventArgs args)   // rychle kliknuti nkterm z prvku v seznamu
    {
        if (!SelectEnable) return;

        // Restore the previous entry before marking the new one, otherwise two entries stay
        // highlighted.
        DeselectLast();
        // The cast relies on each tappable template setting CommandParameter="{Binding .}", so
        // Parameter is the bound item; without it the cast fails or yields null.
        DataShowItemUni01 data = (DataShowItemUni01)((TappedEventArgs)args).Parameter;    // zde je dulezita parametrizace TapGestureRecognizer.CommandParameter v XAML !!!!!!!!!!!!!!!!

        dataSelected = data;
        borderSelected = (Border)sender;
        borderSelected.Background = Colors.LightGreen;
        borderSelected.StrokeThickness = 2;

        if (dataInOut != null && dataInOut.ItemsToSelect != null)       // je nastaven seznam, ktery se edituje
        {
            // Only when ItemsToSelect holds DataShowItemUni01 items is the whole entry returned;
            // any other list type receives data.Value.
            if (dataInOut.ItemsToSelect.GetType() == typeof(List<DataShowItemUni01>))  // specificky DataShowItemUni01
            {
                dataInOut.ItemSelected = data;
            }
            else if (dataInOut.ItemsToSelect.GetType() == typeof(ObservableCollection<DataShowItemUni01>))
            {
                dataInOut.ItemSelected = data;
            }
            else
            {
                dataInOut.ItemSelected = data.Value;
            }
            if (dataInOut.OnSelect != null) dataInOut.OnSelect(dataInOut);
        }
        else
        {
            // This branch also runs when dataInOut is null, so Init must have been given dataInOut
            // before any tap.
            dataInOut.ItemSelected = data;
            if (dataInOut.OnSelect != null) dataInOut.OnSelect(dataInOut);
        }
    } 
}
