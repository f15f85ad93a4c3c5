/*
 * Pairs a step number with its title for display.
 */
namespace NorbeRio.BusinessCase
{
    public class BusinessCaseStepDisplay
    {
        public int Number { get; set; }

        public string Title { get; set; }
    }
}
