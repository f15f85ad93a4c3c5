/*
 * Enumerates the password recovery wizard's four steps, numbered 1 to 4.
 */
namespace NorbeRio.Identity.Recovery
{
    public enum PasswordRecoveryWizardStepType
    {
        EnterUsername = 1,
        ConfirmEmail = 2,
        EnterNewPassword = 3,
        ConfirmTwoFactor = 4
    }
}
