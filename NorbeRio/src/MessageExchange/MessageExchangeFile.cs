/*
 * Holds a file's name, byte length, content type and raw contents for a message.
 */
namespace NorbeRio.MessageExchange
{
    public class MessageExchangeFile
    {
        public string? Name { get; set; }

        public long Length { get; set; }

        public string? ContentType { get; set; }

        public byte[]? Contents { get; set; }

    }
}
