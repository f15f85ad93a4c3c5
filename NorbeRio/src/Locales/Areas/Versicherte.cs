/*
 * The "Versicherte" area, exposing its Dashboard type whose keys start with
 * "Versicherte.Dashboard".
 */
using NorbeRio.Locales.Types;

namespace NorbeRio.Locales.Areas
{
    public class Versicherte : AreaBase
    {
        public Versicherte()
            : base("Versicherte")
        {
            Dashboard = new Types.Dashboard(this);
        }

        public Types.Dashboard Dashboard { get; }
    }
}
