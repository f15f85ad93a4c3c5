/*
 * Bundles a send request: the subject as ids and as text, the file, and the signing options.
 */
namespace NorbeRio.DocumentTransfer
{
    public class SendDocumentTransfer
    {
        public DocumentTransferSubject Subject { get; set; }

        public string SubjectText { get; set; }

        public DocumentTransferFile File { get; set; }

        public DocumentTransferSign Sign { get; set; }
    }
}
