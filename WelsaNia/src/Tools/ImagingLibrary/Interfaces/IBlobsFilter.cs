using WelsaNia.Tools.ImagingLibrary.Entities;

namespace WelsaNia.Tools.ImagingLibrary.Interfaces
{
    /// <summary>
    /// Criterion used to keep or drop blobs during analysis.
    /// </summary>
    public interface IBlobsFilter
    {
        /// <summary>
        /// Checks the specified BLOB.
        /// </summary>
        /// <param name="blob">The BLOB.</param>
        /// <returns>validity of the blob in the criterion.</returns>
        bool Check(Blob blob);
    }
}
