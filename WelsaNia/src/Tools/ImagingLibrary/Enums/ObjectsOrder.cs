namespace WelsaNia.Tools.ImagingLibrary.Enums
{
    /// <summary>
    /// Order of blobs in output object list
    /// </summary>
    public enum ObjectsOrder
    {
        /// <summary>
        /// Leaves blobs in the order they were found.
        /// </summary>
        None = 0,
        /// <summary>
        /// In order of decline of bobs characteristic
        /// </summary>
        Size = 1,
        /// <summary>
        /// In order of decline of blobs area
        /// </summary>
        Area = 2,

        /// <summary>
        /// In order of diminution of central coordinates: from top to bottom and from left to right
        /// </summary>
        YX = 3,

        /// <summary>
        /// In order of diminution of central coordinates: from left to right and from top to bottom
        /// </summary>
        XY = 4,
    }
}
