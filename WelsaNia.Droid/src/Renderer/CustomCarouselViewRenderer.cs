/*
 * Carousel renderer that shares touch gestures with its scrolling parent, based on how far the
 * finger has moved vertically since touching down. Down records the start Y and lets the parent
 * intercept. Each Move decides again, and the base interception logic still runs for every event.
 */
using Android.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace WelsaNia.Droid.Renderer
{
    public class CustomCarouselViewRenderer : CarouselViewRenderer
    {
        private float onDownY;
        public CustomCarouselViewRenderer(Context context) : base(context)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            switch (ev.Action)
            {
                case MotionEventActions.Down:
                    onDownY = ev.GetY();
                    Parent.RequestDisallowInterceptTouchEvent(false);
                    break;
                case MotionEventActions.Move:
                    {
                        var y = ev.GetY();
                        // Within 100 pixels of the down point, the parent is told not to
                        // intercept, so the carousel keeps the swipe. For example, down at 400 and
                        // now at 480 stays with the carousel. Beyond that band, such as 520, the
                        // parent may take the gesture and scroll.
                        if ((y >= onDownY && onDownY + 100 >= y) || (y <= onDownY && onDownY - 100 <= y))
                        {
                            Parent.RequestDisallowInterceptTouchEvent(true);
                        }
                        else
                        {
                            Parent.RequestDisallowInterceptTouchEvent(false);
                        }
                    }
                    break;
                case MotionEventActions.Up:
                    onDownY = 0;
                    break;
            }

            return base.OnInterceptTouchEvent(ev);
        }
    }
}
