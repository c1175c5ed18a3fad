/*
 * Builds the list's row template in code: each row is a ViewCell with a thin separator above a
 * two-column grid holding an icon label and a text label, both bound to the row item. Styling
 * values come from FindStaticResource, which looks in the control's own resources before the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Controls
{
  public partial class ListControl : ContentView
  {
    private DataTemplate CreateListItemTemplate()
    {
      // The factory runs once per created cell, so every row gets its own views and converter
      // lookup.
      return new DataTemplate(() =>
      {
        var colorConverter = (IValueConverter)FindStaticResource("ListItemTemplateColorConverter");

        var separator = new BoxView
        {
          HeightRequest = 1,
          BackgroundColor = (Color)FindStaticResource("AlphaGray100"),
          Margin = new Thickness(0, 1, 0, 0)
        };

        var grid = new Grid
        {
          HeightRequest = 40,
          Padding = new Thickness(10, 0, 5, 0)
        };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        // Star widths split the space 1:9; with 300 units, less 15 of padding, the icon column
        // gets 28.5 and the text 256.5.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

        var iconLabel = new Label
        {
          VerticalTextAlignment = TextAlignment.Center,
          FontFamily = (string)FindStaticResource("FontAwesome"),
          FontSize = (double)FindStaticResource("MidFontSize")
        };
        Grid.SetColumn(iconLabel, 0);
        iconLabel.SetBinding(Label.TextProperty, "Icon");
        iconLabel.SetBinding(VisualElement.IsVisibleProperty, "IsIconVisible");
        iconLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", converter: colorConverter));
        grid.Children.Add(iconLabel);

        var textLabel = new Label
        {
          VerticalTextAlignment = TextAlignment.Center,
          FontSize = (double)FindStaticResource("MidFontSize")
        };
        // Column and span come from the item, so an item can move the text into the icon's column
        // or span both.
        textLabel.SetBinding(Grid.ColumnProperty, "LabelColumn");
        textLabel.SetBinding(Grid.ColumnSpanProperty, "LabelColumnSpan");
        textLabel.SetBinding(Label.TextProperty, "Label");
        textLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", converter: colorConverter));
        grid.Children.Add(textLabel);

        var layout = new StackLayout
        {
          VerticalOptions = LayoutOptions.Center
        };
        layout.Children.Add(separator);
        layout.Children.Add(grid);

        return new ViewCell { View = layout };
      });
    }

    private object FindStaticResource(string key)
    {
      // Keys missing locally fall through to the application dictionary, whose indexer throws when
      // the key is absent there too.
      if (Resources != null && Resources.TryGetValue(key, out var value))
        return value;
      return Application.Current.Resources[key];
    }
  }
}
