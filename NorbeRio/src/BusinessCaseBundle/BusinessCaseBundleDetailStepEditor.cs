/*
 * Holds a bundle's detail step: a title plus rows, each with a GFID, a form and a change state.
 * Rows starts as an empty list.
 */
using System.Collections.Generic;

namespace NorbeRio.BusinessCaseBundle
{
    public class BusinessCaseBundleDetailStepEditor
    {
        public string StepTitle { get; set; }

        public List<BusinessCaseBundleDetailStepRow> Rows { get; set; }
            = new List<BusinessCaseBundleDetailStepRow>();
    }

    public class BusinessCaseBundleDetailStepRow
    {
        /// <summary>
        /// Marks each row as unchanged, added, modified or deleted, with Unmodified as the default.
        /// </summary>
        public enum RowState
        {
            Unmodified = 0,
            Added = 1,
            Modified = 2,
            Deleted = 3
        }

        public int GFID { get; set; }

        public DataForm Form { get; set; }

        public RowState State { get; set; }
    }
}
