/*
 * Enumerates registration wizard kinds 1 to 6, with Unknown as 0 and default.
 */
namespace NorbeRio.Identity.Register
{
    public enum RegisterWizardType
    {
        Unknown = 0,
        Personen = 1,
        Arbeitgeber = 2,
        Makler = 3,
        Externe = 4,
        Mitarbeiter = 5,
        Externe2 = 6
    }
}
