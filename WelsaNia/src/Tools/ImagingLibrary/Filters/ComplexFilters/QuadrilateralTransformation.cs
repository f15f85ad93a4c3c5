using System;

using WelsaNia.Tools.ImagingLibrary.Entities;

namespace WelsaNia.Tools.ImagingLibrary.Filters.ComplexFilters
{
    /// <summary>
    /// Straightens a quadrilateral of the image into an upright rectangle (a perspective
    /// transformation). The result is as wide as the longer of the top and bottom sides and as
    /// high as the longer of the left and right sides.
    /// </summary>
    public class QuadrilateralTransformation : FilterBase
    {
        private readonly EdgePoints edgePoints;

        private readonly bool useInterpolation;

        /// <summary>
        /// Initializes a new instance of the <see cref="QuadrilateralTransformation"/> class.
        /// </summary>
        /// <param name="edgePoints">Corners of the quadrilateral in the Source image.</param>
        /// <param name="useInterpolation"><c>True</c> blends the four nearest pixels (bilinear);
        /// <c>False</c> takes the nearest one.</param>
        public QuadrilateralTransformation(EdgePoints edgePoints, bool useInterpolation)
        {
            this.edgePoints = edgePoints ?? throw new ArgumentNullException(nameof(edgePoints));
            this.useInterpolation = useInterpolation;
        }

        public override void OnProcess()
        {
            var input = new PixelMap(Source);

            var topLeft = edgePoints.TopLeft;
            var topRight = edgePoints.TopRight;
            var bottomRight = edgePoints.BottomRight;
            var bottomLeft = edgePoints.BottomLeft;

            var width = Math.Max(1, (int)Math.Round(Math.Max(GetDistance(topLeft, topRight), GetDistance(bottomLeft, bottomRight))));
            var height = Math.Max(1, (int)Math.Round(Math.Max(GetDistance(topLeft, bottomLeft), GetDistance(topRight, bottomRight))));

            // Projective map of the unit square onto the quadrilateral, (0,0) to TopLeft,
            // (1,0) to TopRight, (1,1) to BottomRight and (0,1) to BottomLeft:
            // x = (a u + b v + c) / (g u + h v + 1), y = (d u + e v + f) / (g u + h v + 1).
            double x0 = topLeft.X, y0 = topLeft.Y;
            double x1 = topRight.X, y1 = topRight.Y;
            double x2 = bottomRight.X, y2 = bottomRight.Y;
            double x3 = bottomLeft.X, y3 = bottomLeft.Y;

            var sx = x0 - x1 + x2 - x3;
            var sy = y0 - y1 + y2 - y3;
            double g = 0, h = 0;

            if (sx != 0 || sy != 0)
            {
                var dx1 = x1 - x2;
                var dx2 = x3 - x2;
                var dy1 = y1 - y2;
                var dy2 = y3 - y2;
                var denominator = (dx1 * dy2) - (dx2 * dy1);

                if (denominator == 0)
                {
                    throw new InvalidOperationException("The corners do not form a quadrilateral.");
                }

                g = ((sx * dy2) - (dx2 * sy)) / denominator;
                h = ((dx1 * sy) - (sx * dy1)) / denominator;
            }

            var a = x1 - x0 + (g * x1);
            var b = x3 - x0 + (h * x3);
            var d = y1 - y0 + (g * y1);
            var e = y3 - y0 + (h * y3);

            Source.Resize(width, height);

            for (int y = 0; y < height; y++)
            {
                var v = height > 1 ? (double)y / (height - 1) : 0;

                for (int x = 0; x < width; x++)
                {
                    var u = width > 1 ? (double)x / (width - 1) : 0;
                    var w = (g * u) + (h * v) + 1;

                    var sourceX = ((a * u) + (b * v) + x0) / w;
                    var sourceY = ((d * u) + (e * v) + y0) / w;

                    Source[x, y] = useInterpolation ? GetBilinear(input, sourceX, sourceY) : GetNearest(input, sourceX, sourceY);
                }
            }
        }

        private static double GetDistance(Point a, Point b)
        {
            return Math.Sqrt(((double)(a.X - b.X) * (a.X - b.X)) + ((double)(a.Y - b.Y) * (a.Y - b.Y)));
        }

        /// <summary>
        /// Positions outside the image take the nearest edge pixel.
        /// </summary>
        private static Pixel GetNearest(PixelMap map, double x, double y)
        {
            return map[Clamp((int)Math.Round(x), map.Width), Clamp((int)Math.Round(y), map.Height)];
        }

        private static Pixel GetBilinear(PixelMap map, double x, double y)
        {
            var left = (int)Math.Floor(x);
            var top = (int)Math.Floor(y);
            var dx = x - left;
            var dy = y - top;

            var x1 = Clamp(left, map.Width);
            var x2 = Clamp(left + 1, map.Width);
            var y1 = Clamp(top, map.Height);
            var y2 = Clamp(top + 1, map.Height);

            var p11 = map[x1, y1];
            var p21 = map[x2, y1];
            var p12 = map[x1, y2];
            var p22 = map[x2, y2];

            return new Pixel
            {
                R = Blend(p11.R, p21.R, p12.R, p22.R, dx, dy),
                G = Blend(p11.G, p21.G, p12.G, p22.G, dx, dy),
                B = Blend(p11.B, p21.B, p12.B, p22.B, dx, dy),
                A = Blend(p11.A, p21.A, p12.A, p22.A, dx, dy),
            };
        }

        private static byte Blend(byte topLeft, byte topRight, byte bottomLeft, byte bottomRight, double dx, double dy)
        {
            var top = topLeft + ((topRight - topLeft) * dx);
            var bottom = bottomLeft + ((bottomRight - bottomLeft) * dx);

            return (byte)Math.Round(top + ((bottom - top) * dy));
        }

        private static int Clamp(int value, int size)
        {
            return Math.Min(size - 1, Math.Max(0, value));
        }
    }
}
