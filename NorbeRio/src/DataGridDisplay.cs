/*
 * Turns a raw DataGrid into a display model. FromDataGrid copies the visible columns and splits
 * the rows into one group per distinct value of an optional groupBy field, or into a single group
 * otherwise. CreateRowGroup copies each row's visible fields into its group. CreateResultRow then
 * adds an aggregate row per group when any column asks for one, choosing a numeric or date helper
 * by the column's DataType. FromDataGrid does not set the Sortable, Searchable, Exportable and
 * group flags, so they stay false unless a caller sets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeRio.Converters;
using NorbeRio.Internal;

namespace NorbeRio
{
    public class DataGridDisplay : IVersionable
    {
        public Guid DataGridId { get; set; }
        public string GruppeForm { get; set; }
        public List<DataGridDisplayColumn> Columns { get; set; } = new List<DataGridDisplayColumn>();
        public List<DataGridDisplayRowGroup> RowGroups { get; set; } = new List<DataGridDisplayRowGroup>();

        /// <summary>
        /// Counts data rows across all groups; result rows are not included.
        /// </summary>
        public int RowCount => RowGroups.SelectMany(rowGroup => rowGroup.Rows).Count();

        public bool Sortable { get; set; }
        public bool Searchable { get; set; }
        public bool Exportable { get; set; }
        public bool GroupExpanded { get; set; }
        public bool GroupCollapsed { get; set; }

        public int Version { get; set; }

        public static DataGridDisplay FromDataGrid(DataGrid dataGrid, string groupBy = null)
        {
            var result = new DataGridDisplay()
            {
                DataGridId = dataGrid.DataGridId,
                GruppeForm = dataGrid.GruppeForm
            };

            foreach (var col in dataGrid.Columns)
            {
                if (col.Visible)
                {
                    // Only visible columns get a display column. A non-empty DataSource becomes
                    // one "value = text" line per item; for example, items 1/A and 2/B give "1 =
                    // A" and "2 = B" on separate lines. Every column is marked filterable and
                    // sortable.
                    result.Columns.Add(new DataGridDisplayColumn()
                    {
                        Name = col.Name,
                        Label = col.Label,
                        HelpText = col.HelpText,
                        DataSourceHelpText = (col.DataSource == null || col.DataSource.Count == 0) ? null : string.Join(Environment.NewLine, col.DataSource.Select(x => string.Format("{0} = {1}", x.Value, x.DisplayText))),
                        Filterable = true,
                        Sortable = true,
                        Alignment = col.Alignment,
                        Visible = col.Visible,
                        DataType = col.DataType
                    });
                }
            }

            if (!string.IsNullOrEmpty(groupBy))
            {
                // Rows are keyed by the DisplayValue of their groupBy field, and groups keep the
                // order in which each key first appears. A null DisplayValue forms its own group.
                // First throws InvalidOperationException if a row has no field of that name.
                var groups = dataGrid.Rows.GroupBy(r => r.Fields.First(f => f.Name == groupBy).DisplayValue);

                foreach (var group in groups)
                {
                    var rowGroup = CreateRowGroup(group, dataGrid.Columns);

                    // Group header data comes from the first row of each group. All rows in the
                    // group share its DisplayValue, but Value and Label are taken from that first
                    // row.
                    var groupField = group.First().Fields.First(f => f.Name == groupBy);
                    rowGroup.DisplayValue = groupField.DisplayValue;
                    rowGroup.Value = groupField.Value;
                    rowGroup.Label = groupField.Label;

                    result.RowGroups.Add(rowGroup);
                }
            }
            else
            {
                // Without groupBy there is still exactly one group, even for a grid with no rows.
                var rowGroup = CreateRowGroup(dataGrid.Rows, dataGrid.Columns);
                result.RowGroups.Add(rowGroup);
            }

            return result;
        }

        private static DataGridDisplayRowGroup CreateRowGroup(IEnumerable<DataGridRow> dataGridRows, IEnumerable<DataField> columns)
        {
            var result = new DataGridDisplayRowGroup();

            // Column names must be unique, or ToDictionary throws ArgumentException. Every row
            // field also needs a matching column, or the lookup below throws KeyNotFoundException.
            var visibleColumns = columns.ToDictionary(c => c.Name, c => c.Visible);

            foreach (var row in dataGridRows)
            {
                var resultRow = new DataGridDisplayRow();

                foreach (var field in row.Fields)
                {
                    if (visibleColumns[field.Name])
                    {
                        var resultField = new DataGridDisplayRowField()
                        {
                            Name = field.Name,
                            DisplayValue = field.DisplayValue,
                            Value = field.Value
                        };

                        resultRow.Fields.Add(resultField);
                    }
                }

                result.Rows.Add(resultRow);
            }

            // Runs after all rows are copied, because the aggregates read the copied rows of this
            // group.
            CreateResultRow(result, columns);

            return result;
        }

        private static void CreateResultRow(DataGridDisplayRowGroup displayRowGroup, IEnumerable<DataField> columns)
        {
            // Any column, hidden or not, triggers the result row, but only visible columns get a
            // field in it. A hidden column's aggregate is therefore never computed.
            if (columns.Any(c => c.Aggregate != DataField.AggregateType.Keine))
            {
                displayRowGroup.ResultRow = new DataGridDisplayRow();

                foreach (var column in columns)
                {
                    if (column.Visible)
                    {
                        var resultField = new DataGridDisplayRowField()
                        {
                            Name = column.Name
                        };
                        displayRowGroup.ResultRow.Fields.Add(resultField);

                        if (column.Aggregate != DataField.AggregateType.Keine)
                        {
                            if (column.Aggregate == DataField.AggregateType.Anzahl)
                            {
                                // Anzahl counts rows whatever the column's type; for example, 3
                                // rows give 3.
                                resultField.Value = displayRowGroup.Rows.Count();
                                resultField.DisplayValue = ValueConverter.ToDisplayValue(DataField.ValueType.Integer, resultField.Value, null);
                            }
                            else
                            {
                                // Reads the converted Value of this column from each copied row.
                                // The query is deferred and runs again for Any and for the
                                // aggregate.
                                var values = displayRowGroup.Rows.Select(r => r.Fields.First(f => f.Name == column.Name).Value);

                                // Average, Min and Max have no value on an empty group, so it stays null.
                                if (column.Aggregate == DataField.AggregateType.Summe || values.Any())
                                {
                                    // Text columns and unlisted types leave Value null. For Datum,
                                    // only Min and Max yield a value.
                                    switch (column.DataType)
                                    {
                                        case DataField.ValueType.Double:
                                        case DataField.ValueType.Prozent:
                                            resultField.Value = AggregateDouble(values, column.Aggregate);
                                            break;

                                        case DataField.ValueType.Integer:
                                            resultField.Value = AggregateInteger(values, column.Aggregate);
                                            break;

                                        case DataField.ValueType.Datum:
                                            resultField.Value = AggregateDatum(values, column.Aggregate);
                                            break;
                                    }
                                }

                                // Runs even when Value stayed null, so the display text is
                                // whatever ValueConverter gives for null.
                                resultField.DisplayValue = ValueConverter.ToDisplayValue(column.DataType, resultField.Value, column.Format);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cast unboxes, so each value must be a boxed double. Sum of an empty group gives 0.
        /// </summary>
        private static object AggregateDouble(IEnumerable<object> values, DataField.AggregateType aggregateType)
        {
            switch (aggregateType)
            {
                case DataField.AggregateType.Durchschnitt:
                    return values.Cast<double>().Average();

                case DataField.AggregateType.Min:
                    return values.Cast<double>().Min();

                case DataField.AggregateType.Max:
                    return values.Cast<double>().Max();

                case DataField.AggregateType.Summe:
                    return values.Cast<double>().Sum();

                default:
                    return null;
            }
        }

        /// <summary>
        /// The int cast truncates the average toward zero; for example, 1 and 2 average 1.5 and
        /// give 1. Sum uses checked arithmetic and throws OverflowException past int.MaxValue.
        /// </summary>
        private static object AggregateInteger(IEnumerable<object> values, DataField.AggregateType aggregateType)
        {
            switch (aggregateType)
            {
                case DataField.AggregateType.Durchschnitt:
                    return (int)values.Cast<int>().Average();

                case DataField.AggregateType.Min:
                    return values.Cast<int>().Min();

                case DataField.AggregateType.Max:
                    return values.Cast<int>().Max();

                case DataField.AggregateType.Summe:
                    return values.Cast<int>().Sum();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Only Min and Max apply to dates; Summe and Durchschnitt return null.
        /// </summary>
        private static object AggregateDatum(IEnumerable<object> values, DataField.AggregateType aggregateType)
        {
            switch (aggregateType)
            {
                case DataField.AggregateType.Min:
                    return values.Cast<DateTime>().Min();

                case DataField.AggregateType.Max:
                    return values.Cast<DateTime>().Max();

                default:
                    return null;
            }
        }
    }
}
