/*
 * Builds the row template for the list: each cell is a thin separator line above a three-column
 * grid holding an icon glyph, the item's label text and an action glyph. Every visible value binds
 * to a property of the row's item. Tapping anywhere on the grid runs the item's CallbackCommand.
 * Fonts, sizes, colors and the color converter are read from application resources each time a
 * cell is built, so those keys must exist by then.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Controls
{
    public partial class ListControl : ContentView
    {
        /// <summary>
        /// Each call returns a new template, and its factory lambda runs once for every cell the
        /// list creates, so each row gets its own views and gesture.
        /// </summary>
        private static DataTemplate CreateActionItemTemplate() =>
            new DataTemplate(() =>
            {
                // A height of 1 plus a top margin of 1 makes the separator take 2 units above the
                // grid.
                var separator = new BoxView
                {
                    BackgroundColor = (Color)Application.Current.Resources["AlphaGray100"],
                    HeightRequest = 1,
                    Margin = new Thickness(0, 1, 0, 0)
                };

                var tapGesture = new TapGestureRecognizer();
                // Binding the parameter to "." passes the whole row item to the command, not a
                // single property.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CallbackCommand"));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var iconLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(iconLabel, 0);
                iconLabel.SetBinding(Label.TextProperty, new Binding("Icon"));
                // A hidden icon leaves column 0 empty unless the text label's bound column and
                // span move into it.
                iconLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsIconVisible"));
                iconLabel.FontFamily = (string)Application.Current.Resources["FontAwesome"];
                iconLabel.FontSize = (double)Application.Current.Resources["MidFontSize"];
                // All three labels share this converter on the same TextColor property, so their
                // colors stay matched.
                iconLabel.SetBinding(Label.TextColorProperty, new Binding(
                    "TextColor",
                    converter: (IValueConverter)Application.Current.Resources["ListItemTemplateColorConverter"]));

                var textLabel = new Label();
                // Column and span come from the item. For example, LabelColumn 0 with
                // LabelColumnSpan 2 puts the text across the icon and text columns.
                textLabel.SetBinding(Grid.ColumnProperty, new Binding("LabelColumn"));
                textLabel.SetBinding(Grid.ColumnSpanProperty, new Binding("LabelColumnSpan"));
                textLabel.VerticalTextAlignment = TextAlignment.Center;
                textLabel.SetBinding(Label.TextProperty, new Binding("Label"));
                textLabel.FontSize = (double)Application.Current.Resources["MidFontSize"];
                textLabel.SetBinding(Label.TextColorProperty, new Binding(
                    "TextColor",
                    converter: (IValueConverter)Application.Current.Resources["ListItemTemplateColorConverter"]));

                var actionLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The action glyph sits in the last column and uses the same icon font as column
                // 0.
                Grid.SetColumn(actionLabel, 2);
                actionLabel.SetBinding(Label.TextProperty, new Binding("Action"));
                actionLabel.FontFamily = (string)Application.Current.Resources["FontAwesome"];
                actionLabel.FontSize = (double)Application.Current.Resources["MidFontSize"];
                actionLabel.SetBinding(Label.TextColorProperty, new Binding(
                    "TextColor",
                    converter: (IValueConverter)Application.Current.Resources["ListItemTemplateColorConverter"]));

                // Columns split 1:8:1. At a width of 315, minus 15 of padding, that gives 30, 240
                // and 30.
                var grid = new Grid
                {
                    HeightRequest = 40,
                    Padding = new Thickness(10, 0, 5, 0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = new GridLength(8, GridUnitType.Star)},
                        new ColumnDefinition {Width = GridLength.Star},
                    },
                    GestureRecognizers =
                    {
                        tapGesture
                    },
                    Children =
                    {
                        iconLabel,
                        textLabel,
                        actionLabel
                    }
                };

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Children =
                    {
                        separator,
                        grid
                    }
                };
                // The separator comes first in the stack, so it draws above the grid in every
                // cell.
                return new ViewCell {View = stack};
            });
    }
}
