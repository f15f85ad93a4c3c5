namespace WelsaNia.Tools.ImagingLibrary.Enums
{
    /// <summary>
    /// type of approximation of the shape
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Zero, the default, means no shape was recognized.
        /// </summary>
        Unknown = 0,
        Circle = 1,
        Triangle = 2,
        Quadrilateral = 3,
    }
}
