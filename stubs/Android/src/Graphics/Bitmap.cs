// Stand-in for Android.Graphics.Bitmap (Mono.Android). Pixels are kept as Android keeps an
// Argb8888 bitmap in memory: rows of R, G, B, A bytes, colours premultiplied by alpha.
// Encoding goes through SkiaSharp.
using System;
using System.IO;
using System.Runtime.InteropServices;

using Java.Nio;

using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap
    {
        private Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            Pixels = new byte[width * height * 4];
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// Premultiplied R, G, B, A bytes, row by row.
        /// </summary>
        internal byte[] Pixels { get; }

        /// <summary>
        /// A transparent black bitmap. Only Argb8888 exists here.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }

            if (config != Config.Argb8888)
            {
                throw new ArgumentException("Only Argb8888 is supported.", nameof(config));
            }

            return new Bitmap(width, height);
        }

        /// <summary>
        /// Copies the buffer's bytes, from its position, over all pixels as they are, and moves
        /// the position past them. Like Android, throws when the buffer holds too few bytes.
        /// </summary>
        public void CopyPixelsFromBuffer(ByteBuffer src)
        {
            if (src.Array.Length - src.Position < Pixels.Length)
            {
                throw new InvalidOperationException("Buffer not large enough for pixels");
            }

            System.Array.Copy(src.Array, src.Position, Pixels, 0, Pixels.Length);
            src.Position += Pixels.Length;
        }

        /// <summary>
        /// The colour at (x, y) as an ARGB int, not premultiplied, as Android returns it.
        /// </summary>
        public int GetPixel(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
            {
                throw new ArgumentException("x and y must be within the bitmap");
            }

            var i = ((y * Width) + x) * 4;
            int a = Pixels[i + 3];

            if (a == 0)
            {
                return 0;
            }

            var r = Math.Min(255, ((Pixels[i] * 255) + (a / 2)) / a);
            var g = Math.Min(255, ((Pixels[i + 1] * 255) + (a / 2)) / a);
            var b = Math.Min(255, ((Pixels[i + 2] * 255) + (a / 2)) / a);

            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        /// <summary>
        /// Writes the bitmap to the stream as an image file. PNG ignores the quality.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            using (var bitmap = new SKBitmap(new SKImageInfo(Width, Height, SKColorType.Rgba8888, SKAlphaType.Premul)))
            {
                Marshal.Copy(Pixels, 0, bitmap.GetPixels(), Pixels.Length);

                using (var data = bitmap.Encode(format.Format, quality))
                {
                    if (data == null)
                    {
                        return false;
                    }

                    data.SaveTo(stream);
                }
            }

            return true;
        }

        /// <summary>
        /// Creates a bitmap from decoded pixels, premultiplied R, G, B, A bytes.
        /// </summary>
        internal static Bitmap FromPixels(int width, int height, byte[] pixels)
        {
            var bitmap = new Bitmap(width, height);

            System.Array.Copy(pixels, bitmap.Pixels, bitmap.Pixels.Length);

            return bitmap;
        }

        public sealed class Config
        {
            private Config()
            {
            }

            public static Config Argb8888 { get; } = new Config();
        }

        public sealed class CompressFormat
        {
            private CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);

            internal SKEncodedImageFormat Format { get; }
        }
    }
}
