/*
 * Pairs the subject ids STID, AGID and AnstID with the text shown for that subject.
 */
namespace NorbeRio.MessageExchange
{
    public class MessageExchangeSubjectDisplay
    {
        public int STID { get; set; }
        public int AGID { get; set; }
        public int AnstID { get; set; }

        public string? Display{ get; set; }
    }
}
