/*
 * Enumerates three privilege levels, Keine, Lesen and Schreiben, as 0 to 2.
 */
namespace NorbeRio.Identity.Privs
{
    public enum PrivType
    {
        Keine = 0,
        Lesen = 1,
        Schreiben = 2
    }
}
