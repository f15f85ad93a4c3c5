/*
 * Describes one business case step: its number, title, attached documents, form, info form and
 * render mode.
 */
using System.Collections.Generic;

namespace NorbeRio.BusinessCase
{
    public class BusinessCaseStepEditor
    {
        public int StepNumber { get; set; }
        public string StepTitle { get; set; }
        public List<FileContent> Documents { get; set; } = new List<FileContent>();

        public DataForm Form { get; set; }

        public BusinessCaseStepFormRenderMode RenderMode { get; set; }

        public DataForm InfoForm { get; set; }
    }

    /// <summary>
    /// Edit and PreviewPopup are aliases of Editor, so all three equal 0. Only Display differs.
    /// </summary>
    public enum BusinessCaseStepFormRenderMode
    {
        Editor = 0, Edit = Editor, PreviewPopup = Editor,
        Display = 1
    }
}
