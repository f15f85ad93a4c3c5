namespace WelsaNia.Tools.ImagingLibrary.Maths
{
    /// <summary>
    /// Convert dimensions.
    /// </summary>
    public class DimensionConverter
    {
        /// <summary>
        /// Converts to 1D.
        /// </summary>
        /// <returns>The 1D position.</returns>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="width">Width.</param>
        public static int To1D(int x, int y, int width)
        {
            // Row-major index. Width 10, (3,2) gives 23.
            return (y * width) + x;
        }

        /// <summary>
        /// Gets the x coordinate of a 1D position.
        /// </summary>
        /// <returns>The x coordinate.</returns>
        /// <param name="pos">Position.</param>
        /// <param name="width">Width.</param>
        public static int X(int pos, int width)
        {
            // Remainder of pos by width: 23 with width 10 gives 3. A width of zero throws
            // DivideByZeroException.
            var i = pos / width;
            return pos - i * width;
        }

        /// <summary>
        /// Gets the y coordinate of a 1D position.
        /// </summary>
        /// <returns>The y coordinate.</returns>
        /// <param name="pos">Position.</param>
        /// <param name="width">Width.</param>
        public static int Y(int pos, int width)
        {
            return pos / width;
        }
    }
}
