// Stand-in for Xamarin.Forms (not served here): pages, navigation stacks, Application, Device, MessagingCenter, Command.
// Pages get OnAppearing/OnDisappearing when they become/stop being the shown page; DisplayAlert prints the alert.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BP.Of<Page, string>(nameof(Title)),
            IconImageSourceProperty = BP.Of<Page, ImageSource>(nameof(IconImageSource)),
            PaddingProperty = Shared.Padding;

        // Test hook: the answer DisplayAlert gives (title, message, accept, cancel) -> accept pressed;
        // when null it answers with the accept button if there is one.
        public static Func<string, string, string, string, bool> AlertAnswer { get; set; }

        IList<ToolbarItem> _toolbarItems;
        bool _hasAppeared;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public IList<ToolbarItem> ToolbarItems => _toolbarItems ?? (_toolbarItems = Track(new ObservableCollection<ToolbarItem>()));
        public bool HasAppeared => _hasAppeared;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        // The pages shown with this one (a navigation page's current page, a master-detail's master and detail).
        internal virtual IEnumerable<Page> ShownChildren => Enumerable.Empty<Page>();

        public void SendAppearing()
        {
            if (_hasAppeared) return;
            _hasAppeared = true;
            // Xamarin.Forms leaves a page's size to the platform's layout pass; this stub instead
            // gives a page that has never been sized (Width below zero) the Device screen size the
            // first time it appears.
            if (Width < 0) SetSize(Device.ScreenWidth, Device.ScreenHeight);
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            foreach (var p in ShownChildren.ToList()) p?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!_hasAppeared) return;
            _hasAppeared = false;
            foreach (var p in ShownChildren.ToList()) p?.SendDisappearing();
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        // The hardware back button: the page may handle it, else the top of its navigation stack is popped.
        public bool SendBackButtonPressed()
        {
            if (OnBackButtonPressed()) return true;
            var nav = Navigation;
            if (nav.ModalStack.Count > 0) { nav.PopModalAsync(); return true; }
            if (nav.NavigationStack.Count > 1) { nav.PopAsync(); return true; }
            return false;
        }

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        /// <summary>
        /// The returned task is already complete and no dialog is shown, whereas in Xamarin.Forms
        /// it completes only when the user taps one of the buttons.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            bool answer = AlertAnswer?.Invoke(title, message, accept, cancel) ?? accept != null;
            Console.WriteLine($"[Alert] {title}: {message} [{string.Join(" | ", new[] { accept, cancel }.Where(b => b != null))}] -> {(answer ? accept : cancel)}");
            return Task.FromResult(answer);
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = Shared.Content;
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class NavigationPage : Page
    {
        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { Push(root); }

        public Page CurrentPage => Stack.LastOrDefault();
        public Page RootPage => Stack.FirstOrDefault();
        internal override IEnumerable<Page> ShownChildren => new[] { CurrentPage };

        public Task PushAsync(Page page) => PushAsync(page, true);
        /// <summary>
        /// The animated flag is ignored and the push happens synchronously, so the task is already
        /// complete; in Xamarin.Forms it completes after the transition.
        /// </summary>
        public Task PushAsync(Page page, bool animated) { Push(page); return Task.CompletedTask; }
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => Task.FromResult(Pop());
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated)
        {
            while (Stack.Count > 1) Pop();
            return Task.CompletedTask;
        }

        internal void Push(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (Stack.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
            var old = CurrentPage;
            Stack.Add(page);
            AddLogical(page);
            if (HasAppeared) { old?.SendDisappearing(); page.SendAppearing(); }
            OnPropertyChanged(nameof(CurrentPage));
        }

        internal Page Pop()
        {
            if (Stack.Count <= 1) return null;
            var page = CurrentPage;
            Stack.Remove(page);
            if (HasAppeared) { page.SendDisappearing(); CurrentPage.SendAppearing(); }
            RemoveLogical(page);
            OnPropertyChanged(nameof(CurrentPage));
            return page;
        }
    }

    public class MasterDetailPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BP.Of<MasterDetailPage, bool>(nameof(IsPresented), false, BindingMode.OneWay,
                (b, o, n) => ((MasterDetailPage)b).IsPresentedChanged?.Invoke(b, EventArgs.Empty));

        Page _master, _detail;

        public Page Master { get => _master; set => Swap(ref _master, value); }
        public Page Detail { get => _detail; set => Swap(ref _detail, value); }
        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
        public event EventHandler IsPresentedChanged;
        internal override IEnumerable<Page> ShownChildren => new[] { _master, _detail };

        void Swap(ref Page field, Page value, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (field == value) return;
            if (HasAppeared) field?.SendDisappearing();
            RemoveLogical(field);
            field = value;
            AddLogical(value);
            OnPropertyChanged(name);
            if (HasAppeared) value?.SendAppearing();
        }
    }

    public class TabbedPage : Page
    {
        Page _current;

        public TabbedPage()
        {
            var children = Track(new ObservableCollection<Page>());
            children.CollectionChanged += (s, e) => { if (CurrentPage == null) CurrentPage = Children.FirstOrDefault(); };
            Children = children;
        }

        public IList<Page> Children { get; }
        public Page CurrentPage
        {
            get => _current;
            set
            {
                if (_current == value) return;
                if (HasAppeared) _current?.SendDisappearing();
                _current = value;
                OnPropertyChanged();
                if (HasAppeared) value?.SendAppearing();
            }
        }
        internal override IEnumerable<Page> ShownChildren => new[] { _current };
    }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
    }

    // A view's Navigation: push/pop go to the nearest NavigationPage up its parents, modal pages to the application's stack.
    sealed class NavigationProxy : INavigation
    {
        readonly Element _owner;
        public NavigationProxy(Element owner) { _owner = owner; }

        NavigationPage Nav
        {
            get
            {
                for (var e = _owner; e != null; e = e.Parent) if (e is NavigationPage n) return n;
                return null;
            }
        }

        NavigationPage RequireNav => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        static Application App => Application.Current ?? throw new InvalidOperationException("No Application.Current");

        public IReadOnlyList<Page> ModalStack => Application.Current?.Modals.ToList() ?? new List<Page>();
        public IReadOnlyList<Page> NavigationStack => Nav?.Stack.ToList() ?? new List<Page>();
        public Task PushAsync(Page page) => RequireNav.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => RequireNav.PushAsync(page, animated);
        public Task<Page> PopAsync() => RequireNav.PopAsync();
        public Task<Page> PopAsync(bool animated) => RequireNav.PopAsync(animated);
        public Task PopToRootAsync() => RequireNav.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => RequireNav.PopToRootAsync(animated);
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task PushModalAsync(Page page, bool animated)
        {
            var app = App;
            (app.Modals.LastOrDefault() ?? app.MainPage)?.SendDisappearing();
            app.Modals.Add(page);
            app.AddLogical(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            var app = App;
            if (app.Modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = app.Modals[app.Modals.Count - 1];
            app.Modals.RemoveAt(app.Modals.Count - 1);
            page.SendDisappearing();
            app.RemoveLogical(page);
            (app.Modals.LastOrDefault() ?? app.MainPage)?.SendAppearing();
            return Task.FromResult(page);
        }
    }

    public class Application : Element
    {
        Page _mainPage;
        ResourceDictionary _resources;
        internal readonly List<Page> Modals = new List<Page>();

        public Application() { Current = this; }

        public static Application Current { get; set; }

        public ResourceDictionary Resources { get => _resources ?? (_resources = new ResourceDictionary()); set => _resources = value; }
        internal ResourceDictionary ResourcesOrNull => _resources;

        // Setting the main page replaces what is shown: open modal pages close, the old page disappears, the new one appears.
        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (value == _mainPage) return;
                foreach (var m in Modals.AsEnumerable().Reverse().ToList()) { m.SendDisappearing(); RemoveLogical(m); }
                Modals.Clear();
                _mainPage?.SendDisappearing();
                RemoveLogical(_mainPage);
                _mainPage = value;
                AddLogical(value);
                OnPropertyChanged();
                value?.SendAppearing();
            }
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        // Called by the platform (the Android stand-in) as the app starts, goes to the background and comes back.
        public void SendStart() => OnStart();
        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();
    }

    public static class Device
    {
        public const string Android = "Android", iOS = "iOS";

        /// <summary>
        /// This is always Android in this stub, whatever the host is. Xamarin.Forms reports the
        /// platform the app actually runs on, so branches for iOS never run here.
        /// </summary>
        public static string RuntimePlatform => Android;

        // The screen a shown page fills (a common phone's size in device-independent units); the platform may set it.
        public static double ScreenWidth { get; set; } = 411;
        public static double ScreenHeight { get; set; } = 731;

        // There is one thread of UI here: the action runs at once.
        public static void BeginInvokeOnMainThread(Action action) => action();

        static readonly HashSet<Timer> _timers = new HashSet<Timer>();

        // Calls back every interval until the callback answers false.
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            // The callback runs on a thread-pool thread of System.Threading.Timer, whereas
            // Xamarin.Forms runs timer callbacks on the UI thread. Here a callback can therefore
            // run at the same time as other stub code.
            timer = new Timer(_ =>
            {
                bool again = false;
                try { again = callback(); }
                finally
                {
                    if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else lock (_timers) { _timers.Remove(timer); timer.Dispose(); }
                }
            });
            lock (_timers) _timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// In this stub targetElementType and useOldSizes are ignored and each named size maps to a
        /// fixed number. In Xamarin.Forms the platform and the element type decide the size.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes = false)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(execute == null ? null : (Action<object>)(o => execute())) { }
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute)
        {
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }
        public Command(Action execute, Func<bool> canExecute)
            : this(execute == null ? null : (Action<object>)(o => execute()), canExecute == null ? null : (Func<object, bool>)(o => canExecute())) { }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;
        public void Execute(object parameter) => _execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    // A parameter that isn't a T (or null for a non-nullable value type) is ignored, as Xamarin.Forms does.
    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => { if (IsValid(o)) execute((T)o); }) { }
        public Command(Action<T> execute, Func<T, bool> canExecute)
            : base(o => { if (IsValid(o)) execute((T)o); }, o => IsValid(o) && canExecute((T)o)) { }

        static bool IsValid(object o) => o != null ? o is T : !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
    }

    // Subscribers are held weakly (a callback that is the subscriber's own method doesn't keep it alive).
    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public WeakReference Subscriber;
            public Delegate Callback;        // when the callback's target isn't the subscriber
            public MethodInfo Method;        // when it is (invoked on the weakly held subscriber)
            public object Source;

            public bool Invoke(object sender, object[] args)
            {
                var target = Subscriber.Target;
                if (target == null) return false;
                if (Source != null && !ReferenceEquals(Source, sender)) return true;
                try { if (Method != null) Method.Invoke(target, args); else Callback.DynamicInvoke(args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                return true;
            }
        }

        static readonly Dictionary<(string, Type, Type), List<Subscription>> _subscriptions = new Dictionary<(string, Type, Type), List<Subscription>>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Deliver((message, typeof(TSender), typeof(TArgs)), sender, new object[] { sender, args });

        public static void Send<TSender>(TSender sender, string message) where TSender : class
            => Deliver((message, typeof(TSender), null), sender, new object[] { sender });

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Add((message, typeof(TSender), typeof(TArgs)), subscriber, callback, source);

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add((message, typeof(TSender), null), subscriber, callback, source);

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
            => Remove((message, typeof(TSender), typeof(TArgs)), subscriber);

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
            => Remove((message, typeof(TSender), null), subscriber);

        // Test hook: forgets every subscription (subscriptions are process-wide, like the app's static MessagingCenter).
        public static void ClearSubscribers()
        {
            lock (_subscriptions) _subscriptions.Clear();
        }

        static void Add((string, Type, Type) key, object subscriber, Delegate callback, object source)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            var s = new Subscription { Subscriber = new WeakReference(subscriber), Source = source };
            if (callback.Target == subscriber) s.Method = callback.Method; else s.Callback = callback;
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(key, out var list)) _subscriptions[key] = list = new List<Subscription>();
                list.Add(s);
            }
        }

        static void Remove((string, Type, Type) key, object subscriber)
        {
            lock (_subscriptions)
                if (_subscriptions.TryGetValue(key, out var list)) list.RemoveAll(s => s.Subscriber.Target == subscriber);
        }

        static void Deliver((string, Type, Type) key, object sender, object[] args)
        {
            if (key.Item1 == null) throw new ArgumentNullException("message");
            List<Subscription> list;
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(key, out list)) return;
                list = list.ToList();
            }
            foreach (var s in list)
            {
                bool live;
                lock (_subscriptions) live = _subscriptions[key].Contains(s);
                if (live && !s.Invoke(sender, args))
                    lock (_subscriptions) _subscriptions[key].Remove(s);
            }
        }
    }

    [ContentProperty("Platforms")]
    public class OnPlatform<T>
    {
        T _android;
        bool _hasAndroid;

        public T Android { get => _android; set { _android = value; _hasAndroid = true; } }
        public T iOS { get; set; }
        public T Default { get; set; }
        public IList<On> Platforms { get; } = new List<On>();

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
                if (on.Platform?.Contains(Device.RuntimePlatform) == true)
                {
                    object v = on.Value;
                    return Converter.TryConvert(ref v, typeof(T)) ? (T)v : default(T);
                }
            return onPlatform._hasAndroid ? onPlatform.Android : onPlatform.Default;
        }
    }

    [ContentProperty("Value")]
    public class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }
}
