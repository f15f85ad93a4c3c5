// Stand-in for Android.Util (Mono.Android): TypedValue (what a theme attribute resolves to) and
// DisplayMetrics (the screen's size and density).
namespace Android.Util
{
    public class TypedValue : Java.Lang.Object
    {
        public int ResourceId { get; set; }

        public int Data { get; set; }
    }

    public enum DisplayMetricsDensity
    {
        Medium = 160,
        High = 240,
        Xhigh = 320,
        Xxhigh = 480,
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public DisplayMetricsDensity DensityDpi { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Density => (int)DensityDpi / 160f;
    }
}
