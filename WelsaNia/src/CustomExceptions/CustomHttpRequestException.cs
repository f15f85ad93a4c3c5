/*
 * Wraps a failed HTTP call's exception together with the request URL, the response and the
 * response body, and builds a message from them. Every parameter except the inner exception may be
 * null, and the message then shows empty fields, such as "StatusCode: " when there is no response.
 */
using System;
using System.Net.Http;

namespace WelsaNia.CustomExceptions
{
    public class CustomHttpRequestException : Exception
    {
        public string OriginalRequestUrl { get; private set; }
        public HttpResponseMessage Response { get; private set; }
        public string ResponseContentString { get; private set; }

        public CustomHttpRequestException(Exception ex, string originalRequestUrl = null, HttpResponseMessage response = null, string responseContentString = null)
            : base($"Request-Url: {originalRequestUrl}{Environment.NewLine}" + $"StatusCode: {response?.StatusCode}" + $"Headers: {response?.Headers}" + $"RequestMessage: {response?.RequestMessage}" + $"ResponseContent: {responseContentString}", ex)
        {
            OriginalRequestUrl = originalRequestUrl;
            Response = response;
            ResponseContentString = responseContentString;
        }
    }
}
