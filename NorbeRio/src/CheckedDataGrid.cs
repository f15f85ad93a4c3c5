/*
 * Holds a selectable grid of columns and rows, which FromDataGrid builds from a DataGrid by
 * copying the group name, each column's display settings and each row's field names, values and
 * display values. MaxCheckCount starts at 1. The copy leaves the alternating row colors and each
 * row's BackgroundColor null for callers to fill.
 */
using System.Collections.Generic;

namespace NorbeRio
{
    public class CheckedDataGrid
    {
        public List<CheckedDataGridColumn> Columns { get; set; } = new List<CheckedDataGridColumn>();
        public List<CheckedDataGridRow> Rows { get; set; } = new List<CheckedDataGridRow>();
        public int MaxCheckCount { get; set; } = 1;
        public string GruppeForm { get; set; }
        public string RowBackgroundColor1 { get; set; }
        public string RowBackgroundColor2 { get; set; }

        /// <summary>
        /// Copies in source order, so result columns and row fields keep the DataGrid's order, and
        /// hidden columns are copied too with Visible carried over. DisplayValue and Value are read
        /// once through the DataField getters, so the copy is a snapshot: later changes to
        /// DataType, Format or DataSource in the source do not reach it. A null dataGrid throws
        /// NullReferenceException.
        /// </summary>
        public static CheckedDataGrid FromDataGrid(DataGrid dataGrid)
        {
            var result = new CheckedDataGrid()
            {
                GruppeForm = dataGrid.GruppeForm
            };

            foreach (var col in dataGrid.Columns)
            {
                result.Columns.Add(new CheckedDataGridColumn()
                {
                    Name = col.Name,
                    Label = col.Label,
                    Alignment = col.Alignment,
                    Visible = col.Visible,
                    HelpText = col.HelpText
                });
            }

            foreach (var row in dataGrid.Rows)
            {
                var resultRow = new CheckedDataGridRow();

                foreach (var field in row.Fields)
                {
                    var resultField = new CheckedDataGridRowField()
                    {
                        Name = field.Name,
                        DisplayValue = field.DisplayValue,
                        Value = field.Value
                    };

                    resultRow.Fields.Add(resultField);
                }

                result.Rows.Add(resultRow);
            }

            return result;
        }
    }

    public class CheckedDataGridColumn
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public DataField.FieldAlignment Alignment { get; set; }
        public bool Visible { get; set; }
        public string HelpText { get; set; }
    }

    public class CheckedDataGridRow
    {
        public string BackgroundColor { get; set; }
        public List<CheckedDataGridRowField> Fields { get; set; } = new List<CheckedDataGridRowField>();
    }

    public class CheckedDataGridRowField
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public string DisplayValue { get; set; }
    }
}
