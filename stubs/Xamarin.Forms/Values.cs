// Stand-in for Xamarin.Forms (not served here): value types, enums and type converters that pages and XAML use.
using System;
using System.Globalization;
using System.Linq;

namespace Xamarin.Forms
{
    public readonly struct Color : IEquatable<Color>
    {
        readonly bool _isDefault;

        Color(double r, double g, double b, double a, bool isDefault)
        {
            R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); _isDefault = isDefault;
        }

        public Color(double r, double g, double b) : this(r, g, b, 1, false) { }
        public Color(double r, double g, double b, double a) : this(r, g, b, a, false) { }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => _isDefault;

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public static Color Default => new Color(0, 0, 0, 0, true);
        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);

        // #RGB, #ARGB, #RRGGBB, #AARRGGBB; anything else is Default (as Xamarin.Forms does).
        public static Color FromHex(string hex)
        {
            hex = hex?.Trim().TrimStart('#') ?? "";
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                return Default;
            if (hex.Length == 6) v |= 0xFF000000;
            return FromRgba((int)(v >> 16 & 0xFF), (int)(v >> 8 & 0xFF), (int)(v & 0xFF), (int)(v >> 24));
        }

        // XAML/TypeConverter form: a named colour, "Default" or a hex string.
        internal static Color Parse(string value)
        {
            value = value.Trim();
            if (value.StartsWith("#")) return FromHex(value);
            if (value.Equals("Default", StringComparison.OrdinalIgnoreCase)) return Default;
            var known = System.Drawing.Color.FromName(value);
            if (known.IsKnownColor) return known;
            throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.Color");
        }

        static Color Named(string name) => System.Drawing.Color.FromName(name);

        public static readonly Color Transparent = Named("Transparent"), Black = Named("Black"), White = Named("White"),
            Red = Named("Red"), Green = Named("Green"), Blue = Named("Blue"), Gray = Named("Gray"), LightGray = Named("LightGray"),
            DarkGray = Named("DarkGray"), Orange = Named("Orange");

        public static implicit operator System.Drawing.Color(Color c) => c.IsDefault ? System.Drawing.Color.Empty
            : System.Drawing.Color.FromArgb((int)(c.A * 255), (int)(c.R * 255), (int)(c.G * 255), (int)(c.B * 255));

        public static implicit operator Color(System.Drawing.Color c) => c.IsEmpty ? Default : FromRgba(c.R, c.G, c.B, c.A);

        public bool Equals(Color other) => _isDefault == other._isDefault && R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => (R, G, B, A, _isDefault).GetHashCode();
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override string ToString() => _isDefault ? "[Color: Default]" : $"[Color: A={A}, R={R}, G={G}, B={B}]";
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);

        internal static Thickness Parse(string value)
        {
            var p = value.Split(value.Contains(',') ? new[] { ',' } : new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => double.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
            switch (p.Length)
            {
                case 1: return new Thickness(p[0]);
                case 2: return new Thickness(p[0], p[1]);
                case 4: return new Thickness(p[0], p[1], p[2], p[3]);
                default: throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.Thickness");
            }
        }

        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => (Left, Top, Right, Bottom).GetHashCode();
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength : IEquatable<GridLength>
    {
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);

        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type)
        {
            if (value < 0 || double.IsNaN(value)) throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
            Value = value; GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);

        internal static GridLength Parse(string value)
        {
            value = value.Trim();
            if (value.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return Auto;
            if (value.EndsWith("*"))
                return new GridLength(value.Length == 1 ? 1 : double.Parse(value.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(value, CultureInfo.InvariantCulture));
        }

        public bool Equals(GridLength o) => Value == o.Value && GridUnitType == o.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength g && Equals(g);
        public override int GetHashCode() => (Value, GridUnitType).GetHashCode();
        public override string ToString() => $"{Value}.{GridUnitType}";
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions : IEquatable<LayoutOptions>
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false),
            Center = new LayoutOptions(LayoutAlignment.Center, false), End = new LayoutOptions(LayoutAlignment.End, false),
            Fill = new LayoutOptions(LayoutAlignment.Fill, false), StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true),
            CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true), EndAndExpand = new LayoutOptions(LayoutAlignment.End, true),
            FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions l && Equals(l);
        public override int GetHashCode() => (Alignment, Expands).GetHashCode();
    }

    public enum TextAlignment { Start, Center, End }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum TextType { Text, Html }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewCachingStrategy { RetainElement, RecycleElement, RecycleElementAndDataTemplate }
    public enum ListViewSelectionMode { None, Single }
    public enum SelectionMode { None, Single, Multiple }
    public enum EditorAutoSizeOption { Disabled, TextChanges }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };

        public static implicit operator ImageSource(string source) => source == null ? null
            : Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);

        public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => "File: " + File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public override string ToString() => "Uri: " + Uri;
    }

    public abstract class TypeConverter
    {
        public virtual bool CanConvertFrom(Type sourceType) => sourceType == typeof(string);
        public abstract object ConvertFromInvariantString(string value);
    }

    public class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => GridLength.Parse(value);
    }

    public class TextAlignmentConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            switch (value?.Trim().ToLowerInvariant())
            {
                case "left": return TextAlignment.Start;
                case "right": return TextAlignment.End;
                default: return Enum.Parse(typeof(TextAlignment), value, true);
            }
        }
    }

    public class FontSizeConverter : TypeConverter
    {
        /// <summary>
        /// A name such as Large goes through the fixed table in Device.GetNamedSize with no element
        /// type, so it gives the same number for every control. In Xamarin.Forms the size depends
        /// on the platform and the target element.
        /// </summary>
        public override object ConvertFromInvariantString(string value)
            => double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var size) ? size
                : Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), value, true), (Type)null);
    }
}
