/*
 * Carries a bundle's display data: name, icon, title, description and the form for its initial
 * step.
 */
namespace NorbeRio.BusinessCaseBundle
{
    public class BusinessCaseBundleDisplay
    {
        public string Name { get; set; }

        public string Icon { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public DataForm InitStepForm { get; set; }
    }
}
