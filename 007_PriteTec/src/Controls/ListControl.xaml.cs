using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriteTec.Core.Models.DisplayModels;

namespace PriteTec.Controls
{
    public partial class ListControl : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(ListControl));

        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create("Items", typeof(List<ListControlItem>), typeof(ListControl), null,
                propertyChanged: OnItemsPropertyChanged);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public List<ListControlItem> Items
        {
            get => (List<ListControlItem>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        private static void OnItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ListControl)bindable).ItemsListview.ItemsSource = newValue as List<ListControlItem>;
        }
    }
}
