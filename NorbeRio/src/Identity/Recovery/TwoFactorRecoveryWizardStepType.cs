/*
 * Enumerates the two-factor recovery wizard's four steps, numbered 1 to 4.
 */
namespace NorbeRio.Identity.Recovery
{
    public enum TwoFactorRecoveryWizardStepType
    {
        EnterUsernameAndPassword = 1,
        ConfirmEmail = 2,
        ChooseTwoFactor = 3,
        ConfirmTwoFactor = 4
    }
}
