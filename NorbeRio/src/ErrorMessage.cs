/*
 * Carries an error text with a trace id and a fuller detail string.
 */
namespace NorbeRio
{
    public class ErrorMessage
    {
        public string Message { get; set; }
        public string TraceId { get; set; }
        public string FullDetail { get; set; }
    }
}
