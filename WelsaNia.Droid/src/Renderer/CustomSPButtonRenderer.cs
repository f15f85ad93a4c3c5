/*
 * Button renderer that removes Android's default minimum sizes and padding from the native button.
 * For BaseButton elements with IgnoreFocus set, it reports press and release through Raise_OnDown
 * and Raise_OnUp. It also sets the shared AndroidFlags.IgnoreFocusChanges flag for the duration of
 * each press.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using WelsaNia.Droid.Renderer;
using WelsaNia.Views.Controls.Buttons;
using Xamarin.Forms.Platform.Android;

namespace WelsaNia.Droid.Renderer
{
    public class CustomSPButtonRenderer : ButtonRenderer
    {
        BaseButton Button;

        public CustomSPButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && e.NewElement is BaseButton)
            {
                Button = (BaseButton)e.NewElement;
            }

            if (Control != null)
            {
                // Both the TextView-level and the View-level minimum setters are called, since the
                // native button keeps each minimum separately.
                Control.SetMinHeight(-1);
                Control.SetMinimumHeight(-1);
                Control.SetMinWidth(-1);
                Control.SetMinimumWidth(-1);
                Control.SetPadding(0, 0, 0, 0);

                // The handler reads the Button field at touch time, so it acts on whichever
                // BaseButton was most recently attached.
                Control.Touch += (o, args) =>
                {
                    if (Button != null && Button.IgnoreFocus)
                    {
                        if (args.Event?.Action == MotionEventActions.Down)
                        {
                            AndroidFlags.IgnoreFocusChanges = true;
                            Button?.Raise_OnDown();
                        }
                        else if (args.Event?.Action == MotionEventActions.Up)
                        {
                            AndroidFlags.IgnoreFocusChanges = false;
                            Button?.Raise_OnUp();
                        }
                    }
                    // Leaving Handled false lets the native button still process the touch, so
                    // normal click handling continues.
                    args.Handled = false;
                };
            }
        }
    }
}
