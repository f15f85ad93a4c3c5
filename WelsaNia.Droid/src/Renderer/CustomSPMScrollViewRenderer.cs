/*
 * Scroll view renderer for SPScrollView. When the element asks for an always-visible vertical
 * scrollbar, it turns off scrollbar fading and draws the bar overlaid inside the content area.
 * Other visibility settings keep the native defaults.
 */
using Android.Content;
using Android.Views;
using WelsaNia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WelsaNia.Droid.Renderer
{
    public class CustomSPMScrollViewRenderer : ScrollViewRenderer
    {
        SPScrollView _scrollView;

        public CustomSPMScrollViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // The element is cast directly, so any element that is not an SPScrollView throws
                // InvalidCastException here.
                _scrollView = (SPScrollView)e.NewElement;
                if (_scrollView.VerticalScrollBarVisibility == ScrollBarVisibility.Always)
                {
                    this.ScrollBarStyle = ScrollbarStyles.InsideOverlay;
                    this.ScrollbarFadingEnabled = false;
                    this.VerticalScrollBarEnabled = true;
                }
            }

        }
    }
}
