namespace WelsaNia.Tools.ImagingLibrary.Entities
{
    /// <summary>
    /// Line through the points (X1, Y1) and (X2, Y2).
    /// </summary>
    public struct Line
    {
        public int X1 { get; set; }

        public int X2 { get; set; }

        public int Y1 { get; set; }

        public int Y2 { get; set; }
    }
}
