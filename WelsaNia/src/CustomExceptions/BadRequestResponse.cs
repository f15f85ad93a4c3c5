/*
 * Holds the JSON body of a bad-request reply and deserializes it on demand into whichever type the
 * caller asks for.
 */
using Newtonsoft.Json;
using NorbeRio.VBScript;

namespace WelsaNia.CustomExceptions
{
    public class BadRequestResponse
    {
        private string responseJson;

        public BadRequestResponse(string responseJson)
        {
            this.responseJson = responseJson;
        }

        public T GetValue<T>()
        {
            try
            {
                // A VBScriptOnChangedResult is not read from the JSON root. It is read from the
                // onChangedResult property of a wrapper object that also carries a nonce.
                if (typeof(T) == typeof(VBScriptOnChangedResult))
                {
                    var result = JsonConvert.DeserializeObject<OnChangeResult>(responseJson);
                    return (dynamic)result.onChangedResult;
                }

                return JsonConvert.DeserializeObject<T>(responseJson);
            }
            catch
            {
                // Any deserialization failure, such as malformed JSON, gives default(T), which is
                // null for reference types.
                return default;
            }
        }

        private class OnChangeResult
        {
            public string nonce { get; set; }

            public VBScriptOnChangedResult onChangedResult { get; set; }
        }
    }
}
