/*
 * Holds one key-value filter option for stored files.
 */
namespace NorbeRio.StorageFile
{
    public class StorageFileFilterDisplay
    {
        public string? Key { get; set; }

        public string? Value { get; set; }
    }
}
