/*
 * Carries one document transfer for display: its id and dates, the subject both as an object and
 * as text, and the signing details flattened to strings. It also holds the status as a typed value
 * and as text, and an optional process date and remark. ProcessDate is nullable, so a transfer can
 * have none.
 */
using System;

namespace NorbeRio.DocumentTransfer
{
    public class DocumentTransferDisplay
    {
        public int DocumentTransferId { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime LastModifiedDate { get; set; }

        public DocumentTransferSubjectDisplay Subject { get; set; }

        public string SubjectText { get; set; }

        public string Name { get; set; }

        public bool Sign { get; set; }

        public string SignQuality { get; set; }

        public string Signees { get; set; }

        public string SignStatus { get; set; }

        public DocumentTransferStatus Status { get; set; }

        public string StatusText { get; set; }

        public DateTime? ProcessDate { get; set; }

        public string ProcessRemark { get; set; }
    }
}
