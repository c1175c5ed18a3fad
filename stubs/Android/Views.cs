// Stand-in for Android.Views and Android.Widget (Mono.Android): the view tree members the renderers touch,
// and Toast (printed). Nothing is measured or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { CenterHorizontal = 1, Left = 3, Right = 5 }

    public class View
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public float X { get; private set; }
        /// <summary>
        /// No measure pass runs here, so this stays 0 unless a subclass sets it. On Android, it
        /// holds the width from the last measure.
        /// </summary>
        public int MeasuredWidth { get; protected set; }

        public void SetX(float x) => X = x;

        public T FindViewById<T>(int id) where T : View => Self().OfType<T>().FirstOrDefault(v => v.Id == id);

        internal virtual IEnumerable<View> Self() { yield return this; }

        protected virtual void OnVisibilityChanged(View changedView, [Android.Runtime.GeneratedEnum] ViewStates visibility) { }
        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();
        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index < _children.Count ? _children[index] : null;
        public void AddView(View child) => _children.Add(child);

        internal override IEnumerable<View> Self() => base.Self().Concat(_children.SelectMany(c => c.Self()));
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context) { }
        public float TextScaleX { get; set; } = 1;
        public Android.Views.GravityFlags Gravity { get; set; }
        public Android.Text.JustificationMode JustificationMode { get; set; }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        readonly string _text;
        Toast(string text) { _text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Console.WriteLine($"[toast] {_text}");
    }
}
