/*
 * Carries a business case's display data: name, icon, title, description, a step list and two
 * flags. Steps starts as an empty list, so it is not null unless reassigned.
 */
using System.Collections.Generic;

namespace NorbeRio.BusinessCase
{
    public class BusinessCaseDisplay
    {
        public string Name { get; set; }

        public string Icon { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public List<BusinessCaseStepDisplay> Steps { get; set; } = new List<BusinessCaseStepDisplay>();

        public bool Book { get; set; }

        public bool WebOnly { get; set; }
    }
}
