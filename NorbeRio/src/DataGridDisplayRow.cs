/*
 * Holds one display row as an ordered list of fields, empty by default.
 */
using System.Collections.Generic;

namespace NorbeRio
{
    public class DataGridDisplayRow
    {
        public List<DataGridDisplayRowField> Fields { get; set; } = new List<DataGridDisplayRowField>();
    }
}
