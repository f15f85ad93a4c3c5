/*
 * Carries a new message to send: the target subject, an optional subject text, and the message
 * body with attached files.
 */
using System.Collections.Generic;

namespace NorbeRio.MessageExchange
{
    public class SendMessageExchange
    {
        public MessageExchangeSubject Subject { get; set; }
        public string? SubjectText { get; set; }
        public SendMessageExchangeDetail Message { get; set; }
    }

    public class SendMessageExchangeDetail
    {
        public string MessageText { get; set; }
        public IList<MessageExchangeFile> Files { get; set; } = new List<MessageExchangeFile>();
    }
}
