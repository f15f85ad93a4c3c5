/*
 * Wraps the form result of a change event and reports whether that form is valid.
 */
using System.Linq;

namespace NorbeRio.VBScript
{
    public class VBScriptOnChangedResult
    {
        public VBScriptDataFormResult DataFormResult { get; set; }
        /// <summary>
        /// Returns true when no field has a validation error. Warnings are not considered, and an
        /// empty field list counts as valid.
        /// </summary>
        public bool IsValidForm => !DataFormResult.Fields.Any(f => f.ValidationErrors.Count > 0);
    }
}
