// Stand-in for Android.Graphics (Mono.Android): colours and bitmaps. Bitmaps are Skia bitmaps, as on Android.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;
        Color(int argb) { _argb = argb; }

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha << 24) | (red << 16) | (green << 8) | blue);
        public static Color Rgb(int red, int green, int blue) => Argb(255, red, green, blue);

        public static implicit operator int(Color color) => color._argb;
    }

    public sealed class Bitmap : IDisposable
    {
        readonly SKBitmap _pixels;
        internal Bitmap(SKBitmap pixels) { _pixels = pixels; }

        public int Width => _pixels.Width;
        public int Height => _pixels.Height;

        public void Dispose() => _pixels.Dispose();

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            var pixels = new SKBitmap(new SKImageInfo(width, height, config.ColorType, SKAlphaType.Premul));
            pixels.Erase(SKColors.Transparent);
            return new Bitmap(pixels);
        }

        /// <summary>
        /// Quality is passed on unchecked. Android throws IllegalArgumentException for quality
        /// outside 0 to 100.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(_pixels))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null) return false;
                data.SaveTo(stream);
                return true;
            }
        }

        public sealed class Config
        {
            public static readonly Config Argb8888 = new Config(SKColorType.Rgba8888);
            public static readonly Config Rgb565 = new Config(SKColorType.Rgb565);
            Config(SKColorType colorType) { ColorType = colorType; }
            internal SKColorType ColorType { get; }
        }

        public sealed class CompressFormat
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
            CompressFormat(SKEncodedImageFormat format) { Format = format; }
            internal SKEncodedImageFormat Format { get; }
        }
    }

    public static class BitmapFactory
    {
        // Null when the bytes are not an image, as on Android.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var pixels = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return pixels == null ? null : new Bitmap(pixels);
        }
    }
}
