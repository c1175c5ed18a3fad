// Stand-in for Xamarin.Forms (not served here): the view classes pages and XAML use. They hold their bindable
// properties and the behaviour the app's logic leans on (commands, selection, templates); nothing is measured or drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Views keep their state in bindable properties created through BP.Of, and their logic runs in
    /// property-changed callbacks. Picker, CarouselView and IndicatorView use these callbacks to
    /// keep selection, position and counts in step with their ItemsSource. Button,
    /// TapGestureRecognizer, MenuItem and RefreshView reach their commands through Shared.Run,
    /// which executes a command only after its CanExecute returns true.
    /// </summary>
    static class BP
    {
        internal static BindableProperty Of<TOwner, T>(string name, object defaultValue = null, BindingMode mode = BindingMode.OneWay,
            BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode, propertyChanged: changed);
    }

    // Properties shared by several views (Xamarin.Forms' TextElement/FontElement and friends).
    static class Shared
    {
        internal static readonly BindableProperty Text = BP.Of<View, string>("Text"),
            TextColor = BP.Of<View, Color>("TextColor", Color.Default),
            FontSize = BP.Of<View, double>("FontSize", 14d),
            FontAttributes = BP.Of<View, FontAttributes>("FontAttributes"),
            FontFamily = BP.Of<View, string>("FontFamily"),
            HorizontalTextAlignment = BP.Of<View, TextAlignment>("HorizontalTextAlignment"),
            Padding = BP.Of<View, Thickness>("Padding"),
            Command = BP.Of<View, ICommand>("Command"),
            CommandParameter = BP.Of<View, object>("CommandParameter"),
            Content = BP.Of<View, View>("Content", changed: Element.Reparent);

        internal static void Run(ICommand command, object parameter)
        {
            if (command?.CanExecute(parameter) == true) command.Execute(parameter);
        }
    }

    public class VisualElement : Element
    {
        /// <summary>
        /// A new Style is applied when it is set, but the previous Style is not unapplied here.
        /// Xamarin.Forms removes the old style's setters before it applies the new one.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty = BP.Of<VisualElement, bool>(nameof(IsVisible), true),
            IsEnabledProperty = BP.Of<VisualElement, bool>(nameof(IsEnabled), true),
            BackgroundColorProperty = BP.Of<VisualElement, Color>(nameof(BackgroundColor), Color.Default),
            HeightRequestProperty = BP.Of<VisualElement, double>(nameof(HeightRequest), -1d),
            WidthRequestProperty = BP.Of<VisualElement, double>(nameof(WidthRequest), -1d),
            MinimumWidthRequestProperty = BP.Of<VisualElement, double>(nameof(MinimumWidthRequest), -1d),
            StyleProperty = BP.Of<VisualElement, Style>(nameof(Style), changed: (b, o, n) => ((Style)n)?.Apply(b));

        ResourceDictionary _resources;
        ObservableCollection<TriggerBase> _triggers;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        // Not a renderer: a page gets the screen's size when shown (Device.ScreenWidth/ScreenHeight), other elements stay -1.
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;

        internal void SetSize(double width, double height)
        {
            Width = width;
            Height = height;
            OnPropertyChanged(nameof(Width));
            OnPropertyChanged(nameof(Height));
        }

        public ResourceDictionary Resources { get => _resources ?? (_resources = new ResourceDictionary()); set => _resources = value; }
        internal ResourceDictionary ResourcesOrNull => _resources;

        public IList<TriggerBase> Triggers
        {
            get
            {
                if (_triggers != null) return _triggers;
                _triggers = new ObservableCollection<TriggerBase>();
                // Triggers are attached as they are added, but this stub does not detach removed
                // ones. Xamarin.Forms' trigger collection detaches a trigger when it is removed.
                _triggers.CollectionChanged += (s, e) => { foreach (TriggerBase t in e.NewItems ?? new TriggerBase[0]) t.Attach(this); };
                return _triggers;
            }
        }

        public INavigation Navigation => new NavigationProxy(this);
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BP.Of<View, Thickness>(nameof(Margin)),
            HorizontalOptionsProperty = BP.Of<View, LayoutOptions>(nameof(HorizontalOptions), LayoutOptions.Fill),
            VerticalOptionsProperty = BP.Of<View, LayoutOptions>(nameof(VerticalOptions), LayoutOptions.Fill);

        IList<IGestureRecognizer> _gestures;

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers => _gestures ?? (_gestures = Track(new ObservableCollection<IGestureRecognizer>()));
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = Shared.Command, CommandParameterProperty = Shared.CommandParameter;

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler Tapped;

        // What the platform does on a tap: runs the command (when it can execute) and raises Tapped.
        public void SendTapped(View sender)
        {
            Shared.Run(Command, CommandParameter);
            // Handlers get EventArgs.Empty in this stub. Xamarin.Forms passes TappedEventArgs,
            // which carries CommandParameter.
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = Shared.Padding;
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        IList<T> _children;
        public IList<T> Children => _children ?? (_children = CreateChildren());
        internal virtual IList<T> CreateChildren() => Track(new ObservableCollection<T>());
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BP.Of<StackLayout, StackOrientation>(nameof(Orientation)),
            SpacingProperty = BP.Of<StackLayout, double>(nameof(Spacing), 6d);

        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BP.Of<RowDefinition, GridLength>(nameof(Height), GridLength.Star);
        public RowDefinition() { }
        public RowDefinition(GridLength height) { Height = height; }
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BP.Of<ColumnDefinition, GridLength>(nameof(Width), GridLength.Star);
        public ColumnDefinition() { }
        public ColumnDefinition(GridLength width) { Width = width; }
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public sealed class RowDefinitionCollection : Collection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : Collection<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0),
            ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0),
            RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1),
            ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1),
            RowSpacingProperty = BP.Of<Grid, double>(nameof(RowSpacing), 6d),
            ColumnSpacingProperty = BP.Of<Grid, double>(nameof(ColumnSpacing), 6d);

        public sealed class GridChildren : ObservableCollection<View>
        {
            public void Add(View view, int left, int top)
            {
                SetColumn(view, left);
                SetRow(view, top);
                Add(view);
            }

            public void Add(View view, int left, int right, int top, int bottom)
            {
                // Spans are stored as right - left and bottom - top with no checks, so Add(v, 1,
                // 3, 0, 1) gives ColumnSpan 2 and RowSpan 1. Here a zero or negative span, or a
                // negative left or top, is accepted as is. Xamarin.Forms throws
                // ArgumentOutOfRangeException when left or top is negative, when right is not
                // greater than left, or when bottom is not greater than top.
                SetColumnSpan(view, right - left);
                SetRowSpan(view, bottom - top);
                Add(view, left, top);
            }
        }

        public new GridChildren Children => (GridChildren)base.Children;

        internal override IList<View> CreateChildren() => Track(new GridChildren());

        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject b) => (int)b.GetValue(RowProperty);
        public static int GetColumn(BindableObject b) => (int)b.GetValue(ColumnProperty);
        public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject b, int value) => b.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject b, int value) => b.SetValue(ColumnSpanProperty, value);
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BP.Of<ContentView, View>(nameof(Content),
                changed: (b, o, n) => { Element.Reparent(b, o, n); ((ContentView)b).UpdatePresenters(); }),
            ControlTemplateProperty = BP.Of<ContentView, ControlTemplate>(nameof(ControlTemplate),
                changed: (b, o, n) => ((ContentView)b).ApplyTemplate((ControlTemplate)n));

        Element _templateRoot;

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }

        void ApplyTemplate(ControlTemplate template)
        {
            RemoveLogical(_templateRoot);
            _templateRoot = template?.CreateContent(this) as Element;
            AddLogical(_templateRoot);
            UpdatePresenters();
        }

        // The template's ContentPresenter shows this view's Content (which stays this view's logical child).
        void UpdatePresenters()
        {
            if (_templateRoot == null) return;
            foreach (var p in _templateRoot.Descendants().OfType<ContentPresenter>()) p.Content = Content;
        }
    }

    public class ContentPresenter : Layout
    {
        public static readonly BindableProperty ContentProperty = BP.Of<ContentPresenter, View>(nameof(Content));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty HasShadowProperty = BP.Of<Frame, bool>(nameof(HasShadow), true);
        public Frame() { Padding = 20; }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
    }

    // Setting IsRefreshing to true runs the command (as a pull does).
    public class RefreshView : ContentView
    {
        public static readonly BindableProperty CommandProperty = Shared.Command, CommandParameterProperty = Shared.CommandParameter,
            IsRefreshingProperty = BP.Of<RefreshView, bool>(nameof(IsRefreshing), false, BindingMode.TwoWay, (b, o, n) =>
            {
                if ((bool)n) Shared.Run(((RefreshView)b).Command, ((RefreshView)b).CommandParameter);
            });

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = Shared.Content,
            OrientationProperty = BP.Of<ScrollView, ScrollOrientation>(nameof(Orientation));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }

        // Nothing is laid out, so there is no position to scroll to: completes at once.
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) => Task.CompletedTask;
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = Shared.Text, TextColorProperty = Shared.TextColor,
            FontSizeProperty = Shared.FontSize, FontAttributesProperty = Shared.FontAttributes, FontFamilyProperty = Shared.FontFamily,
            HorizontalTextAlignmentProperty = Shared.HorizontalTextAlignment, PaddingProperty = Shared.Padding,
            VerticalTextAlignmentProperty = BP.Of<Label, TextAlignment>(nameof(VerticalTextAlignment)),
            LineBreakModeProperty = BP.Of<Label, LineBreakMode>(nameof(LineBreakMode), LineBreakMode.WordWrap),
            TextTypeProperty = BP.Of<Label, TextType>(nameof(TextType));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public TextType TextType { get => (TextType)GetValue(TextTypeProperty); set => SetValue(TextTypeProperty, value); }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = Shared.Text, TextColorProperty = Shared.TextColor,
            FontSizeProperty = Shared.FontSize, FontAttributesProperty = Shared.FontAttributes, FontFamilyProperty = Shared.FontFamily,
            PaddingProperty = Shared.Padding, CommandProperty = Shared.Command, CommandParameterProperty = Shared.CommandParameter,
            CornerRadiusProperty = BP.Of<Button, int>(nameof(CornerRadius), -1);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public event EventHandler Clicked;

        // What the platform does on a tap of an enabled button: raises Clicked and runs the command when it can execute.
        public void SendClicked()
        {
            // IsEnabled in this stub is only the value that was set. Xamarin.Forms' Button also
            // turns IsEnabled off while its Command's CanExecute is false. This stub does not
            // track that, so a disabled command is held back only by the CanExecute check inside
            // Shared.Run.
            if (!IsEnabled) return;
            Clicked?.Invoke(this, EventArgs.Empty);
            Shared.Run(Command, CommandParameter);
        }
    }

    public abstract class InputView : View
    {
        public static readonly BindableProperty TextProperty = BP.Of<InputView, string>("Text", null, BindingMode.TwoWay),
            TextColorProperty = Shared.TextColor, FontSizeProperty = Shared.FontSize,
            PlaceholderProperty = BP.Of<InputView, string>(nameof(Placeholder)),
            MaxLengthProperty = BP.Of<InputView, int>(nameof(MaxLength), int.MaxValue);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
    }

    public class Entry : InputView { }

    public class Editor : InputView
    {
        public static readonly BindableProperty AutoSizeProperty = BP.Of<Editor, EditorAutoSizeOption>(nameof(AutoSize));
        public EditorAutoSizeOption AutoSize { get => (EditorAutoSizeOption)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BP.Of<Switch, bool>(nameof(IsToggled), false, BindingMode.TwoWay);
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
    }

    // Keeps SelectedIndex and SelectedItem in step with ItemsSource; Items holds the display texts (ItemDisplayBinding).
    // As Xamarin.Forms' Picker, refilling Items (a new ItemsSource) clamps SelectedIndex to the emptied list: -1, no SelectedItem.
    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BP.Of<Picker, string>(nameof(Title)),
            TextColorProperty = Shared.TextColor, FontSizeProperty = Shared.FontSize,
            ItemsSourceProperty = BP.Of<Picker, IList>(nameof(ItemsSource), changed: (b, o, n) => ((Picker)b).OnItemsSourceChanged((IList)o, (IList)n)),
            SelectedIndexProperty = BP.Of<Picker, int>(nameof(SelectedIndex), -1, BindingMode.TwoWay, (b, o, n) => ((Picker)b).OnIndexChanged()),
            SelectedItemProperty = BP.Of<Picker, object>(nameof(SelectedItem), null, BindingMode.TwoWay, (b, o, n) => ((Picker)b).OnItemChanged());

        BindingBase _display;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList<string> Items { get; } = new List<string>();
        public BindingBase ItemDisplayBinding { get => _display; set { _display = value; ResetItems(); } }

        void OnItemsSourceChanged(IList oldList, IList newList)
        {
            if (oldList is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
            if (newList is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
            ResetItems();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ResetItems();

        void ResetItems()
        {
            if (ItemsSource == null) return;
            Items.Clear();
            SelectedIndex = -1;
            foreach (var item in ItemsSource) Items.Add((_display is Binding b ? b.Evaluate(item) : item)?.ToString() ?? "");
            UpdateItem(SelectedIndex);
        }

        void OnIndexChanged()
        {
            var count = ItemsSource?.Count ?? Items.Count;
            if (SelectedIndex >= count) SelectedIndex = count - 1;
            else UpdateItem(SelectedIndex);
        }

        void UpdateItem(int index)
        {
            var list = ItemsSource ?? (IList)Items;
            SelectedItem = index < 0 || index >= list.Count ? null : list[index];
        }

        void OnItemChanged() => SelectedIndex = SelectedItem == null ? -1 : (ItemsSource ?? (IList)Items).IndexOf(SelectedItem);
    }

    public class DatePicker : View
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DatePicker), null,
                BindingMode.TwoWay, coerceValue: (b, v) => ((DateTime)v).Date, defaultValueCreator: b => DateTime.Today);

        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
    }

    public class TimePicker : View
    {
        public static readonly BindableProperty TimeProperty = BP.Of<TimePicker, TimeSpan>(nameof(Time), TimeSpan.Zero, BindingMode.TwoWay);

        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BP.Of<ActivityIndicator, bool>(nameof(IsRunning)),
            ColorProperty = BP.Of<ActivityIndicator, Color>(nameof(Color), Color.Default);

        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BP.Of<BoxView, Color>(nameof(Color), Color.Default);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BP.Of<Image, ImageSource>(nameof(Source));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    }

    public abstract class Cell : Element { }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View _view;
        public View View { get => _view; set { RemoveLogical(_view); _view = value; AddLogical(value); } }
    }

    public class ElementTemplate
    {
        internal Func<object, object> Factory;   // templated parent -> content
        internal ElementTemplate() { }
        internal ElementTemplate(Func<object> loadTemplate) { Factory = _ => loadTemplate(); }
        public object CreateContent() => CreateContent(null);
        internal object CreateContent(object templatedParent) => (Factory ?? throw new InvalidOperationException("LoadTemplate should not be null"))(templatedParent);
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate))) { }
        public DataTemplate(Type type) : base(() => Activator.CreateInstance(type)) { }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        /// <summary>
        /// The chosen template is returned as it is here. Xamarin.Forms throws when
        /// OnSelectTemplate returns another DataTemplateSelector, and this stub makes no such
        /// check.
        /// </summary>
        public DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container);
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public class ControlTemplate : ElementTemplate
    {
        public ControlTemplate() { }
        public ControlTemplate(Func<object> createTemplate) : base(createTemplate) { }
    }

    // Keeps its items and templates; it creates no cells (nothing is drawn): DataTemplate.CreateContent() gives one.
    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BP.Of<ListView, IEnumerable>(nameof(ItemsSource)),
            ItemTemplateProperty = BP.Of<ListView, DataTemplate>(nameof(ItemTemplate)),
            IsGroupingEnabledProperty = BP.Of<ListView, bool>(nameof(IsGroupingEnabled)),
            GroupHeaderTemplateProperty = BP.Of<ListView, DataTemplate>(nameof(GroupHeaderTemplate)),
            SelectedItemProperty = BP.Of<ListView, object>(nameof(SelectedItem), null, BindingMode.OneWayToSource),
            HasUnevenRowsProperty = BP.Of<ListView, bool>(nameof(HasUnevenRows)),
            RowHeightProperty = BP.Of<ListView, int>(nameof(RowHeight), -1),
            SeparatorVisibilityProperty = BP.Of<ListView, SeparatorVisibility>(nameof(SeparatorVisibility)),
            SelectionModeProperty = BP.Of<ListView, ListViewSelectionMode>(nameof(SelectionMode), ListViewSelectionMode.Single),
            HeaderProperty = BP.Of<ListView, object>(nameof(Header), changed: Element.Reparent),
            FooterProperty = BP.Of<ListView, object>(nameof(Footer), changed: Element.Reparent);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public ListViewCachingStrategy CachingStrategy { get; set; }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BP.Of<ItemsView, IEnumerable>(nameof(ItemsSource)),
            ItemTemplateProperty = BP.Of<ItemsView, DataTemplate>(nameof(ItemTemplate)),
            EmptyViewProperty = BP.Of<ItemsView, object>(nameof(EmptyView), changed: Element.Reparent),
            RemainingItemsThresholdProperty = BP.Of<ItemsView, int>(nameof(RemainingItemsThreshold), -1),
            RemainingItemsThresholdReachedCommandProperty = BP.Of<ItemsView, ICommand>(nameof(RemainingItemsThresholdReachedCommand));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection)
        {
            PreviousSelection = previousSelection;
            CurrentSelection = currentSelection;
        }

        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public class CollectionView : ItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BP.Of<CollectionView, SelectionMode>(nameof(SelectionMode)),
            SelectedItemProperty = BP.Of<CollectionView, object>(nameof(SelectedItem), null, BindingMode.TwoWay, (b, o, n) =>
                ((CollectionView)b).SelectionChanged?.Invoke(b, new SelectionChangedEventArgs(o == null ? new object[0] : new[] { o }, n == null ? new object[0] : new[] { n })));

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }

    // Position and CurrentItem follow each other through ItemsSource; a linked IndicatorView follows Position and ItemsSource.
    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = BP.Of<CarouselView, int>(nameof(Position), 0, BindingMode.TwoWay, (b, o, n) => ((CarouselView)b).Sync(true)),
            CurrentItemProperty = BP.Of<CarouselView, object>(nameof(CurrentItem), null, BindingMode.TwoWay, (b, o, n) => ((CarouselView)b).Sync(false));

        IndicatorView _indicator;

        public CarouselView()
        {
            PropertyChanged += (s, e) => { if (e.PropertyName == nameof(ItemsSource)) Sync(true); };
        }

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }

        public IndicatorView IndicatorView
        {
            get => _indicator;
            set
            {
                _indicator = value;
                value?.SetBinding(IndicatorView.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
                value?.SetBinding(IndicatorView.PositionProperty, new Binding(nameof(Position), BindingMode.TwoWay, source: this));
            }
        }

        void Sync(bool fromPosition)
        {
            var items = ItemsSource?.Cast<object>().ToList();
            if (items == null) return;
            if (fromPosition) CurrentItem = Position >= 0 && Position < items.Count ? items[Position] : null;
            else if (items.IndexOf(CurrentItem) is int i && i >= 0) Position = i;
        }
    }

    public class IndicatorView : View
    {
        /// <summary>
        /// Count is recounted only when ItemsSource itself is replaced. Xamarin.Forms'
        /// IndicatorView also follows the collection's change notifications. Here, adding to a
        /// bound ObservableCollection leaves Count at its old value until a new ItemsSource is set.
        /// </summary>
        public static readonly BindableProperty PositionProperty = BP.Of<IndicatorView, int>(nameof(Position), 0, BindingMode.TwoWay),
            CountProperty = BP.Of<IndicatorView, int>(nameof(Count)),
            ItemsSourceProperty = BP.Of<IndicatorView, IEnumerable>(nameof(ItemsSource), changed: (b, o, n) =>
                ((IndicatorView)b).Count = ((IEnumerable)n)?.Cast<object>().Count() ?? 0),
            IndicatorColorProperty = BP.Of<IndicatorView, Color>(nameof(IndicatorColor), Color.Default),
            SelectedIndicatorColorProperty = BP.Of<IndicatorView, Color>(nameof(SelectedIndicatorColor), Color.Default),
            IndicatorSizeProperty = BP.Of<IndicatorView, double>(nameof(IndicatorSize), 6d);

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public int Count { get => (int)GetValue(CountProperty); set => SetValue(CountProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
        public Color SelectedIndicatorColor { get => (Color)GetValue(SelectedIndicatorColorProperty); set => SetValue(SelectedIndicatorColorProperty, value); }
        public double IndicatorSize { get => (double)GetValue(IndicatorSizeProperty); set => SetValue(IndicatorSizeProperty, value); }
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = Shared.Text, CommandProperty = Shared.Command, CommandParameterProperty = Shared.CommandParameter;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler Clicked;

        // What the platform does when the item is tapped.
        public void Activate()
        {
            Shared.Run(Command, CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ToolbarItem : MenuItem { }
}
