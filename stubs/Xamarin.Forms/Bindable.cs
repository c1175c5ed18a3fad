// Stand-in for Xamarin.Forms (not served here): bindable properties, bindings and the element tree.
// Real value store, property-changed callbacks, inherited BindingContext and INotifyPropertyChanged-driven bindings;
// nothing is laid out or drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public static readonly object UnsetValue = new object();

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed, Changing;
        internal ValidateValueDelegate Validate;
        internal CoerceValueDelegate Coerce;
        internal CreateDefaultValueDelegate DefaultCreator;

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            // Unlike Xamarin.Forms, this stub checks no argument. A null name or declaring type is
            // accepted. A null return type fails with NullReferenceException on this line. A
            // non-null default of the wrong type is kept, where Xamarin.Forms throws
            // ArgumentException.
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            if (defaultBindingMode == BindingMode.Default) defaultBindingMode = BindingMode.OneWay;
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode, Validate = validateValue, Changed = propertyChanged, Changing = propertyChanging,
                Coerce = coerceValue, DefaultCreator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged,
                propertyChanging, coerceValue, defaultValueCreator);

        public override string ToString() => DeclaringType?.Name + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        sealed class Slot { public object Value; public bool FromStyle; }

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
            typeof(BindableObject), null, propertyChanged: (b, o, n) => b.ContextChanged());

        readonly Dictionary<BindableProperty, Slot> _values = new Dictionary<BindableProperty, Slot>();
        readonly List<BindingExpression> _bindings = new List<BindingExpression>();
        bool _contextSetLocally;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property)
        {
            if (_values.TryGetValue(property, out var slot)) return slot.Value;
            if (property.DefaultCreator == null) return property.DefaultValue;
            var created = property.DefaultCreator(this);
            _values[property] = new Slot { Value = created };
            return created;
        }

        /// <summary>
        /// Reading a property whose default comes from a DefaultCreator stores the created value in
        /// _values. IsSet then returns true here, where Xamarin.Forms still reports such a created
        /// default as not set.
        /// </summary>
        public bool IsSet(BindableProperty property) => _values.ContainsKey(property);

        public void SetValue(BindableProperty property, object value)
        {
            // A null property ends in NullReferenceException when SetValueCore reads its
            // ReturnType, where Xamarin.Forms throws ArgumentNullException.
            if (property == BindingContextProperty) _contextSetLocally = true;
            var b = FindBinding(property);
            if (b != null && (b.Mode == BindingMode.OneWay || b.Mode == BindingMode.OneTime)) RemoveBinding(property);
            SetValueCore(property, value);
        }

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding = false, bool fromStyle = false)
        {
            if (fromStyle && ((_values.TryGetValue(property, out var s) && !s.FromStyle) || FindBinding(property) != null)) return;
            if (!Converter.TryConvert(ref value, property.ReturnType))
                throw new ArgumentException($"Value {value} is an invalid value for {property.PropertyName}", nameof(value));
            if (property.Validate != null && !property.Validate(this, value))
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            if (property.Coerce != null) value = property.Coerce(this, value);
            var old = GetValue(property);
            bool same = Equals(old, value);
            if (!same) property.Changing?.Invoke(this, old, value);
            _values[property] = new Slot { Value = value, FromStyle = fromStyle };
            if (same) return;
            if (!fromBinding) FindBinding(property)?.TargetChanged();
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            // Only Binding is accepted. Any other BindingBase subclass is refused with
            // ArgumentNullException, the same exception a null binding gives, whereas
            // Xamarin.Forms also applies its other binding kinds such as TemplateBinding.
            if (!(binding is Binding b)) throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            var expression = new BindingExpression(this, targetProperty, b);
            _bindings.Add(expression);
            expression.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            var b = FindBinding(property);
            if (b == null) return;
            b.Unsubscribe();
            _bindings.Remove(b);
        }

        internal BindingExpression FindBinding(BindableProperty property)
        {
            foreach (var b in _bindings) if (b.Property == property) return b;
            return null;
        }

        internal static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            var b = bindable.FindBinding(BindingContextProperty);
            if (b != null) b.Apply();
            else if (!bindable._contextSetLocally) bindable.SetValueCore(BindingContextProperty, value);
        }

        void ContextChanged()
        {
            foreach (var b in _bindings.ToArray())
                if (b.Binding.Source == null && b.Property != BindingContextProperty) b.Apply();
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path,
            BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        string _path;
        internal PathPart[] Parts;

        public Binding() { Path = "."; }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            // An empty or blank path is accepted here. It parses to no parts, so the binding
            // resolves to its source itself, where Xamarin.Forms throws ArgumentException.
            Path = path ?? throw new ArgumentNullException(nameof(path));
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path
        {
            get => _path;
            // Setting Path reparses Parts even on a binding already in use, and later applies
            // follow the new path. Xamarin.Forms throws InvalidOperationException when an applied
            // binding is changed.
            set { _path = value; Parts = PathPart.Parse(value); }
        }

        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        // Evaluates the binding once against a source object (Picker.ItemDisplayBinding, indicator links).
        internal object Evaluate(object source)
        {
            if (!BindingExpression.Walk(source, Parts, null, out var v)) return FallbackValue;
            if (Converter != null) v = Converter.Convert(v, typeof(string), ConverterParameter, CultureInfo.CurrentUICulture);
            if (v == null && TargetNullValue != null) v = TargetNullValue;
            return StringFormat != null ? string.Format(StringFormat, v) : v;
        }
    }

    sealed class PathPart
    {
        public string Name;   // property name, or null for an indexer
        public string Index;  // indexer argument

        public static PathPart[] Parse(string path)
        {
            var parts = new List<PathPart>();
            if (string.IsNullOrWhiteSpace(path) || path.Trim() == ".") return parts.ToArray();
            foreach (var raw in path.Trim().Split('.'))
            {
                var seg = raw.Trim();
                int lb = seg.IndexOf('[');
                var name = lb < 0 ? seg : seg.Substring(0, lb);
                if (name.Length > 0) parts.Add(new PathPart { Name = name });
                while (lb >= 0)
                {
                    int rb = seg.IndexOf(']', lb);
                    parts.Add(new PathPart { Index = seg.Substring(lb + 1, rb - lb - 1).Trim() });
                    lb = seg.IndexOf('[', rb);
                }
            }
            return parts.ToArray();
        }
    }

    sealed class BindingExpression
    {
        internal readonly BindableObject Target;
        internal readonly BindableProperty Property;
        internal readonly Binding Binding;
        readonly List<Action> _unsubscribe = new List<Action>();

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            Target = target; Property = property; Binding = binding;
        }

        internal BindingMode Mode => Binding.Mode == BindingMode.Default ? Property.DefaultBindingMode : Binding.Mode;

        object SourceRoot => Binding.Source ?? (Property == BindableObject.BindingContextProperty
            ? (Target as Element)?.Parent?.BindingContext : Target.BindingContext);

        internal void Unsubscribe()
        {
            foreach (var u in _unsubscribe) u();
            _unsubscribe.Clear();
        }

        internal void Apply()
        {
            Unsubscribe();
            var mode = Mode;
            bool ok = Walk(SourceRoot, Binding.Parts, mode == BindingMode.OneTime ? null : this, out var value)
                && SourceRoot != null;
            if (mode == BindingMode.OneWayToSource)
            {
                if (ok) TargetChanged();
                return;
            }
            if (ok)
            {
                if (Binding.Converter != null)
                    value = Binding.Converter.Convert(value, Property.ReturnType, Binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == null && Binding.TargetNullValue != null) value = Binding.TargetNullValue;
                if (Binding.StringFormat != null) value = string.Format(Binding.StringFormat, value);
            }
            else value = Binding.FallbackValue ?? Property.DefaultValue;
            if (value == BindableProperty.UnsetValue) value = Property.DefaultValue;
            if (!Converter.TryConvert(ref value, Property.ReturnType))
            {
                Internals.Log.Warning("Binding", $"'{value}' can not be converted to type '{Property.ReturnType}' ({Target.GetType().Name}.{Property.PropertyName}, path '{Binding.Path}')");
                return;
            }
            Target.SetValueCore(Property, value, fromBinding: true);
        }

        // Pushes the target's value back to the source (TwoWay / OneWayToSource).
        internal void TargetChanged()
        {
            var mode = Mode;
            if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource) return;
            var parts = Binding.Parts;
            if (parts.Length == 0) return;
            if (!Walk(SourceRoot, parts.Take(parts.Length - 1).ToArray(), null, out var owner) || owner == null) return;
            var last = parts[parts.Length - 1];
            var value = Target.GetValue(Property);
            if (last.Name != null)
            {
                var pi = FindProperty(owner.GetType(), last.Name);
                if (pi?.SetMethod == null || !pi.SetMethod.IsPublic) return;
                if (Binding.Converter != null)
                    value = Binding.Converter.ConvertBack(value, pi.PropertyType, Binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (Converter.TryConvert(ref value, pi.PropertyType)) pi.SetValue(owner, value);
            }
            else if (owner is IList list && int.TryParse(last.Index, out var i) && i >= 0 && i < list.Count) list[i] = value;
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var pi = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (pi != null && pi.GetIndexParameters().Length == 0) return pi;
            }
            foreach (var i in type.GetInterfaces())
            {
                var pi = i.GetProperty(name);
                if (pi != null) return pi;
            }
            return null;
        }

        // Walks the path from root; subscribes to each step when an expression is given. False when the path can't resolve.
        internal static bool Walk(object root, PathPart[] parts, BindingExpression subscriber, out object value)
        {
            value = root;
            if (root == null) return parts.Length == 0;
            foreach (var part in parts)
            {
                if (value == null) return false;
                subscriber?.Subscribe(value, part);
                if (!TryGet(value, part, out value, subscriber)) return false;
            }
            return true;
        }

        static bool TryGet(object obj, PathPart part, out object value, BindingExpression expr)
        {
            value = null;
            if (part.Name != null)
            {
                var pi = FindProperty(obj.GetType(), part.Name);
                if (pi == null)
                {
                    if (expr != null)
                        Internals.Log.Warning("Binding", $"'{part.Name}' property not found on '{obj}', target property: '{expr.Target.GetType().FullName}.{expr.Property.PropertyName}'");
                    return false;
                }
                value = pi.GetValue(obj);
                return true;
            }
            if (obj is IList list && int.TryParse(part.Index, out var i))
            {
                if (i < 0 || i >= list.Count) return false;
                value = list[i];
                return true;
            }
            var indexer = obj.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
            if (indexer == null) return false;
            object arg = part.Index;
            if (!Converter.TryConvert(ref arg, indexer.GetIndexParameters()[0].ParameterType)) return false;
            try { value = indexer.GetValue(obj, new[] { arg }); }
            catch (TargetInvocationException) { return false; }
            return true;
        }

        void Subscribe(object obj, PathPart part)
        {
            if (obj is INotifyPropertyChanged npc)
            {
                PropertyChangedEventHandler h = (s, e) =>
                {
                    var n = e.PropertyName;
                    if (string.IsNullOrEmpty(n) || n == part.Name || (part.Name == null && (n == "Item" || n == "Item[]" || n == $"Item[{part.Index}]")))
                        Apply();
                };
                npc.PropertyChanged += h;
                _unsubscribe.Add(() => npc.PropertyChanged -= h);
            }
            if (part.Name == null && obj is INotifyCollectionChanged ncc)
            {
                NotifyCollectionChangedEventHandler h = (s, e) => Apply();
                ncc.CollectionChanged += h;
                _unsubscribe.Add(() => ncc.CollectionChanged -= h);
            }
        }
    }

    // Value conversion shared by bindings, SetValue and the XAML loader.
    static class Converter
    {
        internal static bool TryConvert(ref object value, Type type)
        {
            if (value == null)
            {
                if (type.IsValueType && Nullable.GetUnderlyingType(type) == null) return false;
                return true;
            }
            if (type.IsInstanceOfType(value)) return true;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target.IsInstanceOfType(value)) return true;
                if (value is string s && target != typeof(object)) { value = FromString(s, target); return true; }
                if (target == typeof(string)) { value = value.ToString(); return true; }
                var op = FindImplicit(target, value.GetType(), target) ?? FindImplicit(value.GetType(), value.GetType(), target);
                if (op != null) { value = op.Invoke(null, new[] { value }); return true; }
                if (target.IsEnum && value is IConvertible) { value = Enum.ToObject(target, value); return true; }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    value = System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException
                || e is InvalidOperationException || e is NotSupportedException)
            {
            }
            return false;
        }

        static MethodInfo FindImplicit(Type on, Type from, Type to) => on.GetMethods(BindingFlags.Public | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        // XAML string conversion: enums, colours, thicknesses, grid lengths, named statics (LayoutOptions, Keyboard...), primitives.
        internal static object FromString(string s, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t != type && string.IsNullOrEmpty(s)) return null;
            s = s.Trim();
            if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
            if (t == typeof(Color)) return Color.Parse(s);
            if (t == typeof(Thickness)) return Thickness.Parse(s);
            if (t == typeof(GridLength)) return GridLength.Parse(s);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            var named = t.GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named != null && named.PropertyType == t) return named.GetValue(null);
            var field = t.GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (field != null && field.FieldType == t) return field.GetValue(null);
            if (typeof(IConvertible).IsAssignableFrom(t)) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            var op = FindImplicit(t, typeof(string), t);
            if (op != null) return op.Invoke(null, new object[] { s });
            var tc = TypeDescriptor.GetConverter(t);
            if (tc.CanConvertFrom(typeof(string))) return tc.ConvertFromInvariantString(s);
            throw new InvalidOperationException($"Cannot convert \"{s}\" into {t}");
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public abstract class Element : BindableObject
    {
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element), null);

        readonly List<Element> _children = new List<Element>();
        Element _parent;
        internal Dictionary<string, object> NameScope;

        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string StyleId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                if (value != null) SetInheritedBindingContext(this, value.BindingContext);
                OnParentSet();
                OnPropertyChanged();
            }
        }

        // The logical children (content, layout children, gesture recognizers, toolbar items, template roots...).
        public IReadOnlyList<Element> LogicalChildren => _children;

        // This element and every logical descendant, depth first.
        public IEnumerable<Element> Descendants()
        {
            yield return this;
            foreach (var c in _children.ToArray())
                foreach (var d in c.Descendants()) yield return d;
        }

        internal void AddLogical(Element child)
        {
            if (child == null) return;
            if (child.Parent != null && child.Parent != this) child.Parent.RemoveLogical(child);
            _children.Add(child);
            child.Parent = this;
            OnChildAdded(child);
        }

        internal void RemoveLogical(Element child)
        {
            if (child == null || !_children.Remove(child)) return;
            if (child.Parent == this) child.Parent = null;
            OnChildRemoved(child);
        }

        protected virtual void OnParentSet() { }
        protected virtual void OnChildAdded(Element child) { }
        protected virtual void OnChildRemoved(Element child) { }

        protected override void OnBindingContextChanged()
        {
            foreach (var c in _children.ToArray()) SetInheritedBindingContext(c, BindingContext);
            base.OnBindingContextChanged();
        }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null) return e.NameScope.TryGetValue(name, out var o) ? o : null;
            return null;
        }

        // A collection whose elements are kept as logical children of this element.
        internal TCollection Track<TCollection>(TCollection c) where TCollection : INotifyCollectionChanged, IEnumerable
        {
            var shown = new List<Element>();
            c.CollectionChanged += (s, e) =>
            {
                var now = c.OfType<Element>().ToList();
                foreach (var o in shown.Except(now).ToList()) { shown.Remove(o); RemoveLogical(o); }
                foreach (var o in now.Except(shown).ToList()) { shown.Add(o); AddLogical(o); }
            };
            return c;
        }

        // Swaps a single logical child (Content, Detail...).
        internal static void Reparent(BindableObject owner, object oldValue, object newValue)
        {
            ((Element)owner).RemoveLogical(oldValue as Element);
            ((Element)owner).AddLogical(newValue as Element);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _inner = new Dictionary<string, object>();

        public IList<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

        public object this[string key]
        {
            get
            {
                if (TryGetValue(key, out var v)) return v;
                throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            }
            set => _inner[key] = value;
        }

        public void Add(string key, object value)
        {
            if (_inner.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            _inner.Add(key, value);
        }

        public void Add(Style implicitStyle) => _inner[implicitStyle.TargetType.FullName] = implicitStyle;
        public bool ContainsKey(string key) => _inner.ContainsKey(key);

        public bool TryGetValue(string key, out object value)
        {
            if (_inner.TryGetValue(key, out value)) return true;
            for (int i = MergedDictionaries.Count - 1; i >= 0; i--)
                if (MergedDictionaries[i].TryGetValue(key, out value)) return true;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType)); }
        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        // Style values give way to values set locally or by a binding.
        internal void Apply(BindableObject target)
        {
            BasedOn?.Apply(target);
            foreach (var s in Setters) target.SetValueCore(s.Property, s.Value, fromStyle: true);
        }
    }

    public abstract class TriggerBase : BindableObject
    {
        protected TriggerBase(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        internal abstract void Attach(BindableObject target);
    }

    // Applies its setters while the binding's value equals Value, restores the previous values otherwise.
    [ContentProperty("Setters")]
    public sealed class DataTrigger : TriggerBase
    {
        public DataTrigger(Type targetType) : base(targetType) { }
        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override void Attach(BindableObject target)
        {
            List<(BindableProperty, object)> saved = null;
            void Update(BindableObject b, object current)
            {
                object expected = Value;
                bool match = current == null ? expected == null
                    : expected != null && Converter.TryConvert(ref expected, current.GetType()) && Equals(current, expected);
                if (match && saved == null)
                {
                    saved = Setters.Select(s => (s.Property, b.GetValue(s.Property))).ToList();
                    foreach (var s in Setters) b.SetValueCore(s.Property, s.Value);
                }
                else if (!match && saved != null)
                {
                    foreach (var (p, v) in saved) b.SetValueCore(p, v);
                    saved = null;
                }
            }
            var probe = BindableProperty.Create("DataTriggerValue", typeof(object), typeof(DataTrigger), null, propertyChanged: (b, o, n) => Update(b, n));
            target.SetBinding(probe, Binding);
            Update(target, target.GetValue(probe));
        }
    }
}

namespace Xamarin.Forms.Internals
{
    // Warnings (binding paths that don't resolve, values that don't convert) go to Listener, else to the console's error stream.
    public static class Log
    {
        /// <summary>
        /// Xamarin.Forms' Log keeps a Listeners list of LogListener objects. This stub takes a
        /// single delegate instead.
        /// </summary>
        public static Action<string, string> Listener { get; set; }

        public static void Warning(string category, string message)
        {
            if (Listener != null) Listener(category, message);
            else Console.Error.WriteLine($"[{category}] {message}");
        }
    }
}
