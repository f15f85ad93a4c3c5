/*
 * Holds one group of display rows with the group's label, value and display text. The aggregate
 * ResultRow stays null when no column aggregates.
 */
using System.Collections.Generic;

namespace NorbeRio
{
    public class DataGridDisplayRowGroup
    {
        public string Label { get; set; }
        public object Value { get; set; }
        public string DisplayValue { get; set; }
        public DataGridDisplayRow ResultRow { get; set; }
        public List<DataGridDisplayRow> Rows { get; set; } = new List<DataGridDisplayRow>();
    }
}
