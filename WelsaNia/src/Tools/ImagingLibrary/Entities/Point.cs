namespace WelsaNia.Tools.ImagingLibrary.Entities
{
    /// <summary>
    /// Pixel position in an image, X to the right and Y down from the top left corner.
    /// </summary>
    public struct Point
    {
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }
}
