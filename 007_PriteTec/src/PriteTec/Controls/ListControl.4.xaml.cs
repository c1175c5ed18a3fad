using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Controls
{
    public partial class ListControl : ContentView
    {

	    public ListControl ()
        {
            InitializeComponent ();
            BindingContext = this;
            ItemsListview.ItemTemplate = new DataTemplate(() => {
                var ContentHost = new StackLayout ();
                ContentHost.VerticalOptions = LayoutOptions.Center;

                //Line above
                ContentHost.Children.Add(new BoxView { HeightRequest = 1,
                    BackgroundColor = (Color)Resources["AlphaGray100"],
                    Margin = new Thickness(0,1,0,0)});
                
                var Container = new Grid {
                    HeightRequest = 40,
                    Padding = (Thickness)Resources["SwitchGridPadding"],
                };
                Container.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                Container.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("7*") });
                Container.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("2*") });

                var Icon = new Label {
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString ("Center"),
                    FontFamily = (string)Resources["FontAwesome"],
                    FontSize = (double)Resources["MidFontSize"],
                };
                Grid.SetColumn (Icon, 0);
                Icon.SetBinding (Label.TextColorProperty, new Binding { Path="TextColor", Converter = Resources["ListItemTemplateColorConverter"] as IValueConverter });
                Icon.SetBinding (Label.TextProperty, new Binding { Path="Icon"});
                Icon.SetBinding (Label.IsVisibleProperty, new Binding { Path="IsIconVisible"});
                Container.Children.Add(Icon);

                var Title = new Label {
                    FontSize = (double)Resources["MidFontSize"],
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString ("Center"),
                };
                Title.SetBinding (Label.TextColorProperty, new Binding { Path="TextColor", Converter = Resources["ListItemTemplateColorConverter"] as IValueConverter });
                Title.SetBinding (Grid.ColumnProperty, new Binding { Path="LabelColumn"});
                Title.SetBinding (Grid.ColumnSpanProperty, new Binding { Path="LabelColumnSpan"});
                Title.SetBinding (Label.TextProperty, new Binding { Path="Label"});
                Container.Children.Add (Title);

                var Switch = new Switch {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetColumn (Switch, 2);
                Switch.SetBinding (Switch.IsToggledProperty, new Binding { Mode = BindingMode.TwoWay, Path = "Data"});
                Container.Children.Add (Switch);

                ContentHost.Children.Add (Container);

                return new ViewCell { View = ContentHost };
            });
        }
    }
}
