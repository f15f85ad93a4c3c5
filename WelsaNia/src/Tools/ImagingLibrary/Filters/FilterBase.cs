using WelsaNia.Tools.ImagingLibrary.Entities;

namespace WelsaNia.Tools.ImagingLibrary.Filters
{
    /// <summary>
    /// Effect for an image.
    /// </summary>
    public abstract class FilterBase
    {
        /// <summary>
        /// Occurs when the image needs to be processed.
        /// </summary>
        public abstract void OnProcess();

        /// <summary>
        /// Used to define if a filter was applied to an image.
        /// </summary>
        /// <value><c>True</c> if is applied; otherwise, <c>False</c>.</value>
        public bool IsApplied { get; set; }

        /// <summary>
        /// Source image.
        /// </summary>
        /// <value>Image as a <see cref="PixelMap"/>.</value>
        public PixelMap Source { get; set; }
    }
}
