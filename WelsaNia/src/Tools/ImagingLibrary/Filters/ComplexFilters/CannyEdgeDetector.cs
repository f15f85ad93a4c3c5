using System;
using System.Collections.Generic;

using WelsaNia.Tools.ImagingLibrary.Entities;

namespace WelsaNia.Tools.ImagingLibrary.Filters.ComplexFilters
{
    /// <summary>
    /// Canny edge detector: grayscale, Gaussian blur, Sobel gradient, thinning to the local maxima
    /// and hysteresis with two thresholds. The result has the same size; edge pixels are white,
    /// everything else black, all opaque.
    /// </summary>
    public class CannyEdgeDetector : FilterBase
    {
        /// <summary>
        /// Gradient strength (the plain Sobel sum, eight times the gray step per pixel) below which
        /// a pixel is never an edge.
        /// </summary>
        private const double LowThreshold = 40;

        /// <summary>
        /// Gradient strength from which a pixel is an edge on its own. Weaker pixels between the two
        /// thresholds count only when connected to such a pixel.
        /// </summary>
        private const double HighThreshold = 100;

        /// <summary>
        /// Sigma of the Gaussian blur that removes noise before the gradient is taken.
        /// </summary>
        private const double GaussianSigma = 1.4;

        /// <summary>
        /// Pixels on each side of the centre of the Gaussian kernel.
        /// </summary>
        private const int GaussianRadius = 2;

        public override void OnProcess()
        {
            var width = Source.Width;
            var height = Source.Height;

            var gray = Blur(ToGrayscale(Source), width, height);

            // Sobel gradient; positions past the edge repeat the edge pixel, so the image frame
            // itself is no edge.
            var magnitude = new double[width * height];
            var direction = new byte[width * height];

            for (int y = 0; y < height; y++)
            {
                var y0 = Math.Max(0, y - 1);
                var y2 = Math.Min(height - 1, y + 1);

                for (int x = 0; x < width; x++)
                {
                    var x0 = Math.Max(0, x - 1);
                    var x2 = Math.Min(width - 1, x + 1);

                    var gx = gray[(y0 * width) + x2] + (2 * gray[(y * width) + x2]) + gray[(y2 * width) + x2]
                           - gray[(y0 * width) + x0] - (2 * gray[(y * width) + x0]) - gray[(y2 * width) + x0];
                    var gy = gray[(y2 * width) + x0] + (2 * gray[(y2 * width) + x]) + gray[(y2 * width) + x2]
                           - gray[(y0 * width) + x0] - (2 * gray[(y0 * width) + x]) - gray[(y0 * width) + x2];

                    magnitude[(y * width) + x] = Math.Sqrt((gx * gx) + (gy * gy));
                    direction[(y * width) + x] = Quantize(gx, gy);
                }
            }

            var thin = SuppressNonMaxima(magnitude, direction, width, height);
            var edges = Hysteresis(thin, width, height);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var value = edges[(y * width) + x] ? (byte)255 : (byte)0;

                    Source[x, y] = new Pixel { R = value, G = value, B = value, A = 255 };
                }
            }
        }

        /// <summary>
        /// Direction of the gradient rounded to 0, 45, 90 or 135 degrees, given as 0–3.
        /// </summary>
        private static byte Quantize(double gx, double gy)
        {
            var angle = Math.Atan2(gy, gx) * 180 / Math.PI;

            if (angle < 0)
            {
                angle += 180;
            }

            if (angle < 22.5 || angle >= 157.5)
            {
                return 0;
            }

            if (angle < 67.5)
            {
                return 1;
            }

            return angle < 112.5 ? (byte)2 : (byte)3;
        }

        /// <summary>
        /// Luma of each pixel (ITU-R BT.601 weights).
        /// </summary>
        private static double[] ToGrayscale(PixelMap map)
        {
            var gray = new double[map.Width * map.Height];

            for (int y = 0; y < map.Height; y++)
            {
                for (int x = 0; x < map.Width; x++)
                {
                    var pixel = map[x, y];

                    gray[(y * map.Width) + x] = (0.299 * pixel.R) + (0.587 * pixel.G) + (0.114 * pixel.B);
                }
            }

            return gray;
        }

        /// <summary>
        /// Separable Gaussian blur, one pass along the rows and one along the columns.
        /// </summary>
        private static double[] Blur(double[] gray, int width, int height)
        {
            var radius = GaussianRadius;
            var kernel = new double[(2 * radius) + 1];
            var sum = 0.0;

            for (int i = -radius; i <= radius; i++)
            {
                kernel[i + radius] = Math.Exp(-(i * i) / (2 * GaussianSigma * GaussianSigma));
                sum += kernel[i + radius];
            }

            for (int i = 0; i < kernel.Length; i++)
            {
                kernel[i] /= sum;
            }

            var rows = new double[gray.Length];
            var result = new double[gray.Length];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var value = 0.0;

                    for (int i = -radius; i <= radius; i++)
                    {
                        value += kernel[i + radius] * gray[(y * width) + Math.Min(width - 1, Math.Max(0, x + i))];
                    }

                    rows[(y * width) + x] = value;
                }
            }

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var value = 0.0;

                    for (int i = -radius; i <= radius; i++)
                    {
                        value += kernel[i + radius] * rows[(Math.Min(height - 1, Math.Max(0, y + i)) * width) + x];
                    }

                    result[(y * width) + x] = value;
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps a gradient only where it is the largest of the three pixels across the edge, so
        /// edges are one pixel thin.
        /// </summary>
        private static double[] SuppressNonMaxima(double[] magnitude, byte[] direction, int width, int height)
        {
            var thin = new double[magnitude.Length];

            for (int y = 1; y < height - 1; y++)
            {
                for (int x = 1; x < width - 1; x++)
                {
                    var i = (y * width) + x;
                    double before, after;

                    switch (direction[i])
                    {
                        case 0:
                            before = magnitude[i - 1];
                            after = magnitude[i + 1];
                            break;
                        case 1:
                            before = magnitude[i - width - 1];
                            after = magnitude[i + width + 1];
                            break;
                        case 2:
                            before = magnitude[i - width];
                            after = magnitude[i + width];
                            break;
                        default:
                            before = magnitude[i - width + 1];
                            after = magnitude[i + width - 1];
                            break;
                    }

                    // Ties go to the first pixel of a flat ridge only, so a plateau stays thin.
                    if (magnitude[i] > before && magnitude[i] >= after)
                    {
                        thin[i] = magnitude[i];
                    }
                }
            }

            return thin;
        }

        /// <summary>
        /// Marks the pixels at or above HighThreshold and every pixel at or above LowThreshold
        /// connected to them (8-neighbourhood).
        /// </summary>
        private static bool[] Hysteresis(double[] thin, int width, int height)
        {
            var edges = new bool[thin.Length];
            var stack = new Stack<int>();

            for (int i = 0; i < thin.Length; i++)
            {
                if (thin[i] >= HighThreshold && !edges[i])
                {
                    edges[i] = true;
                    stack.Push(i);

                    while (stack.Count > 0)
                    {
                        var current = stack.Pop();
                        var cx = current % width;
                        var cy = current / width;

                        for (int ny = Math.Max(0, cy - 1); ny <= Math.Min(height - 1, cy + 1); ny++)
                        {
                            for (int nx = Math.Max(0, cx - 1); nx <= Math.Min(width - 1, cx + 1); nx++)
                            {
                                var n = (ny * width) + nx;

                                if (!edges[n] && thin[n] >= LowThreshold)
                                {
                                    edges[n] = true;
                                    stack.Push(n);
                                }
                            }
                        }
                    }
                }
            }

            return edges;
        }
    }
}
