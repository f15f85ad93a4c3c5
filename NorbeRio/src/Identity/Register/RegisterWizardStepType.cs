/*
 * Enumerates the registration wizard's five steps, numbered 1 to 5.
 */
namespace NorbeRio.Identity.Register
{
    public enum RegisterWizardStepType
    {
        Identify = 1,
        UserData = 2,
        ConfirmEmail = 3,
        Choose2FA = 4,
        Confirm2FA = 5
    }
}
