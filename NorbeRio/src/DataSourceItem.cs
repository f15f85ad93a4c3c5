/*
 * Pairs a selectable value with the text shown for it in lists.
 */
namespace NorbeRio
{
    public class DataSourceItem
    {
        public object Value { get; set; }
        public string DisplayText { get; set; }
    }
}
