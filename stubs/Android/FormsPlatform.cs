// Stand-in for Xamarin.Forms.Platform.Android (with Forms.Init and ExportRendererAttribute): the activity that hosts a
// Forms app and the renderer base classes. Nothing is measured or drawn: when a page is shown, each of its elements
// whose type has a renderer registered with [assembly: ExportRenderer] gets that renderer, which is handed its
// element (OnElementChanged) and then its property changes (OnElementPropertyChanged), as on the platform.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The real Forms.Init also sets up device information, registers the built-in renderers
        /// and more; this stub only records the context and the flag.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }
        public Type Handler { get; }
        public Type Target { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application _application;

        public AColor StatusBarColor { get; private set; }

        /// <summary>
        /// The color is only stored for reading back; no window status bar is changed, as it would
        /// be on a device.
        /// </summary>
        public void SetStatusBarColor(AColor color) => StatusBarColor = color;

        // Hosts the app: its main page (and each one that replaces it) is shown, with its renderers.
        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage)) Platform.Render(this, application.MainPage);
            };
            Platform.Render(this, application.MainPage);
        }

        protected override void OnStart()
        {
            base.OnStart();
            _application?.SendStart();
        }
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<Element, IVisualElementRenderer> Renderers = new ConditionalWeakTable<Element, IVisualElementRenderer>();
        static Dictionary<Type, Type> _registered;

        public static IVisualElementRenderer GetRenderer(VisualElement element) => Renderers.TryGetValue(element, out var renderer) ? renderer : null;

        internal static void Render(Context context, Element root)
        {
            if (root == null) return;
            // Xamarin.Forms falls back to its built-in renderers for standard elements. Here an
            // element whose type or base types have no [ExportRenderer] entry gets no renderer,
            // though its children are still visited.
            if (root is VisualElement element && GetRenderer(element) == null && RendererType(element.GetType()) is Type type)
            {
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, context);
                Renderers.Add(element, renderer);
                renderer.SetElement(element);
            }
            foreach (var child in Children(root)) Render(context, child);
        }

        static Type RendererType(Type elementType)
        {
            _registered = _registered ?? AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes(typeof(ExportRendererAttribute), false).Cast<ExportRendererAttribute>())
                .GroupBy(r => r.Handler).ToDictionary(g => g.Key, g => g.Last().Target);
            for (var t = elementType; t != null; t = t.BaseType)
                if (_registered.TryGetValue(t, out var renderer)) return renderer;
            return null;
        }

        static IEnumerable<Element> Children(Element element) => element.LogicalChildren;
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement) { }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, AndroidX.AppCompat.Widget.AppCompatButton>
    {
        public ButtonRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            // Only the native control is created. The real renderer also copies text, colors and
            // font from the element and keeps them updated on property changes.
            if (e.NewElement != null && Control == null) SetNativeControl(new AndroidX.AppCompat.Widget.AppCompatButton(Context));
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            // As with buttons, no text or style is copied onto the native view here.
            if (e.NewElement != null && Control == null) SetNativeControl(new global::Android.Widget.TextView(Context));
        }
    }

    // A renderer that is handed its element as a VisualElement (scroll views, master-detail pages).
    public abstract class ElementRenderer : ViewGroup, IVisualElementRenderer
    {
        protected ElementRenderer(Context context) : base(context) { }

        public VisualElement Element { get; private set; }

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new VisualElementChangedEventArgs(old, element));
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e) { }
    }

    public class ScrollViewRenderer : ElementRenderer
    {
        public ScrollViewRenderer(Context context) : base(context) { }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedPageRenderer(Context context) : base(context) { }
    }

    public class MasterDetailPageRenderer : ElementRenderer
    {
        public MasterDetailPageRenderer(Context context) : base(context) { }
    }
}
