/*
 * Page renderer that sends a "ViewLoaded" message through MessagingCenter each time the native
 * page view is attached to a window, with the Forms page as the sender.
 */
using Android.Content;
using Android.Views;
using WelsaNia.Droid.Renderer;
using WelsaNia.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WelsaNia.Droid.Renderer
{
    public class CustomSPMContentPageRenderer : PageRenderer
    {
        public CustomSPMContentPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            MessagingCenter.Send(Element as BaseContentPage, "ViewLoaded");
        }
    }
}
