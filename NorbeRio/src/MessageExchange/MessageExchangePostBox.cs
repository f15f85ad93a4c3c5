/*
 * Gathers what a message exchange inbox needs: the threads, the subjects that can be chosen for a
 * message, and several contact lists. Every list starts empty rather than null.
 */
using System.Collections.Generic;

namespace NorbeRio.MessageExchange
{
    public class MessageExchangePostBox
    {
        public IList<MessageExchangeDisplay> MessageSubjects { get; set; } = new List<MessageExchangeDisplay>();

        /// <summary>
        /// Entries use the same type as a contact's ResponsibleSubjects, so both carry the same
        /// subject ids and display text.
        /// </summary>
        public IList<MessageExchangeSubjectDisplay> SubjectTypeValues { get; set; } = new List<MessageExchangeSubjectDisplay>();

        public IList<MessageExchangeContact> Contacts { get; set; } = new List<MessageExchangeContact>();

        /// <summary>
        /// Contacts1 through Contacts5 are lists separate from Contacts and are filled
        /// independently of it.
        /// </summary>
        public IList<MessageExchangeContact> Contacts1 { get; set; } = new List<MessageExchangeContact>();
        public IList<MessageExchangeContact> Contacts2 { get; set; } = new List<MessageExchangeContact>();
        public IList<MessageExchangeContact> Contacts3 { get; set; } = new List<MessageExchangeContact>();
        public IList<MessageExchangeContact> Contacts4 { get; set; } = new List<MessageExchangeContact>();
        public IList<MessageExchangeContact> Contacts5 { get; set; } = new List<MessageExchangeContact>();
    }
}
