/*
 * A labelled picker view that shows a caption and the current value, and opens a modal selection
 * page when the value is tapped. The chosen item comes back through a callback that sets Value,
 * which refreshes the value label, and ValueChanged is then raised. Views supplied through
 * ContentItem are placed in an inner container. Their visibility is driven by SetVisibility, which
 * matches each view's ClassId tokens against Prefix plus a suffix taken from Value.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using XUtils.Attributes;

namespace XUtils.Controls
{
    public partial class CtrlInCVPicker : ContentView
    {
        public CtrlInCVPicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handler runs before the new value is stored and copies it into labelLocal, so the
        /// label only changes on an actual change, not for the empty default.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create
            (
                propertyName: nameof(Text),
                returnType: typeof(string),
                declaringType: typeof(CtrlInCVPicker),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanging: (bindable, oldValue, newValue) =>
                {
                    var item = bindable as CtrlInCVPicker;
                    item.labelLocal.Text = (string)newValue;
                }
            );
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        /// <summary>
        /// The handler picks display text from the type of the new value; null is ignored and
        /// leaves the label as it was.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create
            (
                propertyName: nameof(Value),
                returnType: typeof(object),
                declaringType: typeof(CtrlInCVPicker),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanging: (bindable, oldValue, newValue) =>
                {
                    if (newValue == null) return;
                    var item = bindable as CtrlInCVPicker;

                    // Strings and DataShowItemUni01 return straight after setting the label, so
                    // for them neither the options field nor child visibility is touched.
                    if (newValue.GetType() == typeof(string))
                    {
                        item.valueLocal.Text = (string)newValue;
                        return;
                    }
                    else if (newValue.GetType() == typeof(DataShowItemUni01))
                    {
                        item.valueLocal.Text = ((DataShowItemUni01)newValue).Name;
                        return;
                    }
                    else
                    {
                        // For other types, the Name from the description lookup is shown when the
                        // lookup returns one, otherwise ToString() is shown.
                        var name = AttributesUtils.GetDescriptionAttribute(newValue);
                        if (name != null) item.valueLocal.Text = name.Name;
                        else item.valueLocal.Text = newValue.ToString();
                    }

                    item.values = newValue;
                    var suffix = newValue.ToString();
                    // The suffix is the text after the last dot, or the whole string when there is
                    // no dot (LastIndexOf gives -1, +1 gives 0); "A.B.Fast" yields "Fast".
                    suffix = suffix.Substring(suffix.LastIndexOf('.') + 1);

                    item.SetVisibility(suffix);
                }
            );
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        public static readonly BindableProperty ValuesProperty = BindableProperty.Create
            (
                propertyName: nameof(Values),
                returnType: typeof(object),
                declaringType: typeof(CtrlInCVPicker),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanging: (bindable, oldValue, newValue) =>
                {
                    // Null is ignored, so assigning null later keeps the previously stored options
                    // in the field.
                    if (newValue == null) return;
                    var item = bindable as CtrlInCVPicker;
                    item.values = newValue;
                },
                defaultValueCreator: (bindable) =>
                {
                    // Creating the default runs SetVisibility(null), which matches children
                    // against Prefix alone; the default itself is the boolean false, not null.
                    var item = bindable as CtrlInCVPicker;
                    item.SetVisibility(null);
                    return false;
                }
            );
        public object Values
        {
            get => GetValue(ValuesProperty);
            set => SetValue(ValuesProperty, value);
        }
        public static readonly BindableProperty PrefixProperty = BindableProperty.Create
            (
                propertyName: nameof(Prefix),
                returnType: typeof(string),
                declaringType: typeof(CtrlInCVPicker),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.TwoWay
            );
        public string Prefix
        {
            get => (string)GetValue(PrefixProperty);
            set => SetValue(PrefixProperty, value);
        }
        /// <summary>
        /// The handler first empties contentItems; a StackLayout is unpacked so its children are
        /// added individually, and any other view is added as is.
        /// </summary>
        public static readonly BindableProperty ContentItemProperty = BindableProperty.Create
            (
                propertyName: nameof(ContentItem),
                returnType: typeof(View),
                declaringType: typeof(CtrlInCVPicker),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanging: (bindable, oldValue, newValue) =>
                {
                    var item = bindable as CtrlInCVPicker;

                    item.contentItems.Children.Clear();
                    if (newValue.GetType() == typeof(StackLayout))
                    {
                        foreach (var itemChildren in ((StackLayout)newValue).Children)
                        {
                            item.contentItems.Children.Add((View)itemChildren);
                        }
                    }
                    else
                    {
                        item.contentItems.Children.Add((View)newValue);
                    }
                }
            );
        public View ContentItem
        {
            get => (View)GetValue(ContentItemProperty);
            set => SetValue(ContentItemProperty, value);
        }

        async void OnValueTapped(object sender, EventArgs args)
        {
            // With no options stored, no page opens and ValueChanged is raised at once with null
            // args.
            if (values == null)
            {
                ValueChanged?.Invoke(this, null);
                return;
            }
            var page = new CtrlInCPSelectItem(new DataInOutUni01
            {
                Text = Text,
                ItemsToSelect = values,
                OnSelect = (data) =>
                {
                    // Setting Value runs its changing handler, which updates the value label; the
                    // callback is then removed from the data object after this first use.
                    Value = data.ItemSelected;
                    data.OnSelect = null;
                    ValueChanged?.Invoke(this, null);
                }
            });
            await Navigation.PushModalAsync(page);
        }

        /// <summary>
        /// Raised with null EventArgs, both after a selection and on a tap when no options exist.
        /// </summary>
        public event EventHandler ValueChanged;
        /// <summary>
        /// Options handed to the selection page; also assigned when Value changes to a type other
        /// than string or DataShowItemUni01.
        /// </summary>
        private object values;

        void SetVisibility(string value)
        {
            if (contentItems.Children.Count == 0) return;
            foreach (View item in contentItems.Children)
            {
                // Children with a blank ClassId are never hidden or shown here.
                if (!string.IsNullOrWhiteSpace(item.ClassId))
                {
                    var itemSplited = item.ClassId.Split(' ');
                    // ClassId holds space-separated tokens; with Prefix "opt" and suffix "Fast", a
                    // ClassId of "optFast optSlow" becomes visible and "optSlow" becomes hidden.
                    item.IsVisible = itemSplited.Contains(Prefix + value);
                }
            }
        }

    }
}
