/*
 * Enumerates two tracking types, MKAdresseID and UserId, as 1 and 2.
 */
namespace NorbeRio.Identity.Privs
{
    public enum TrackingType
    {
        MKAdresseID = 1,
        UserId = 2
    }
}
