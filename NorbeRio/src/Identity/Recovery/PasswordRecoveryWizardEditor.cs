/*
 * Adds no members, so its state is exactly that of WizardEditorBase.
 */
using NorbeRio.Internal.Wizard;

namespace NorbeRio.Identity.Recovery
{
    public class PasswordRecoveryWizardEditor : WizardEditorBase
    {
    }
}
