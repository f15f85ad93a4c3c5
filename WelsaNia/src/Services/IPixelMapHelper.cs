using WelsaNia.Tools.ImagingLibrary.Entities;
using System.IO;

namespace WelsaNia.Services
{
    /// <summary>
    /// Converts between image streams and PixelMap for the imaging library.
    /// </summary>
    public interface IPixelMapHelper
    {
        /// <summary>
        /// Gets the pixel map.
        /// </summary>
        /// <param name="stream">The stream.</param>
        PixelMap GetPixelMap(Stream stream);

        /// <summary>
        /// Gets the bytes.
        /// </summary>
        /// <param name="pixelMap">The pixel map.</param>
        byte[] GetBytes(PixelMap pixelMap);
    }
}
