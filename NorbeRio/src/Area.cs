/*
 * Enumerates nine areas numbered 1 to 9. No member is 0, so default(Area) matches no name.
 */
namespace NorbeRio
{
    public enum Area
    {
        Arbeitgeber = 1,
        Personen = 2,
        Versicherte = 3,
        Rentner = 4,
        Öffentlich = 5,
        Mitarbeiter = 6,
        Makler = 7,
        Externe = 8,
        Externe2 = 9
    }
}
