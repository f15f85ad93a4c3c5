/*
 * Holds the state of one business case bundle being edited: ids, status, dates, process comment,
 * subject, display text, permission flags and attached documents. Its work is split into an init,
 * a detail and a book step, each with its own editor object.
 */
using System;
using System.Collections.Generic;

namespace NorbeRio.BusinessCaseBundle
{
    public class BusinessCaseBundleEditor
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int STID { get; set; }

        public int AGID { get; set; }

        public BusinessCaseBundleStatus Status { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime? ModifiedDate { get; set; }

        public DateTime? ProcessedDate { get; set; }

        public string ProcessComment { get; set; }

        public BusinessCaseBundleSubject Subject { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }

        public bool IsReadOnly { get; set; }

        public bool CanBook { get; set; }

        public bool CanDelete { get; set; }

        /// <summary>
        /// Starts empty rather than null, so callers can add files without a null check.
        /// </summary>
        public List<FileContent> Documents { get; set; } = new List<FileContent>();

        public BusinessCaseBundleInitStepEditor InitStepEditor { get; set; }

        public BusinessCaseBundleDetailStepEditor DetailStepEditor { get; set; }

        public BusinessCaseBundleBookStepEditor BookStepEditor { get; set; }
    }
}
