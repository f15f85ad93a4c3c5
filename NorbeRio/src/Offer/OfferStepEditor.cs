/*
 * Describes one step of an offer editor: its name, number and optional parent step, its type and
 * render mode, the data rows with their states, and attached documents. It also holds switches
 * that turn off data grid features, and the list of available actions.
 */
using System;
using System.Collections.Generic;

namespace NorbeRio.Offer
{
    public class OfferStepEditor
    {
        public string? ParentStepName { get; set; }
        public string StepName { get; set; }
        public int StepNumber { get; set; }
        public string? StepTitle { get; set; }
        public string? Icon { get; set; }
        public DataForm? InfoForm { get; set; }
        public OfferStepType Type { get; set; }
        /// <summary>
        /// DataRows and DataRowStates are both keyed by int, and OfferValidationErrors returns a
        /// DataRowStates map of the same shape.
        /// </summary>
        public IDictionary<int, DataForm> DataRows { get; set; } = new Dictionary<int, DataForm>();
        public IDictionary<int, bool> DataRowStates { get; set; } = new Dictionary<int, bool>();
        public bool CanDeleteFirstRow { get; set; }
        public OfferStepRenderMode RenderMode { get; set; }
        public IList<FileContent> Documents { get; set; } = new List<FileContent>();
        public bool DisableDataGridExcelExport { get; set; }
        public bool DisableDataGridExcelImport { get; set; }
        public bool DisableDataGridEditMode { get; set; }
        public bool DisableSubstepsCreateNew { get; set; }

        public IList<OfferStepAction> Actions { get; set; } = new List<OfferStepAction>();
    }

}
