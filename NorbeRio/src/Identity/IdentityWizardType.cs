/*
 * Enumerates identity wizards: NoAction is 0, registration kinds are 1 to 6 and recovery flows are
 * 7 to 9.
 */
namespace NorbeRio.Identity
{
    public enum IdentityWizardType
    {
        NoAction = 0,
        RegisterPersonen = 1,
        RegisterArbeitgeber = 2,
        RegisterMitarbeiter = 3,
        RegisterMakler = 4,
        RegisterExterne = 5,
        RegisterExterne2 = 6,

        RecoverPassword = 7,
        RecoverPasswordExterne = 8,
        RecoverTwoFactor = 9
    }
}
