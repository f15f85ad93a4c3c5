/*
 * Collects the per-field results of a VBScript run for one form, starting with an empty list.
 */
using System.Collections.Generic;

namespace NorbeRio.VBScript
{
    public class VBScriptDataFormResult
    {
        public IList<VBScriptDataFieldResult> Fields { get; set; } = new List<VBScriptDataFieldResult>();
    }
}
