/*
 * Connects a list view inside ListControl to item objects and builds, in code, the cell layout
 * that shows each item. Setting ItemsSource passes the value on to ItemsListview, but only if it
 * is a sequence of PriteTecListItem. CreateItemCell builds a row with a thin separator above a
 * 50-unit grid. The grid's labels bind by property name to PriteTecListItem, and a tap runs the
 * item's own command. Every style value comes through FindResource, which checks the control's
 * resources before the application's.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Controls
{
    public partial class ListControl : ContentView
    {
        /// <summary>
        /// Typed as object so any value can be bound here, but the change handler below filters
        /// what reaches the inner list view.
        /// </summary>
        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Nothing is stored apart from the bindable property, so the list view is only updated
        /// when the value actually changes and the handler fires.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                nameof(ItemsSource),
                typeof(object),
                typeof(ListControl),
                null,
                propertyChanged: (bindable, oldVal, newVal) =>
                {
                    var control = (ListControl) bindable;
                    // The as cast gives null for any value that is not an
                    // IEnumerable<PriteTecListItem>, so binding a List<string> leaves the list
                    // view with no items instead of throwing. IEnumerable<T> is covariant, so a
                    // List of a PriteTecListItem subclass still passes.
                    control.ItemsListview.ItemsSource = (newVal as IEnumerable<PriteTecListItem>);

                }
                );

        /// <summary>
        /// Each call builds a fresh set of views. All bindings are plain property paths, so they
        /// resolve against the cell's BindingContext, which must be a PriteTecListItem (or expose
        /// the same property names).
        /// </summary>
        private ViewCell CreateItemCell()
        {
            // One converter instance is shared by the title, subtitle, action and icon color
            // bindings in this cell.
            var colorConverter = (IValueConverter)FindResource("ListItemTemplateColorConverter");

            var separator = new BoxView
            {
                HeightRequest = 1d,
                BackgroundColor = (Color)FindResource("AlphaGray100"),
                Margin = new Thickness(0d, 1d, 0d, 0d)
            };

            // Left padding is 10 and right padding is 5, so a 315-wide row leaves 300 units for
            // the columns.
            var grid = new Grid
            {
                HeightRequest = 50d,
                Padding = new Thickness(10d, 0d, 5d, 0d)
            };
            // Both rows use the default star height, so the 50-unit grid splits into two 25-unit
            // rows. The title takes the top row and the subtitle the bottom row.
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            // Widths are in the ratio 1:8:1, so 300 units of usable width gives columns of 30, 240
            // and 30. These are the icon, text and action columns.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var tap = new TapGestureRecognizer();
            // The tap runs the item's CallbackCommand. The "." path passes the bound item itself
            // as the parameter, so one shared command can tell which row was tapped.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "CallbackCommand");
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            // The recognizer is on the grid only, so tapping the separator above it does not fire
            // the command.
            grid.GestureRecognizers.Add(tap);

            var iconLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = (string)FindResource("FontAwesome"),
                FontSize = (double)FindResource("MidFontSize")
            };
            Grid.SetColumn(iconLabel, 0);
            Grid.SetRow(iconLabel, 0);
            // Spanning both rows centers the icon across the full row height, beside both the
            // title and the subtitle.
            Grid.SetRowSpan(iconLabel, 2);
            iconLabel.SetBinding(Label.TextProperty, "Icon");
            // IsIconVisible defaults to false, so the icon stays hidden unless the item sets it.
            iconLabel.SetBinding(VisualElement.IsVisibleProperty, "IsIconVisible");
            iconLabel.SetBinding(Label.TextColorProperty, new Binding("IconColor", converter: colorConverter));
            grid.Children.Add(iconLabel);

            var titleLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = (double)FindResource("MidFontSize")
            };
            Grid.SetRow(titleLabel, 0);
            // The title's column comes from the item, not from the layout. For example,
            // LabelColumn 0 with LabelColumnSpan 2 lets the text spread over the icon column as
            // well as the middle one.
            titleLabel.SetBinding(Grid.ColumnProperty, "LabelColumn");
            titleLabel.SetBinding(Grid.ColumnSpanProperty, "LabelColumnSpan");
            titleLabel.SetBinding(Label.TextProperty, "Label");
            titleLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", converter: colorConverter));
            grid.Children.Add(titleLabel);

            var subtitleLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = (double)FindResource("SmallFontSize")
            };
            Grid.SetRow(subtitleLabel, 1);
            // These use the same bindings as the title, so the subtitle stays lined up directly
            // under it.
            subtitleLabel.SetBinding(Grid.ColumnProperty, "LabelColumn");
            subtitleLabel.SetBinding(Grid.ColumnSpanProperty, "LabelColumnSpan");
            subtitleLabel.SetBinding(Label.TextProperty, "Subtitle");
            subtitleLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", converter: colorConverter));
            grid.Children.Add(subtitleLabel);

            var actionLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = (string)FindResource("FontAwesome"),
                FontSize = (double)FindResource("MidFontSize")
            };
            Grid.SetColumn(actionLabel, 2);
            Grid.SetRow(actionLabel, 0);
            Grid.SetRowSpan(actionLabel, 2);
            actionLabel.SetBinding(Label.TextProperty, "Action");
            // The action glyph is colored by TextColor, not IconColor, so it always matches the
            // title and subtitle.
            actionLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor", converter: colorConverter));
            grid.Children.Add(actionLabel);

            var stack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            // The separator is added before the grid, so it is drawn above each row's content.
            stack.Children.Add(separator);
            stack.Children.Add(grid);

            return new ViewCell { View = stack };
        }

        private object FindResource(string key)
        {
            // Keys in the control's own dictionary take priority. A key found in neither
            // dictionary goes to the application dictionary's indexer, which is not guarded here.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }

    /// <summary>
    /// Holds the data for one row. Because it derives from BindableObject, changing a property
    /// after the cell is built updates the bound label.
    /// </summary>
    public class PriteTecListItem : BindableObject
    {
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(PriteTecListItem), null);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(PriteTecListItem), null);

        public static readonly BindableProperty SubtitleProperty =
            BindableProperty.Create(nameof(Subtitle), typeof(string), typeof(PriteTecListItem), null);

        public static readonly BindableProperty ActionProperty =
            BindableProperty.Create(nameof(Action), typeof(string), typeof(PriteTecListItem), null);

        /// <summary>
        /// Both colors default to black and reach the labels through the color converter resource,
        /// not directly.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(PriteTecListItem), Color.Black);

        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(PriteTecListItem), Color.Black);

        /// <summary>
        /// Typed as Command rather than ICommand, so only Command instances can be assigned through
        /// this property.
        /// </summary>
        public static readonly BindableProperty CallbackCommandProperty =
            BindableProperty.Create(nameof(CallbackCommand), typeof(Command), typeof(PriteTecListItem), null);

        public static readonly BindableProperty LabelColumnProperty =
            BindableProperty.Create(nameof(LabelColumn), typeof(int), typeof(PriteTecListItem), 0);

        public static readonly BindableProperty LabelColumnSpanProperty =
            BindableProperty.Create(nameof(LabelColumnSpan), typeof(int), typeof(PriteTecListItem), 0);

        public static readonly BindableProperty IconColumnProperty =
            BindableProperty.Create(nameof(IconColumn), typeof(int), typeof(PriteTecListItem), 0);

        public static readonly BindableProperty IconColumnSpanProperty =
            BindableProperty.Create(nameof(IconColumnSpan), typeof(int), typeof(PriteTecListItem), 0);

        public static readonly BindableProperty IsIconVisibleProperty =
            BindableProperty.Create(nameof(IsIconVisible), typeof(bool), typeof(PriteTecListItem), false);

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string Subtitle
        {
            get => (string)GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }
        public string Action
        {
            get => (string)GetValue(ActionProperty);
            set => SetValue(ActionProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }
        public Command CallbackCommand
        {
            get => (Command)GetValue(CallbackCommandProperty);
            set => SetValue(CallbackCommandProperty, value);
        }

        public int LabelColumn
        {
            get => (int)GetValue(LabelColumnProperty);
            set => SetValue(LabelColumnProperty, value);
        }
        public int LabelColumnSpan
        {
            get => (int)GetValue(LabelColumnSpanProperty);
            set => SetValue(LabelColumnSpanProperty, value);
        }

        public int IconColumn
        {
            get => (int)GetValue(IconColumnProperty);
            set => SetValue(IconColumnProperty, value);
        }

        public int IconColumnSpan
        {
            get => (int)GetValue(IconColumnSpanProperty);
            set => SetValue(IconColumnSpanProperty, value);
        }

        public bool IsIconVisible
        {
            get => (bool)GetValue(IsIconVisibleProperty);
            set => SetValue(IsIconVisibleProperty, value);
        }
    }
}
