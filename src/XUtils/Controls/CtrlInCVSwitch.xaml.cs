/*
 * Shows a label and a switch above a container of views, and shows or hides the container's views
 * to match the switch. Text is copied into the label. Value sets the switch and picks which views
 * are visible. ContentItem fills the container, with a StackLayout's children added one by one in
 * its place. Turning the switch writes the new state back into Value and raises ValueChanged.
 */
using System.Runtime.CompilerServices;
using XUtils.Converters;
using XUtils.Others;

namespace XUtils.Controls;

public partial class CtrlInCVSwitch : ContentView
{
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(CtrlInCVSwitch),
            string.Empty,
            BindingMode.OneWay,
            propertyChanging: (bindable, oldValue, newValue) =>
            {
                (bindable as CtrlInCVSwitch).labelLocal.Text = newValue as string;
            });

    public string Text
    {
        get => GetValue(TextProperty) as string;
        set => SetValue(TextProperty, value);
    }

    public static readonly BindableProperty ValueProperty =
        BindableProperty.Create(
            nameof(Value),
            typeof(bool?),
            typeof(CtrlInCVSwitch),
            null,
            BindingMode.TwoWay,
            propertyChanging: (bindable, oldValue, newValue) =>
            {
                var ctrl = bindable as CtrlInCVSwitch;
                // A null value is treated as off before the cast, since casting null to bool
                // throws.
                newValue ??= false;
                ctrl.switchLocal.IsToggled = (bool) newValue;
                // Uses newValue rather than Value, because Value still returns the old state
                // during propertyChanging.
                ctrl.SetVisibility((bool) newValue);
            },
            defaultValueCreator: (bindable) =>
            {
                (bindable as CtrlInCVSwitch).SetVisibility(false);
                // Sets visibility for the off state first; SetVisibility returns at once while the
                // container is still empty.
                return false;
            }
            );

    public bool Value
    {
        // A binding can store null, which reads as off.
        get => (bool?)GetValue(ValueProperty) ?? false;
        set
        {
            SetValue(ValueProperty, value);
            // Only code that sets Value through this property raises the event; bindings write
            // through SetValue and skip it.
            ValueChanged?.Invoke(this, null);
        }
    }

    public static readonly BindableProperty ContentItemProperty =
        BindableProperty.Create(
            nameof(ContentItem),
            typeof(View),
            typeof(CtrlInCVSwitch),
            null,
            BindingMode.OneWay,
            propertyChanging: (bindable, oldValue, newValue) =>
            {
                var ctrl = bindable as CtrlInCVSwitch;
                // Earlier content is cleared, so each assignment replaces the views rather than
                // adding to them.
                ctrl.contentItems.Children.Clear();
                if (newValue?.GetType() == typeof(StackLayout))
                {
                    foreach (View itemNew in (newValue as StackLayout).Children)
                    {
                        ctrl.contentItems.Children.Add(itemNew);
                    }
                }
                else if (newValue != null)
                {
                    ctrl.contentItems.Children.Add(newValue as View);
                }
                // Newly added views get the visibility that matches the current state straight
                // away.
                ctrl.SetVisibility(ctrl.Value);
            }
            );

    public View ContentItem
    {
        get => GetValue(ContentItemProperty) as View;
        set => SetValue(ContentItemProperty, value);
    }

    public event EventHandler ValueChanged;

    public CtrlInCVSwitch()
    {
        InitializeComponent();
    }

    private void SwitchOnToggled(object sender, ToggledEventArgs e)
    {
        // Set through the property itself, so listeners are told once, here.
        SetValue(ValueProperty, (sender as Switch).IsToggled);
        ValueChanged?.Invoke(this, null);
    }

    private void SetVisibility(bool value)
    {
        if (contentItems.Children.Count == 0)
        {
            return;
        }
        // When the state is on, a view with ClassId "True" is shown and views with "False" or any
        // other ClassId are hidden. Views without a ClassId keep their visibility.
        List<View> views = VisualTreeUtils01.FindVisualChildren<View>(contentItems, contentItems);
        if (views == null || views.Count == 0)
        {
            return;
        }
        foreach (var itemView in views)
        {
            // An exception on one view is swallowed so the loop still reaches the rest.
            try
            {
                if (!String.IsNullOrWhiteSpace(itemView.ClassId))
                {
                    if (value && itemView.ClassId == "True")
                    {
                        itemView.IsVisible = true;
                    }
                    else if (!value && itemView.ClassId == "False")
                    {
                        itemView.IsVisible = true;
                    }
                    else
                    {
                        itemView.IsVisible = false;
                    }
                }
            }
            catch 
            {
            }
        }
    }

}
