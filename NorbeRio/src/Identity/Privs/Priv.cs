/*
 * Describes one access right for an STID, AGID and AbtID with their names, holding a current Value
 * and a MaxValue, both PrivType.
 */
namespace NorbeRio.Identity.Privs
{
    public class Priv
    {
        public int STID { get; set; }

        public string STName { get; set; }

        public int AGID { get; set; }

        public string AGName { get; set; }

        public int AbtID { get; set; }

        public string AbtName { get; set; }

        public PrivType Value { get; set; }

        public PrivType MaxValue { get; set; }
    }
}
