/*
 * Keeps the main display's metrics current and converts a view's position to a position on screen.
 * A lazily created shared instance stores the display info, and the platform's change event
 * replaces it. Width and height are derived in device-independent units by dividing pixels by
 * density. GetScreenCoordinates walks up a view's parents, adding their offsets and subtracting
 * the scroll offset of the custom scroll view.
 */
namespace WelsaNia.Tools
{
    using WelsaNia.Controls;
    using Xamarin.Forms;
    using Xamarin.Essentials;

    public class DeviceDisplayInfo
    {

        /// <summary>
        /// Created on first access of Current.
        /// </summary>
        private static DeviceDisplayInfo _current;

        public static DeviceDisplayInfo Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new DeviceDisplayInfo();
                }
                return _current;
            }
        }

        /// <summary>
        /// Initial snapshot; the handler added in the constructor replaces it whenever the platform
        /// reports a display change.
        /// </summary>
        private DisplayInfo _displayInfo = DeviceDisplay.MainDisplayInfo;

        public DeviceDisplayInfo()
        {
            // Each instance adds its own handler, which is never removed.
            DeviceDisplay.MainDisplayInfoChanged += (o, e) =>
            {
                _displayInfo = DeviceDisplay.MainDisplayInfo;
            };
        }

        public DisplayInfo DisplayInfo
        {
            get
            {
                return _displayInfo;
            }
        }

        /// <summary>
        /// Returns the height of the screen in device independent units (dip)
        /// </summary>
        public double Height => DisplayInfo.Height / DisplayInfo.Density;

        /// <summary>
        /// Returns the width of the screen in device independent units (dip)
        /// </summary>
        public double Width => DisplayInfo.Width / DisplayInfo.Density;

        /// <summary>
        /// Positions are measured from the topmost element below App, e.g. a view at (10, 20)
        /// inside a scroll view at (0, 100) that is scrolled down by 50 gives (10, 70).
        /// </summary>
        public (double x, double y) GetScreenCoordinates(VisualElement view)
        {
            double x = view.X;
            double y = view.Y;
            // A view whose direct parent is App keeps its own position; the view must have a
            // parent, or this line throws.
            if (view.Parent.GetType() != typeof(App))
            {
                VisualElement parent = view.Parent as VisualElement;
                while (parent != null)
                {
                    x += parent.X;
                    y += parent.Y;
                    // Only this scroll view type has its offset subtracted; any other container
                    // adds just its position.
                    if (parent is SPScrollView)
                    {
                        y -= ((SPScrollView)parent).ScrollY;
                    }
                    // Stops once the next parent is App, so App itself never adds an offset.
                    if (parent.Parent.GetType() == typeof(App))
                    {
                        parent = null;
                    }
                    else
                    {
                        // A parent that is not a visual element also ends the walk.
                        parent = parent.Parent as VisualElement;
                    }
                }
            }
            return (x, y);

        }
    }
}
