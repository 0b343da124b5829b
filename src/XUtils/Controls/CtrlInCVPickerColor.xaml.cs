/*
 * A color picker view that shows a caption label and a color box, both kept in step with its
 * bindable Text and Color properties through propertyChanging callbacks. Tapping the value opens a
 * modal CtrlInCPSelectItem page and hands it the caption, the current color and a callback. When
 * that callback runs, it stores the chosen color, which repaints the box, clears itself from the
 * data object and raises ValueChanged.
 */
namespace XUtils.Controls;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using Microsoft.Maui.Graphics.Text;
using static System.Array;
using System.Runtime.CompilerServices;

public partial class CtrlInCVPickerColor : ContentView
{
    public CtrlInCVPickerColor()
    {
        InitializeComponent();
    }

    public string Text
    {
        set => SetValue(TextProperty, value);
        get => (string)GetValue(TextProperty);
    }
    /// <summary>
    /// Two-way binding is the default, so a caption set here flows back to a bound source; the
    /// label is updated in propertyChanging, before the new value is stored.
    /// </summary>
    public static readonly    BindableProperty    TextProperty =    BindableProperty.Create( nameof( Text), typeof( string), typeof( CtrlInCVPickerColor ),
                                                                                             propertyChanging: (bindable, oldValue, newValue) =>{ ( bindable as CtrlInCVPickerColor ).labelLocal.Text = (string)newValue; },
                                                                                             defaultValue: string.Empty, defaultBindingMode: BindingMode.TwoWay);


    public Color Color
    {
        set => SetValue(ColorProperty, value);
        get => (Color)GetValue(ColorProperty);
    }
    /// <summary>
    /// The default value creator also paints the box black, so the box and the property's default
    /// agree before any color is set.
    /// </summary>
    public static readonly    BindableProperty    ColorProperty =    BindableProperty.Create( nameof( Color), typeof( Color), typeof( CtrlInCVPickerColor ),
                                                                                             propertyChanging: (bindable, oldValue, newValue) =>
                                                                                                               {
                                                                                                                   // A null new value is still stored on the property,
                                                                                                                   // but the box keeps the color it showed before.
                                                                                                                   var ctrl = bindable as CtrlInCVPickerColor;
                                                                                                                   if( newValue is not null )
                                                                                                                      ctrl.boxLocal.Color = (Color)newValue;
                                                                                                               },
                                                                                                               defaultValueCreator: bindable => ( bindable as CtrlInCVPickerColor ).boxLocal.Color = Colors.Black,
                                                                                                               defaultValue: Colors.Black, defaultBindingMode: BindingMode.TwoWay);

    private async void OnValueTapped(object sender, EventArgs args)
    {
        // The picker gets the current Color as its items to select; the choice comes back only
        // through the OnSelect callback below, since the page returns nothing.
        var page = new CtrlInCPSelectItem( new DataInOutUni01
                                                    {
                                                        Text          = Text,
                                                        ItemsToSelect = Color,
                                                        OnSelect      =  (data) =>
                                                                         {
                                                                            Color           = (Color)data.ItemSelected ;
                                                                            // Clearing the delegate means the data object no
                                                                            // longer holds the closure that captures this
                                                                            // control.
                                                                            data.OnSelect   = null;  // remove reference
                                                                            // Raised after Color is set, so handlers read the
                                                                            // new color; the sender is this control and the
                                                                            // event args are null.
                                                                            ValueChanged?.Invoke( this, null);
                                                                         }
                                                    } );

        // Pushing the page is the last step; the handler does not wait for a selection, which
        // arrives later through OnSelect.
        await Navigation.PushModalAsync( page ) ;
    }
    /*
        **** Public ****
     */
    public event EventHandler ValueChanged;
}
