namespace WelsaNia.Tools.ImagingLibrary.Entities
{
    /// <summary>
    /// Connected group of object pixels found by the BlobCounter.
    /// </summary>
    public class Blob
    {
        /// <summary>
        /// Label of the blob's pixels in the BlobCounter's label map, starting at 1.
        /// </summary>
        public int Id { get; internal set; }

        /// <summary>
        /// Number of pixels in the blob.
        /// </summary>
        public int Area { get; internal set; }

        /// <summary>
        /// Left edge of the bounding rectangle.
        /// </summary>
        public int Left { get; internal set; }

        /// <summary>
        /// Top edge of the bounding rectangle.
        /// </summary>
        public int Top { get; internal set; }

        /// <summary>
        /// Width of the bounding rectangle in pixels.
        /// </summary>
        public int Width { get; internal set; }

        /// <summary>
        /// Height of the bounding rectangle in pixels.
        /// </summary>
        public int Height { get; internal set; }

        /// <summary>
        /// Mean position of the blob's pixels.
        /// </summary>
        public Point CenterOfGravity { get; internal set; }
    }
}
