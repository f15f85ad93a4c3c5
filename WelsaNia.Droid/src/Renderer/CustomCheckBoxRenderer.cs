/*
 * Checkbox renderer that honours InputTransparent at the native touch level: while the Forms
 * element has it set, touches are reported as unhandled and never reach the native checkbox.
 */
using Android.Content;
using Android.Views;
using WelsaNia.Droid.Renderer;
using WelsaNia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WelsaNia.Droid.Renderer
{
    public class CustomCheckBoxRenderer : CheckBoxRenderer
    {
        public CustomCheckBoxRenderer(Context context) : base(context)
        {
        }
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (Element != null)
            {
                if (Element.InputTransparent)
                {
                    return false;
                }
            }
            return base.DispatchTouchEvent(e);
        }
    }
}
