using System;

using WelsaNia.Tools.ImagingLibrary.Entities;
using WelsaNia.Tools.ImagingLibrary.Maths;

namespace WelsaNia.Tools.ImagingLibrary.Filters.BasicFilters
{
    /// <summary>
    /// Resizes the image by a factor with bicubic interpolation.
    /// </summary>
    public class BicubicFilter : FilterBase
    {
        /// <summary>
        /// Factor applied to width and height.
        /// </summary>
        private readonly double scale;

        /// <summary>
        /// Initializes a new instance of the <see cref="BicubicFilter"/> class.
        /// </summary>
        /// <param name="scale">Factor applied to width and height: 0.4 gives 40% of each side.</param>
        public BicubicFilter(double scale)
        {
            if (scale <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(scale));
            }

            this.scale = scale;
        }

        public override void OnProcess()
        {
            var input = new PixelMap(Source);

            // At least one pixel per side, so a tiny image still gives an image.
            var width = Math.Max(1, (int)Math.Round(input.Width * scale));
            var height = Math.Max(1, (int)Math.Round(input.Height * scale));

            var xFactor = (double)input.Width / width;
            var yFactor = (double)input.Height / height;

            Source.Resize(width, height);

            var weightsX = new double[4];
            var indexesX = new int[4];

            for (int y = 0; y < height; y++)
            {
                // Pixel centres are lined up, so both images cover the same area.
                var oy = ((y + 0.5) * yFactor) - 0.5;
                var oy1 = (int)Math.Floor(oy);
                var dy = oy - oy1;

                for (int x = 0; x < width; x++)
                {
                    var ox = ((x + 0.5) * xFactor) - 0.5;
                    var ox1 = (int)Math.Floor(ox);
                    var dx = ox - ox1;

                    for (int n = -1; n <= 2; n++)
                    {
                        weightsX[n + 1] = Interpolation.BiCubicKernel(dx - n);
                        indexesX[n + 1] = Math.Min(input.Width - 1, Math.Max(0, ox1 + n));
                    }

                    double r = 0, g = 0, b = 0, a = 0;

                    // The 4x4 neighbourhood; positions past the edge repeat the edge pixel.
                    for (int m = -1; m <= 2; m++)
                    {
                        var weightY = Interpolation.BiCubicKernel(m - dy);
                        var sy = Math.Min(input.Height - 1, Math.Max(0, oy1 + m));

                        for (int n = 0; n < 4; n++)
                        {
                            var weight = weightY * weightsX[n];
                            var pixel = input[indexesX[n], sy];

                            r += weight * pixel.R;
                            g += weight * pixel.G;
                            b += weight * pixel.B;
                            a += weight * pixel.A;
                        }
                    }

                    Source[x, y] = new Pixel
                    {
                        R = ToByte(r),
                        G = ToByte(g),
                        B = ToByte(b),
                        A = ToByte(a),
                    };
                }
            }
        }

        /// <summary>
        /// The kernel overshoots near sharp edges, so values are clamped to 0–255.
        /// </summary>
        private static byte ToByte(double value)
        {
            return (byte)Math.Min(255, Math.Max(0, Math.Round(value)));
        }
    }
}
