/*
 * Enumerates transfer states 0 to 4; each value also has a second alias name.
 */
namespace NorbeRio.DocumentTransfer
{
    public enum DocumentTransferStatus
    {
        Created = 0, Open = Created,
        Transmitted = 1, Pending = Transmitted,
        Withdrawn = 2, Unknown = Withdrawn,
        Accepted = 3, Paid = Accepted,
        Rejected = 4, Overdue = Rejected,
    }
}
