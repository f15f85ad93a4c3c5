/*
 * Enumerates offer states from Created (0) to Deleted (5).
 */
namespace NorbeRio.Offer
{
    public enum OfferStatus
    {
        Created = 0,
        Requested = 1,
        Responded = 2,
        Accepted = 3,
        Rejected = 4,
        Deleted = 5
    }
}
