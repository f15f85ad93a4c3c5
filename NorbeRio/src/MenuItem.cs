/*
 * Describes a menu tree node and maps link targets to HTML target names. An item counts as a link
 * only when it has a non-empty Link and a Target other than None. Because Target starts at None,
 * setting Link alone is not enough.
 */
using System.Collections.Generic;

namespace NorbeRio
{
    public class MenuItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool Enabled { get; set; } = true;

        public string Link { get; set; }
        public LinkTarget Target { get; set; } = LinkTarget.None;

        public bool IsLink => !string.IsNullOrEmpty(Link) && Target != LinkTarget.None;

        public MenuItemType Type { get; set; }
        public int ParentId { get; set; }
        public virtual IEnumerable<MenuItem> Children { get; set; } = new List<MenuItem>();
    }

    public static class MenuEnumExtenisons
    {
        /// <summary>
        /// Self and Blank map to _self and _blank; every other target gives an empty string.
        /// </summary>
        public static string GetHtmlValue(this LinkTarget source)
        {
            switch (source)
            {
                case LinkTarget.Self:
                    return "_self";
                case LinkTarget.Blank:
                    return "_blank";
            }

            return string.Empty;
        }
    }
}
