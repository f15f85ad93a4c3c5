/*
 * Base for area-scoped types: it builds the prefix "Area.Type" from the area's name, so
 * Versicherte's Dashboard resolves GetString("Kopf") as "Versicherte.Dashboard.Kopf" through
 * Strings.Locate.
 */
namespace NorbeRio.Locales.Types
{
    public abstract class TypeBase
    {
        internal TypeBase(Areas.AreaBase area, string name)
        {
            Name = area.Name + "." + name;
        }

        internal string Name { get; }

        public virtual string GetString(string name)
        {
            return Strings.Locate($"{Name}.{name}");
        }
    }
}
