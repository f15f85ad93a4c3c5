namespace NorbeRio.DocumentTransfer
{
    /// <summary>
    /// Lifecycle states of a document transfer.
    /// </summary>
    public enum DocumentTransferStatus
    {
        Created = 0,
        Transmitted = 1,
        Withdrawn = 2,
        Accepted = 3,
        Rejected = 4,
    }
}
