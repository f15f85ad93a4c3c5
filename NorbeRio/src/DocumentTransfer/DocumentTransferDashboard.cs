/*
 * Holds the subject choices and the transfer list for one dashboard; both lists start empty rather
 * than null.
 */
using System.Collections.Generic;

namespace NorbeRio.DocumentTransfer
{
    public class DocumentTransferDashboard
    {
        public IList<DocumentTransferSubjectDisplay> SubjectTypeValues { get; set; } = new List<DocumentTransferSubjectDisplay>();

        public IList<DocumentTransferDisplay> DocumentTransfers { get; set; } = new List<DocumentTransferDisplay>();
    }
}
