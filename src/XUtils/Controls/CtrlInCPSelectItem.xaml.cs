/*
 * Shows a modal page that lists the choices of a DataInOutUni01, rebuilt on each appearance. It
 * puts in its own OnSelect handler that restores the caller's handler, forwards the choice to it
 * and then closes the page.
 */
using System;

using Microsoft.Maui.Controls;


namespace XUtils.Controls;

public partial class CtrlInCPSelectItem : ContentPage
{
    DataInOutUni01.DelOnSelect onSelectOld;

    public CtrlInCPSelectItem(DataInOutUni01 dataInOut)
    {
        InitializeComponent();

        vcluItems.dataInOut = dataInOut;

        onSelectOld = dataInOut.OnSelect;


        vcluItems.dataInOut.OnSelect = async (data) =>
        {
            // vcluItems.dataInOut is the same object as dataInOut, so the caller's handler has to
            // be put back before forwarding.
            dataInOut.OnSelect = onSelectOld;

            if (dataInOut.OnSelect != null)
            {
                dataInOut.OnSelect(data);
            }

            // Zavreme aktualni stranku:
            await Navigation.PopModalAsync();
        };

    }



    protected override void OnAppearing()
    {
        base.OnAppearing();
        vcluItems.Init();
    }
}
