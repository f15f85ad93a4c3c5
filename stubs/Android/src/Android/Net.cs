// Stand-in for Android.Net.Uri and Android.Net.Http.SslError (Mono.Android): a parsed URI string
// (the data of a VIEW intent) and the certificate error a web view reports to its client.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme
        {
            get
            {
                int colon = text.IndexOf(':');
                return colon > 0 ? text.Substring(0, colon) : null;
            }
        }

        public override string ToString() => text;
    }
}

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object
    {
        public SslError(string url, string problem)
        {
            Url = url;
            Problem = problem;
        }

        public string Url { get; }

        /// <summary>What the certificate check found (the stand-in's wording).</summary>
        public string Problem { get; }

        public override string ToString() => Problem + " (" + Url + ")";
    }
}
