/*
 * Bundles a validation result, all set once in the constructor: VBScript on-changed results per
 * int key, error messages, and a bool state per int key. The DataRowStates here has the same shape
 * as OfferStepEditor.DataRowStates.
 */
using System.Collections.Generic;
using NorbeRio.VBScript;

namespace NorbeRio.Offer
{
    public class OfferValidationErrors
    {
        public OfferValidationErrors(
            IDictionary<int, VBScriptOnChangedResult> onChangedResults,
            IList<string> errors,
            IDictionary<int, bool> dataRowStates)
        {
            OnChangedResults = onChangedResults;
            Errors = errors;
            DataRowStates = dataRowStates;
        }

        public IDictionary<int, VBScriptOnChangedResult> OnChangedResults { get; }
        public IList<string> Errors { get; }
        public IDictionary<int, bool> DataRowStates { get; }
    }
}
