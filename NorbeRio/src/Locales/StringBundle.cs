/*
 * Holds one language's strings as key-to-text pairs, together with an STID and a version number.
 */
using System.Collections.Generic;

namespace NorbeRio.Locales
{
    public class StringBundle
    {
        public int STID { get; set; }
        public string Language { get; set; }
        public IDictionary<string, string> Dictionary { get; set; }
        public long Version { get; set; }
    }
}
