/*
 * Simplifies an ordered polygon by dropping vertices whose angle is wider than MaxAngleToKeep,
 * that is, points lying almost on a straight line between their neighbours. OptimizeShape tests
 * each middle vertex as its successor arrives, then tests the two vertices where the shape closes.
 */
using System;
using System.Collections.Generic;

using WelsaNia.Tools.ImagingLibrary.Entities;

namespace WelsaNia.Tools.ImagingLibrary.Maths
{
    public class FlatAnglesOptimizer
    {
        private float maxAngleToKeep = 160f;

        public float MaxAngleToKeep
        {
            get
            {
                return maxAngleToKeep;
            }

            set
            {
                // Angles are in degrees, and 180 means a straight vertex. The setter clamps to
                // 140..180, so 120 becomes 140, but the constructor below stores its argument
                // unclamped.
                maxAngleToKeep = Math.Min(180, Math.Max(140, value));
            }
        }

        public FlatAnglesOptimizer()
        {
        }

        public FlatAnglesOptimizer(float maxAngleToKeep)
        {
            this.maxAngleToKeep = maxAngleToKeep;
        }

        public List<Point> OptimizeShape(List<Point> shape)
        {
            var ret = new List<Point>();

            if (shape.Count <= 3)
            {
                ret.AddRange(shape);
            }
            else
            {
                ret.Add(shape[0]);
                ret.Add(shape[1]);

                int i = 2;

                // loop through remaining points
                for (int j = 2, n = shape.Count; j < n; j++)
                {
                    ret.Add(shape[j]);
                    i++;

                    // This is the angle at the middle of the last three kept points. For example,
                    // (0,0),(1,0),(2,0) gives 180 at (1,0), so (1,0) is removed.
                    var angle = GeometryTools.GetAngleBetweenVectors(ret[i - 2], ret[i - 3], ret[i - 1]);

                    // check if it is strange angle
                    if (angle > maxAngleToKeep)
                    {
                        // Removal is skipped only when exactly three points are kept and this is
                        // the last input point, so the result keeps at least three points.
                        if (i > 3 || j < n - 1)
                        {
                            ret.RemoveAt(i - 2);
                            i--;
                        }
                    }
                }

                // These are the closing checks: first the last point between its predecessor and
                // the first point, then the first point between the last point and the second.
                if (i > 3)
                {
                    var angle = GeometryTools.GetAngleBetweenVectors(ret[i - 1], ret[i - 2], ret[0]);

                    // check if it is strange angle
                    if (angle > maxAngleToKeep)
                    {
                        ret.RemoveAt(i - 1);
                        i--;
                    }

                    if (i > 3)
                    {
                        angle = GeometryTools.GetAngleBetweenVectors(ret[0], ret[i - 1], ret[1]);

                        if (angle > maxAngleToKeep)
                        {
                            ret.RemoveAt(0);
                        }
                    }
                }
            }

            return ret;
        }
    }
}
