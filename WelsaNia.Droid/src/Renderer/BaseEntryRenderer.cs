/*
 * Android renderer for Forms Entry controls that removes the native background and padding, but
 * only when the attached element is a BaseEntry. Other Entry instances keep the platform look. The
 * styling runs on each element change, after the base renderer has created Control.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using WelsaNia.Views.Controls.BaseControls;
using Xamarin.Forms;

namespace WelsaNia.Droid.Renderer
{
    public class BaseEntryRenderer : EntryRenderer
    {

        public BaseEntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                if (e.NewElement is BaseEntry)
                {
                    var shape = new GradientDrawable();
                    shape.SetColor(Android.Graphics.Color.Transparent);
                    Control.SetBackground(shape);
                    Control.SetPadding(0, 0, 0, 0);
                }
            }
        }
    }
}
