/*
 * Enumerates business case states with aliases. Draft and New both equal Created (0), so aliased
 * names cannot be told apart once stored.
 */
namespace NorbeRio.BusinessCase
{
    public enum BusinessCaseStatus
    {
        Created = 0, Draft = Created, New = Created,
        Transmitted = 1, Running = Transmitted, Offered = Transmitted,
        Deleted = 2, Error = Deleted, Canceled = Deleted,
        Processed = 3, Success = Processed, Working = Processed,
        Rejected = 4, NotWon = Rejected,
        Booked = 5, Won = Booked,
        RejectedDraft = 6,
        HistoryCopy = 9
    }
}
