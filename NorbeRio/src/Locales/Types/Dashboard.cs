/*
 * Dashboard type whose resource keys are prefixed with its area's name, such as
 * "Versicherte.Dashboard".
 */
using NorbeRio.Locales.Areas;

namespace NorbeRio.Locales.Types
{
    public class Dashboard : TypeBase
    {
        public Dashboard(AreaBase area)
            : base(area, "Dashboard")
        {
        }
    }
}
