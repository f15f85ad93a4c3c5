/*
 * Identifies the subject of a message exchange either by an STID and AGID pair or by a single
 * AnstID.
 */
namespace NorbeRio.MessageExchange
{
    public class MessageExchangeSubject
    {
        public MessageExchangeSubject()
        {
        }

        public MessageExchangeSubject(int anstid)
        {
            AnstID = anstid;
        }

        public MessageExchangeSubject(int stid, int agid)
        {
            STID = stid;
            AGID = agid;
        }

        public int STID { get; set; }
        public int AGID { get; set; }

        public int AnstID { get; set; }

        /// <summary>
        /// Builds the pair form, and AnstID stays 0.
        /// </summary>
        public static MessageExchangeSubject AG(int stid, int agid)
        {
            return new MessageExchangeSubject(stid, agid);
        }

        /// <summary>
        /// Builds the single-id form, and STID and AGID stay 0.
        /// </summary>
        public static MessageExchangeSubject Anst(int anstid)
        {
            return new MessageExchangeSubject(anstid);
        }
    }
}
