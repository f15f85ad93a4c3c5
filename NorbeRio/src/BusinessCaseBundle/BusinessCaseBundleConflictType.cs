/*
 * Enumerates bundle conflict kinds, with NoConflict as 0 and default.
 */
namespace NorbeRio.BusinessCaseBundle
{
    public enum BusinessCaseBundleConflictType
    {
        NoConflict = 0,
        MissingEntry = 1,
        NewEntry = 2,
        EntryDiff = 3,
    }
}
