/*
 * Carries a new offer message to send, with its text and the uploaded files. Each file is given by
 * name, byte length, content type and raw contents.
 */
using System.Collections.Generic;

namespace NorbeRio.Offer
{
    public class SendOfferMessage
    {
        public string MessageText { get; set; }
        public IList<SendOfferMessageFile> Files { get; set; } = new List<SendOfferMessageFile>();
    }

    public class SendOfferMessageFile
    {
        public string Name { get; set; }
        public long Length { get; set; }
        public string ContentType { get; set; }
        public byte[] Contents { get; set; }
    }

}
