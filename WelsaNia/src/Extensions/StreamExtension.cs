/*
 * Copies a stream from its current position to the end into a new byte array, leaving the stream
 * read to its end.
 */
using System.IO;

namespace WelsaNia.Extensions
{
    public static class StreamExtension
    {
        public static byte[] ToArray(this Stream input)
        {
            var ms = new MemoryStream();
            input.CopyTo(ms);
            return ms.ToArray();
        }
    }
}
