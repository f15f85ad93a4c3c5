// Stand-in for Android.Graphics.Color, Android.Graphics.Point and Android.Graphics.Drawables
// (Drawable, GradientDrawable) from Mono.Android: an ARGB colour, an integer point and a plain
// shape drawable that keeps its fill colour. (Bitmap, Rect and the other imaging types are in
// src/Graphics.)
namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public static Color Transparent => new Color(0);

        public byte A => (byte)((argb >> 24) & 0xFF);

        public byte R => (byte)((argb >> 16) & 0xFF);

        public byte G => (byte)((argb >> 8) & 0xFF);

        public byte B => (byte)(argb & 0xFF);

        public int ToArgb() => argb;

        public override string ToString() => "#" + ((uint)argb).ToString("X8");
    }

    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;

        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }

        public void SetColor(Color argb) => Color = argb;
    }
}
