/*
 * Declares nothing of its own; all of its wizard state comes from WizardEditorBase.
 */
using NorbeRio.Internal.Wizard;

namespace NorbeRio.Identity.Register
{
    public class RegisterWizardEditor : WizardEditorBase
    {
    }
}
