/*
 * Enumerates the three activity kinds, numbered 0 through 2.
 */
namespace NorbeRio
{
    public enum ActivityType
    {
        BusinessCase = 0,
        BusinessCaseBundle = 1,
        Offer = 2,
    }
}
