/*
 * Describes one column of a display grid: name, label, help texts including the DataSource value
 * list, sort and filter flags, alignment, visibility and value type.
 */
namespace NorbeRio
{
    public class DataGridDisplayColumn
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string HelpText { get; set; }
        public string DataSourceHelpText { get; set; }
        public bool Sortable { get; set; }
        public bool Filterable { get; set; }
        public DataField.FieldAlignment Alignment { get; set; }
        public bool Visible { get; set; }
        public DataField.ValueType DataType { get; set; }
    }
}
