// Stand-in for Xamarin.Forms.Platform.Android.ColorExtensions (Xamarin.Forms.Platform.Android):
// ToAndroid turns a Forms colour into an Android ARGB colour; Color.Default becomes opaque black,
// the default text colour.
namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            if (self.IsDefault)
            {
                return new global::Android.Graphics.Color(unchecked((int)0xFF000000));
            }

            return new global::Android.Graphics.Color(
                (byte)(self.R * 255), (byte)(self.G * 255), (byte)(self.B * 255), (byte)(self.A * 255));
        }
    }
}
