/*
 * Pairs a field name with its converted value and its display text.
 */
namespace NorbeRio
{
    public class DataGridDisplayRowField
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public string DisplayValue { get; set; }
    }
}
