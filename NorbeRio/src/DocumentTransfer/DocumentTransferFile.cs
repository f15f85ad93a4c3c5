/*
 * Holds a file's name, length, content type and raw bytes; Length is set separately from the
 * Contents array.
 */
namespace NorbeRio.DocumentTransfer
{
    public class DocumentTransferFile
    {
        public string Name { get; set; }

        public long Length { get; set; }

        public string ContentType { get; set; }

        public byte[] Contents { get; set; }
    }
}
