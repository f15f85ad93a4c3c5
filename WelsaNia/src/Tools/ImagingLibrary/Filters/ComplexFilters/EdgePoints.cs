using System;
using System.Linq;

using WelsaNia.Tools.ImagingLibrary.Entities;

namespace WelsaNia.Tools.ImagingLibrary.Filters.ComplexFilters
{
    /// <summary>
    /// The four corners of a document in an image, named by their place on the page.
    /// </summary>
    public class EdgePoints
    {
        public Point TopLeft { get; private set; }

        public Point TopRight { get; private set; }

        public Point BottomRight { get; private set; }

        public Point BottomLeft { get; private set; }

        /// <summary>
        /// Takes four corners in any order. Going clockwise round their centre, the corner nearest
        /// the image's top left corner becomes TopLeft and the next ones TopRight, BottomRight and
        /// BottomLeft.
        /// </summary>
        /// <param name="points">Exactly four corners.</param>
        public void SetPoints(Point[] points)
        {
            if (points == null || points.Length != 4)
            {
                throw new ArgumentException("Four corner points are needed.", nameof(points));
            }

            var centerX = points.Average(p => p.X);
            var centerY = points.Average(p => p.Y);

            // With Y pointing down, a rising angle turns clockwise on screen.
            var clockwise = points.OrderBy(p => Math.Atan2(p.Y - centerY, p.X - centerX)).ToList();
            var first = clockwise.IndexOf(clockwise.OrderBy(p => p.X + p.Y).First());

            TopLeft = clockwise[first];
            TopRight = clockwise[(first + 1) % 4];
            BottomRight = clockwise[(first + 2) % 4];
            BottomLeft = clockwise[(first + 3) % 4];
        }

        /// <summary>
        /// Corners for the image from which one scaled by <paramref name="scale"/> was made, e.g.
        /// corners found at 40% with scale 0.4 give the corners on the full image.
        /// </summary>
        public EdgePoints ZoomIn(double scale)
        {
            return new EdgePoints
            {
                TopLeft = Zoom(TopLeft, scale),
                TopRight = Zoom(TopRight, scale),
                BottomRight = Zoom(BottomRight, scale),
                BottomLeft = Zoom(BottomLeft, scale),
            };
        }

        /// <summary>
        /// Pixel centres are lined up as in the BicubicFilter.
        /// </summary>
        private static Point Zoom(Point point, double scale)
        {
            return new Point((int)Math.Round(((point.X + 0.5) / scale) - 0.5), (int)Math.Round(((point.Y + 0.5) / scale) - 0.5));
        }
    }
}
