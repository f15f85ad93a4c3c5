/*
 * Identifies a transfer subject either by an STID and AGID pair or by an AnstID alone. The AG and
 * Anst factories call the matching constructor, leaving the ids they do not set at their default
 * of zero. For example, AG(3, 7) gives STID 3, AGID 7 and AnstID 0.
 */
namespace NorbeRio.DocumentTransfer
{
    public class DocumentTransferSubject
    {
        public DocumentTransferSubject()
        {

        }

        public DocumentTransferSubject(int anstid)
        {
            this.AnstID = anstid;
        }

        public DocumentTransferSubject(int stid, int agid)
        {
            this.STID = stid;
            this.AGID = agid;
        }

        public int STID { get; set; }

        public int AGID { get; set; }

        public int AnstID { get; set; }

        public static DocumentTransferSubject AG(int stid, int agid)
        {
            return new DocumentTransferSubject(stid, agid);
        }

        public static DocumentTransferSubject Anst(int anstid)
        {
            return new DocumentTransferSubject(anstid);
        }
    }
}
