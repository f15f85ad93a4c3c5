/*
 * Holds one raw grid row as a list of DataField values, empty by default.
 */
using System.Collections.Generic;

namespace NorbeRio
{
    public class DataGridRow
    {
        public List<DataField> Fields { get; set; } = new List<DataField>();
    }
}
