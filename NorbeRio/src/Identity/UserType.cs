/*
 * Enumerates user types, with Unknown as 0 and default.
 */
namespace NorbeRio.Identity
{
    public enum UserType
    {
        Unknown = 0,
        SPi = 1,
        SP6 = 2,
        Service = 3
    }
}
