// Stand-in for Xamarin.Forms.Platform.Android.PlatformEffect (Xamarin.Forms.Platform.Android): an
// effect whose Container is the renderer and whose Control is the renderer's native control.
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : PlatformEffect<ViewGroup, global::Android.Views.View>
    {
    }
}
