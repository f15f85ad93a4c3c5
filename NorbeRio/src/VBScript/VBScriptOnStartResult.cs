/*
 * Wraps the form result of a VBScript start event.
 */
namespace NorbeRio.VBScript
{
    public class VBScriptOnStartResult
    {
        public VBScriptDataFormResult DataFormResult { get; set; }
    }

}
