/*
 * Carries only the inherited WizardEditorBase state under its own type name.
 */
using NorbeRio.Internal.Wizard;

namespace NorbeRio.Identity.Recovery
{
    public class TwoFactorRecoveryWizardEditor : WizardEditorBase
    {
    }
}
