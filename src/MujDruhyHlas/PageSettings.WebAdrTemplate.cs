/*
 * Builds the row template for a list of web addresses on the settings page: each item becomes a
 * ViewCell holding a bordered two-row grid. The top row has a checkbox bound to Enable, an entry
 * bound to Name and a delete button. The bottom row holds an entry bound to Url. Enable also gates
 * editing of both entries and the button, so unchecking a row freezes it. Clicks on the button go
 * to WebAdrActionOnClicked, with the row's item attached.
 */
namespace MujDruhyHlas
{
    public partial class PageSettings : ContentPage
    {
        private DataTemplate CreateWebAdrTemplate()
        {
            // The factory lambda runs once per created cell, so every row gets its own controls,
            // and all bindings resolve against that cell's BindingContext, the list item.
            return new DataTemplate(() =>
            {
                var border = new Border();
                object borderStyle;
                // Page resources are tried first, then application-wide ones; if neither has the
                // key, the border keeps its default look. The lookup happens once at creation, so
                // a later resource swap does not restyle it.
                if (Resources.TryGetValue("StyleCtrlsBorderFrame", out borderStyle)
                    || (Application.Current?.Resources.TryGetValue("StyleCtrlsBorderFrame", out borderStyle) ?? false))
                {
                    // If the resource exists but is not a Style, the cast yields null and no style
                    // is applied.
                    border.Style = borderStyle as Style;
                }

                // Star weights 10/80/10 split the width proportionally, for example 400 units into
                // 40, 320 and 40 before padding.
                var grid = new Grid
                {
                    Padding = new Thickness(2, 2, 2, 0),
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto)
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(new GridLength(10, GridUnitType.Star)),
                        new ColumnDefinition(new GridLength(80, GridUnitType.Star)),
                        new ColumnDefinition(new GridLength(10, GridUnitType.Star))
                    }
                };

                var enableCheckBox = new CheckBox
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(enableCheckBox, 0);
                Grid.SetColumn(enableCheckBox, 0);
                // CheckBox.IsChecked binds two-way by default, so toggling writes straight back to
                // the item's Enable.
                enableCheckBox.SetBinding(CheckBox.IsCheckedProperty, "Enable");
                grid.Children.Add(enableCheckBox);

                var nameLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(20, 0, 20, 0)
                };
                Grid.SetRow(nameLayout, 0);
                Grid.SetColumn(nameLayout, 1);

                var nameLabel = new Label
                {
                    Text = "Nazev: ",
                    HorizontalOptions = LayoutOptions.Start
                };
                // Unlike the border, labels use a dynamic resource, so they restyle if that
                // resource is replaced later.
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "StyleCtrlsLabelBoldCenterV2");
                nameLayout.Children.Add(nameLabel);

                var nameEntry = new Entry
                {
                    Margin = new Thickness(20, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                nameEntry.SetBinding(Entry.TextProperty, "Name");
                nameEntry.SetBinding(VisualElement.IsEnabledProperty, "Enable");
                nameLayout.Children.Add(nameEntry);
                grid.Children.Add(nameLayout);

                var deleteButton = new Button
                {
                    Text = "Smazat",
                    Margin = new Thickness(5),
                    ClassId = "Del"
                };
                Grid.SetRow(deleteButton, 0);
                Grid.SetColumn(deleteButton, 2);
                deleteButton.SetBinding(VisualElement.IsEnabledProperty, "Enable");
                // The "." path binds the whole item, so the click handler can read which row's
                // data the button belongs to.
                deleteButton.SetBinding(Button.CommandParameterProperty, ".");
                deleteButton.Clicked += WebAdrActionOnClicked;
                grid.Children.Add(deleteButton);

                var urlLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(20, 0, 20, 0)
                };
                Grid.SetRow(urlLayout, 1);
                Grid.SetColumn(urlLayout, 0);
                // Spanning all three columns lets the address use the full row width, including
                // space under the checkbox and button.
                Grid.SetColumnSpan(urlLayout, 3);

                var urlLabel = new Label
                {
                    Text = "Adresa: ",
                    HorizontalOptions = LayoutOptions.Start
                };
                urlLabel.SetDynamicResource(VisualElement.StyleProperty, "StyleCtrlsLabelBoldCenterV2");
                urlLayout.Children.Add(urlLabel);

                var urlEntry = new Entry
                {
                    Margin = new Thickness(20, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                urlEntry.SetBinding(Entry.TextProperty, "Url");
                urlEntry.SetBinding(VisualElement.IsEnabledProperty, "Enable");
                urlLayout.Children.Add(urlEntry);
                grid.Children.Add(urlLayout);

                border.Content = grid;

                // The grid is wrapped in a ViewCell because list cells must be Cell objects, not
                // plain views.
                return new ViewCell { View = border };
            });
        }
    }
}
