/*
 * Holds the number, title and form of a bundle's book step.
 */
namespace NorbeRio.BusinessCaseBundle
{
    public class BusinessCaseBundleBookStepEditor
    {
        public int StepNumber { get; set; }

        public string StepTitle { get; set; }

        public DataForm Form { get; set; }
    }
}
