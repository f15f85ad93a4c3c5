/*
 * Holds the state of one business case being edited: identifying ids, status and dates, step
 * position and permission flags, forms, open activities and one editor per step. Steps already
 * passed sit in PreviousStepEditors and the step in progress sits in CurrentStepEditor.
 * GetDocuments joins the files of both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeRio.BusinessCase
{
    public class BusinessCaseEditor
    {
        public int Id { get; set; }

        public int STID { get; set; }

        public int AGID { get; set; }

        public int AnstID { get; set; }

        public BusinessCaseStatus Status { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime? ModifiedDate { get; set; }

        public DateTime? ProcessedDate { get; set; }

        public string ProcessComment { get; set; }

        public BusinessCaseSubject Subject { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }

        public bool FullWidth { get; set; }

        public bool WebOnly { get; set; }

        public int? StatisticStep { get; set; }

        public int CurrentStep { get; set; }

        public int StepCount { get; set; }

        public bool IsFirstStep { get; set; }

        public bool IsLastStep { get; set; }

        public bool IsReadOnly { get; set; }

        public bool CanBook { get; set; }

        public bool CanDelete { get; set; }
        public bool CanNext { get; set; }

        public DataForm InfoForm { get; set; }

        public List<BusinessCaseStepEditor> PreviousStepEditors { get; set; } = new List<BusinessCaseStepEditor>();

        public IList<Activity> OpenActivities { get; set; }

        public BusinessCaseStepEditor CurrentStepEditor { get; set; }

        /// <summary>
        /// Yields the documents of previous steps in list order, then those of the current step.
        /// Enumeration is deferred, so list changes made before enumeration show up. A null
        /// CurrentStepEditor or a null Documents list throws once enumerated.
        /// </summary>
        public IEnumerable<FileContent> GetDocuments()
        {
            return PreviousStepEditors.Concat(new[] { CurrentStepEditor }).SelectMany(editor => editor.Documents);
        }
    }
}
