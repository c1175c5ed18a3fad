/*
 * Builds a StackLayout of templated views, one per source item. The layout is rebuilt whenever the
 * source, the template or an observable source's contents change. Each view's binding context is
 * its item, and a tap sets SelectedItem and runs SelectedCommand. FocusSelection scrolls to the
 * first view whose item marks itself selected.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PriteTec.Core.Models.DisplayModels;
using Xamarin.Forms;

namespace PriteTec.Controls
{
    /// <summary>
    /// A scroll view that lays out one templated view per item of its source; tapping a view selects its item.
    /// </summary>
    public class BindableScrollView : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(BindableScrollView), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(BindableScrollView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((BindableScrollView)bindable).Render());

        /// <summary>
        /// Two-way, so a tapped item written here flows back to the bound view model.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(BindableScrollView), null, BindingMode.TwoWay);

        public static readonly BindableProperty SelectedCommandProperty =
            BindableProperty.Create(nameof(SelectedCommand), typeof(ICommand), typeof(BindableScrollView), null);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ICommand SelectedCommand
        {
            get => (ICommand)GetValue(SelectedCommandProperty);
            set => SetValue(SelectedCommandProperty, value);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var scrollView = (BindableScrollView)bindable;
            // Detaching from the old collection stops its changes from re-rendering this view
            // after the source is replaced. A source that raises no change events is rendered
            // once.
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= scrollView.OnItemsCollectionChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += scrollView.OnItemsCollectionChanged;
            scrollView.Render();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Render();

        public void Render()
        {
            // With no source or no template, the content is cleared rather than left stale.
            if (ItemsSource == null || ItemTemplate == null)
            {
                Content = null;
                return;
            }

            // Any orientation other than Horizontal gives a vertical stack. Every render rebuilds
            // all views, so adding one item recreates the whole list.
            var layout = new StackLayout
            {
                Orientation = Orientation == ScrollOrientation.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical
            };
            foreach (var item in ItemsSource)
            {
                var content = ItemTemplate.CreateContent();
                // A ViewCell is unwrapped to its View; any other content is cast to View, which
                // throws if the template yields something else.
                var view = content is ViewCell cell ? cell.View : (View)content;
                view.BindingContext = item;
                // The foreach variable is fresh on each pass, so each tap selects its own item.
                view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Select(item)) });
                layout.Children.Add(view);
            }
            Content = layout;
        }

        private void Select(object item)
        {
            SelectedItem = item;
            // A null command, or one that refuses the item, is skipped; SelectedItem is still set.
            if (SelectedCommand?.CanExecute(item) ?? false)
                SelectedCommand.Execute(item);
        }

        public Task FocusSelection()
        {
            // Selection is read from each item's IsSelected, not from SelectedItem. With no
            // rendered layout or no selected item, the method returns a completed task without
            // scrolling.
            var selected = (Content as StackLayout)?.Children.FirstOrDefault(view => view.BindingContext is IAutoScrollable item && item.IsSelected);
            return selected == null ? Task.CompletedTask : ScrollToAsync(selected, ScrollToPosition.Center, false);
        }
    }
}
