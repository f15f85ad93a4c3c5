namespace NorbeRio.BusinessCase
{
    /// <summary>
    /// Gap before 9 keeps HistoryCopy apart from the workflow states.
    /// </summary>
    public enum BusinessCaseStatus
    {
        Created = 0,
        Transmitted = 1,
        Deleted = 2,
        Processed = 3,
        Rejected = 4,
        Booked = 5,
        HistoryCopy = 9
    }
}
