using System;

namespace WelsaNia.Tools.ImagingLibrary.Entities
{
    /// <summary>
    /// Image as rows of <see cref="Pixel"/>, top row first.
    /// </summary>
    public class PixelMap
    {
        private Pixel[] pixels;

        private readonly double dpiX;

        private readonly double dpiY;

        /// <summary>
        /// Creates a transparent black image of the given size and densities.
        /// </summary>
        public PixelMap(int width, int height, double dpiX, double dpiY)
        {
            this.dpiX = dpiX;
            this.dpiY = dpiY;

            Resize(width, height);
        }

        /// <summary>
        /// Creates a copy of the source image; later changes to one do not show in the other.
        /// </summary>
        public PixelMap(PixelMap source)
        {
            dpiX = source.dpiX;
            dpiY = source.dpiY;
            Width = source.Width;
            Height = source.Height;
            pixels = (Pixel[])source.pixels.Clone();
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Pixel in column x of row y. A position outside the image throws IndexOutOfRangeException.
        /// </summary>
        public Pixel this[int x, int y]
        {
            get
            {
                CheckPosition(x, y);

                return pixels[(y * Width) + x];
            }

            set
            {
                CheckPosition(x, y);

                pixels[(y * Width) + x] = value;
            }
        }

        /// <summary>
        /// The pixels row by row as R, G, B, A bytes, the layout of an Android Argb8888 buffer.
        /// </summary>
        public byte[] ToByteArray()
        {
            var bytes = new byte[pixels.Length * 4];

            for (int i = 0, j = 0; i < pixels.Length; i++, j += 4)
            {
                bytes[j] = pixels[i].R;
                bytes[j + 1] = pixels[i].G;
                bytes[j + 2] = pixels[i].B;
                bytes[j + 3] = pixels[i].A;
            }

            return bytes;
        }

        /// <summary>
        /// Gives the image a new size, the densities kept; every pixel becomes transparent black.
        /// Filters use it to write their result into the shared Source.
        /// </summary>
        internal void Resize(int width, int height)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentOutOfRangeException(width < 0 ? nameof(width) : nameof(height));
            }

            Width = width;
            Height = height;
            pixels = new Pixel[width * height];
        }

        private void CheckPosition(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
            {
                throw new IndexOutOfRangeException($"({x}, {y}) is outside the {Width}x{Height} image.");
            }
        }
    }
}
