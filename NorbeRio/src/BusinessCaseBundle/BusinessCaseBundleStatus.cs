/*
 * Enumerates bundle states 0 to 6. Unlike business case states, it has no aliases.
 */
namespace NorbeRio.BusinessCaseBundle
{
    public enum BusinessCaseBundleStatus
    {
        Created = 0,
        Transmitted = 1,
        Deleted = 2,
        Processed = 3,
        Rejected = 4,
        InProgress = 5,
        RejectedBySystem = 6,
    }
}
