/*
 * Pairs a URL with the text shown for it.
 */
namespace NorbeRio
{
    public class Link
    {
        public string Url { get; set; }
        public string Display { get; set; }
    }
}
