/*
 * Gives the list control a bindable title and item list, and derives its height from them so the
 * layout can size it to show every row. Setting Items puts the list into ItemsListview and
 * announces ListHeight, while setting Title announces TitleHeight and ListHeight through the
 * OnPropertyChanged override.
 */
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

        // The list shows all its rows (80 high in each item template) under its title, without scrolling of its own.
        public double TitleHeight => string.IsNullOrEmpty(Title) ? 0 : 40;

        public Thickness TitlePadding => new Thickness(10, 10, 10, 0);

        /// <summary>
        /// For a title "Fruits" and three items, this gives 40 + 3 * 80 = 280; a null Items list
        /// counts as zero rows.
        /// </summary>
        public double ListHeight => TitleHeight + (Items?.Count ?? 0) * 80;

        private static void OnItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ListControl)bindable;
            // Any value that is not a List<ListControlItem> leaves ItemsSource null.
            control.ItemsListview.ItemsSource = newValue as List<ListControlItem>;
            // ListHeight is computed rather than stored, so bindings see the new row count only
            // through this explicit notification.
            control.OnPropertyChanged(nameof(ListHeight));
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only Title is handled here, because Items changes already announce ListHeight from
            // OnItemsPropertyChanged.
            if (propertyName == nameof(Title))
            {
                base.OnPropertyChanged(nameof(TitleHeight));
                base.OnPropertyChanged(nameof(ListHeight));
            }
        }
    }
}
