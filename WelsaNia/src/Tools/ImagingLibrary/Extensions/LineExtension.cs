using System;

using WelsaNia.Tools.ImagingLibrary.Entities;

namespace WelsaNia.Tools.ImagingLibrary.Extensions
{
    public static class LineExtension
    {
        /// <summary>
        /// Smaller angle in degrees, 0–90, at which the two lines cross; 0 when they are parallel.
        /// A line whose two points coincide counts as horizontal.
        /// </summary>
        public static float GetAngleBetweenLines(this Line line1, Line line2)
        {
            var angle1 = Math.Atan2(line1.Y2 - line1.Y1, line1.X2 - line1.X1);
            var angle2 = Math.Atan2(line2.Y2 - line2.Y1, line2.X2 - line2.X1);

            // The difference of the directions, folded into 0–180 and then to the acute side, since
            // a line has no direction.
            var angle = Math.Abs(angle1 - angle2) * 180 / Math.PI % 180;

            if (angle > 90)
            {
                angle = 180 - angle;
            }

            return (float)angle;
        }
    }
}
