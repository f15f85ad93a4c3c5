// Stand-in for Android.Graphics.BitmapFactory (Mono.Android): only its nested Options type,
// the parameter type of BitmapRegionDecoder.DecodeRegion. It carries no settings here.
namespace Android.Graphics
{
    public class BitmapFactory
    {
        public class Options
        {
        }
    }
}
