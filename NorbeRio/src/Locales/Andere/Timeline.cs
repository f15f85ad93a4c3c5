/*
 * Looks up a timeline title, using gfName as the middle key segment.
 */
namespace NorbeRio.Locales.Andere
{
    public class Timeline
    {
        public string GetTitle(string gfName)
        {
            return Strings.Locate($"Andere.Timeline.{gfName}.Titel");
        }
    }
}
