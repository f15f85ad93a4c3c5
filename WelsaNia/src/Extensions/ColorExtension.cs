/*
 * Lightens or darkens a Xamarin.Forms color while keeping its alpha. A negative factor scales each
 * channel toward black, and a positive one moves it toward white.
 */
using Xamarin.Forms;

namespace WelsaNia.Extensions
{
    public static class ColorExtension
    {
       public static Color ChangeColorBrightness(this Color color, double correctionFactor)
        {
            double red = color.R;
            double green = color.G;
            double blue = color.B;

            if (correctionFactor < 0)
            {
                // The factor becomes a multiplier, so -0.25 turns a red of 0.8 into 0.8 × 0.75 =
                // 0.6.
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                // Each channel moves that share of its distance to 1, so 0.5 turns 0.2 into (1 -
                // 0.2) × 0.5 + 0.2 = 0.6.
                red = (1 - red) * correctionFactor + red;
                green = (1 - green) * correctionFactor + green;
                blue = (1 - blue) * correctionFactor + blue;
            }

            return Color.FromRgba(red, green, blue, color.A);
        }
    }
}
