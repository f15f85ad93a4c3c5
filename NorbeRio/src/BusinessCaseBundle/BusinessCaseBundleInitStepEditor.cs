/*
 * Holds the number, title and form of a bundle's init step.
 */
namespace NorbeRio.BusinessCaseBundle
{
    public class BusinessCaseBundleInitStepEditor
    {
        public int StepNumber { get; set; }

        public string StepTitle { get; set; }

        public DataForm Form { get; set; }
    }
}
