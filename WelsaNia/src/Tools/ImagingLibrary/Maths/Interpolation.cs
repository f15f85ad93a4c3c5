namespace WelsaNia.Tools.ImagingLibrary.Maths
{
    internal static class Interpolation
    {
        /// <summary>
        /// Target function as result of Horner schema for <c>a = -0.5</c>.
        /// </summary>
        /// <param name="x"><c>x</c> relative distance from nearest pixel to the point of interpolation.</param>
        /// <returns><c>x</c> relative distance transformed into weight.</returns>
        public static double BiCubicKernel(double x)
        {
            if (x < 0)
            {
                // we also can use abs function here
                x = -x;
            }

            // For |x| of 2 or more the weight stays 0.
            double value = 0;

            if (x <= 1)
            {
                value = ((1.5 * x - 2.5) * x * x + 1);
            }
            else if (x < 2)
            {
                value = (((-0.5 * x + 2.5) * x - 4) * x + 2.0);
            }

            return value;
        }
    }
}
