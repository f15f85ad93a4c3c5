/*
 * Holds one wizard's state: a Guid id and a finished flag. For the current step it keeps the
 * number, title, description, DataForm and error list. It also holds the titles of all steps and
 * an untyped Result.
 */
using System;
using System.Collections.Generic;

namespace NorbeRio.Internal.Wizard
{
    public class WizardEditorBase
    {
        public Guid Id { get; set; }

        public bool IsFinished { get; set; }

        public int CurrentStep { get; set; }

        public string CurrentStepTitle { get; set; }

        public string CurrentStepDescription { get; set; }

        public DataForm CurrentStepForm { get; set; }

        public IList<string> CurrentStepErrors { get; set; }

        public IList<string> StepTitles { get; set; }

        public object Result { get; set; }
    }
}
