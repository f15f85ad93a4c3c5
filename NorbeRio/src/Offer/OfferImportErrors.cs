/*
 * Bundles the result of an offer import: VBScript on-changed results per int key and a list of
 * error messages, both set once in the constructor.
 */
using System.Collections.Generic;
using NorbeRio.VBScript;

namespace NorbeRio.Offer
{
    public class OfferImportErrors
    {
        public OfferImportErrors(
            IDictionary<int, VBScriptOnChangedResult> onChangedResults,
            IList<string> errors)
        {
            OnChangedResults = onChangedResults;
            Errors = errors;
        }

        public IDictionary<int, VBScriptOnChangedResult> OnChangedResults { get; }
        public IList<string> Errors { get; }
    }
}
