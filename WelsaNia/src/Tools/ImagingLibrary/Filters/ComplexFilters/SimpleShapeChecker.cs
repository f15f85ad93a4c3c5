using System;
using System.Collections.Generic;
using System.Linq;

using WelsaNia.Tools.ImagingLibrary.Entities;
using WelsaNia.Tools.ImagingLibrary.Maths;

namespace WelsaNia.Tools.ImagingLibrary.Filters.ComplexFilters
{
    /// <summary>
    /// Tells whether the edge points of a blob outline a simple shape.
    /// </summary>
    public class SimpleShapeChecker
    {
        /// <summary>
        /// Mean distance, in pixels, from the edge points to the shape that is always accepted.
        /// </summary>
        private const float MinAcceptableDistortion = 0.5f;

        /// <summary>
        /// Mean distance accepted as a share of the mean of the shape's width and height.
        /// </summary>
        private const float RelativeDistortionLimit = 0.03f;

        /// <summary>
        /// Shortest side, in pixels, of a quadrilateral; smaller ones cannot be told from noise.
        /// </summary>
        private const double MinSideLength = 8;

        /// <summary>
        /// Corners whose angle exceeds this many degrees lie on a straight side.
        /// </summary>
        private const float MaxCornerAngle = 160f;

        /// <summary>
        /// Checks whether the points lie on the sides of a convex quadrilateral.
        /// </summary>
        /// <param name="edgePoints">Outline points of a blob.</param>
        /// <param name="corners">The four corners, in order around the shape, or null when the
        /// points are no quadrilateral.</param>
        /// <returns><c>True</c> if the points form a quadrilateral; otherwise <c>False</c>.</returns>
        public bool IsQuadrilateral(List<Point> edgePoints, out List<Point> corners)
        {
            corners = null;

            if (edgePoints == null || edgePoints.Count < 4)
            {
                return false;
            }

            // The outline is the convex hull without its near-straight vertices, cut down to the
            // four vertices that span the most area.
            var shape = new FlatAnglesOptimizer(MaxCornerAngle).OptimizeShape(GetConvexHull(edgePoints));

            while (shape.Count > 4)
            {
                var smallest = 0;
                var smallestArea = double.MaxValue;

                for (int i = 0; i < shape.Count; i++)
                {
                    var area = GetTriangleArea(shape[(i + shape.Count - 1) % shape.Count], shape[i], shape[(i + 1) % shape.Count]);

                    if (area < smallestArea)
                    {
                        smallestArea = area;
                        smallest = i;
                    }
                }

                shape.RemoveAt(smallest);
            }

            if (shape.Count < 4)
            {
                return false;
            }

            for (int i = 0; i < 4; i++)
            {
                var previous = shape[(i + 3) % 4];
                var next = shape[(i + 1) % 4];

                // A corner that is almost straight makes a triangle; one that is too short, a speck.
                if (!(GeometryTools.GetAngleBetweenVectors(shape[i], previous, next) <= MaxCornerAngle)
                    || GetDistance(shape[i], next) < MinSideLength)
                {
                    return false;
                }
            }

            var width = edgePoints.Max(p => p.X) - edgePoints.Min(p => p.X) + 1;
            var height = edgePoints.Max(p => p.Y) - edgePoints.Min(p => p.Y) + 1;

            var meanDistance = edgePoints.Average(p => Enumerable.Range(0, 4).Min(i => GetDistanceToSegment(p, shape[i], shape[(i + 1) % 4])));

            if (meanDistance > Math.Max(MinAcceptableDistortion, RelativeDistortionLimit * (width + height) / 2))
            {
                return false;
            }

            corners = shape;

            return true;
        }

        /// <summary>
        /// Convex hull by Andrew's monotone chain, counter-clockwise on screen, without repeated
        /// or collinear points.
        /// </summary>
        private static List<Point> GetConvexHull(List<Point> points)
        {
            var sorted = points.Distinct().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();

            if (sorted.Count < 3)
            {
                return sorted;
            }

            var hull = new Point[2 * sorted.Count];
            var k = 0;

            for (int i = 0; i < sorted.Count; i++)
            {
                while (k >= 2 && Cross(hull[k - 2], hull[k - 1], sorted[i]) <= 0)
                {
                    k--;
                }

                hull[k++] = sorted[i];
            }

            for (int i = sorted.Count - 2, lower = k + 1; i >= 0; i--)
            {
                while (k >= lower && Cross(hull[k - 2], hull[k - 1], sorted[i]) <= 0)
                {
                    k--;
                }

                hull[k++] = sorted[i];
            }

            // The last point repeats the first.
            return hull.Take(k - 1).ToList();
        }

        private static long Cross(Point o, Point a, Point b)
        {
            return ((long)(a.X - o.X) * (b.Y - o.Y)) - ((long)(a.Y - o.Y) * (b.X - o.X));
        }

        private static double GetTriangleArea(Point a, Point b, Point c)
        {
            return Math.Abs(Cross(a, b, c)) / 2.0;
        }

        private static double GetDistance(Point a, Point b)
        {
            return Math.Sqrt(((double)(a.X - b.X) * (a.X - b.X)) + ((double)(a.Y - b.Y) * (a.Y - b.Y)));
        }

        private static double GetDistanceToSegment(Point p, Point a, Point b)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            var lengthSquared = (dx * dx) + (dy * dy);

            if (lengthSquared == 0)
            {
                return GetDistance(p, a);
            }

            // Position of the foot of the perpendicular along the segment, kept within its ends.
            var t = Math.Max(0, Math.Min(1, (((p.X - a.X) * dx) + ((p.Y - a.Y) * dy)) / lengthSquared));
            var fx = a.X + (t * dx) - p.X;
            var fy = a.Y + (t * dy) - p.Y;

            return Math.Sqrt((fx * fx) + (fy * fy));
        }
    }
}
