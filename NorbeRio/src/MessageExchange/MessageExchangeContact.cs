/*
 * Describes a contact for message exchange: display texts, email, phone, image, up to three links
 * and the subjects that contact is responsible for.
 */
using System.Collections.Generic;

namespace NorbeRio.MessageExchange
{
    public class MessageExchangeContact
    {
        public string? Title { get; set; }
        public string? Subtitle { get; set; }
        public string? Email { get; set; }
        public string? Phone { get; set; }
        public string? Image { get; set; }
        public Link? Link1 { get; set; }
        public Link? Link2 { get; set; }
        public Link? Link3 { get; set; }
        public IList<MessageExchangeSubjectDisplay> ResponsibleSubjects { get; set; }
    }
}
