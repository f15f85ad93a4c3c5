// Stand-in for Xamarin.Essentials.DeviceDisplay: the phone's screen metrics. The device stand-in
// may set MainDisplayInfo (which raises MainDisplayInfoChanged); the default is a 1080x2220 portrait
// screen at density 2.625.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        static DisplayInfo mainDisplayInfo = new DisplayInfo(1080, 2220, 2.625, DisplayOrientation.Portrait);

        /// <summary>
        /// Settable here; in Xamarin.Essentials MainDisplayInfo is read-only, and the platform
        /// raises MainDisplayInfoChanged.
        /// </summary>
        public static DisplayInfo MainDisplayInfo
        {
            get => mainDisplayInfo;
            set
            {
                mainDisplayInfo = value;
                MainDisplayInfoChanged?.Invoke(null, new DisplayInfoChangedEventArgs(value));
            }
        }

        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
    }

    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo) => DisplayInfo = displayInfo;

        public DisplayInfo DisplayInfo { get; }
    }
}
