/*
 * Declares the form container, a field-level error record and the raw grid. DataForm and DataGrid
 * each get a fresh Guid on construction, and DataForm also carries a Version. DataGrid rows are
 * lists of the same DataField type used for its columns.
 */
using System;
using System.Collections.Generic;
using NorbeRio.Internal;

namespace NorbeRio
{
    public class DataForm : IVersionable
    {
        public string GruppeForm { get; set; }
        public Guid DataFormId { get; set; } = Guid.NewGuid();
        public List<DataField> Fields { get; set; } = new List<DataField>();

        public int Version { get; set; }
    }

    public class DataFormError
    {
        /// <summary>
        /// No member has the value 0, so a default ErrorType has no name.
        /// </summary>
        public enum ErrorType
        {
            Warning = 2,
            Error = 3
        }

        public string MemberName { get; set; }
        public string Label { get; set; }
        public ErrorType Type { get; set; }
        public string Message { get; set; }
    }

    public class DataGrid
    {
        public string GruppeForm { get; set; }
        public Guid DataGridId { get; set; } = Guid.NewGuid();
        public List<DataField> Columns { get; set; } = new List<DataField>();
        public List<DataGridRow> Rows { get; set; } = new List<DataGridRow>();
    }
}
