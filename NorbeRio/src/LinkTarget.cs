/*
 * Enumerates the link targets Self, Blank and None as 0 to 2.
 */
namespace NorbeRio
{
    public enum LinkTarget
    {
        Self = 0,
        Blank = 1,
        None = 2
    }
}
