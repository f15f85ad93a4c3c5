/*
 * Pairs the three subject ids with a Display string; the dashboard and each transfer use this
 * type.
 */
namespace NorbeRio.DocumentTransfer
{
    public class DocumentTransferSubjectDisplay
    {
        public int STID { get; set; }

        public int AGID { get; set; }

        public int AnstID { get; set; }

        public string Display { get; set; }
    }
}
