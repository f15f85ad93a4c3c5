/*
 * Angle helpers for Point values: the angle at a vertex between two rays, and the angle between
 * two lines built from point pairs and passed to LineExtension.
 */
using System;

using WelsaNia.Tools.ImagingLibrary.Entities;
using WelsaNia.Tools.ImagingLibrary.Extensions;

namespace WelsaNia.Tools.ImagingLibrary.Maths
{
    public static class GeometryTools
    {
        public static float GetAngleBetweenVectors(Point startPoint, Point vector1end, Point vector2end)
        {
            double v1x = vector1end.X - startPoint.X;
            double v1y = vector1end.Y - startPoint.Y;

            double v2x = vector2end.X - startPoint.X;
            double v2y = vector2end.Y - startPoint.Y;

            // Divides the dot product by the product of the lengths and converts the Acos result
            // to degrees (0..180). For example, rays (1,0) and (0,1) give 90. A zero-length ray
            // yields NaN.
            var angle = Math.Acos((v1x * v2x + v1y * v2y) / (Math.Sqrt(v1x * v1x + v1y * v1y) * Math.Sqrt(v2x * v2x + v2y * v2y))) * 180 / Math.PI;

            return (float)angle;
        }

        public static float GetAngleBetweenLines(Point a1, Point a2, Point b1, Point b2)
        {
            return LineExtension.GetAngleBetweenLines(FromPoints(a1, a2), FromPoints(b1, b2));
        }

        private static Line FromPoints(Point point1, Point point2)
        {
            return new Line { X1 = point1.X, X2 = point2.X, Y1 = point1.Y, Y2 = point2.Y };
        }
    }
}
