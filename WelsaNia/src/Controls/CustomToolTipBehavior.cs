using Syncfusion.SfChart.XForms;

namespace WelsaNia.Controls
{
    /// <summary>
    /// Tooltip behavior that keeps the last touch-down coordinates so other code can read where the
    /// chart was touched.
    /// </summary>
    public class CustomToolTipBehavior : ChartTooltipBehavior
    {
        /// <summary>
        /// X position of the touch point for which the tooltip is shown
        /// </summary>
        public float PointX { get; set; }

        /// <summary>
        /// Y position of the touch point for which the tooltip is shown
        /// </summary>
        public float PointY { get; set; }
        protected override void OnTouchDown(float pointX, float pointY)
        {
            base.OnTouchDown(pointX, pointY);
            // Stored after the base handler runs, so the base handling never sees these properties
            // updated for the current touch.
            PointX = pointX;
            PointY = pointY;
        }
    }
}
