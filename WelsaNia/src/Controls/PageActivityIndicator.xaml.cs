/*
 * Shows a page loading bar. When IsRunning becomes true, AnimationView grows in width from 0 to
 * 90% of the display width over 3.5 seconds. When IsRunning becomes false, or the control is
 * disabled, the bar widens to the full display width in 250 ms, then fades, collapses to zero
 * width and is hidden. The IsRunning change callback and the IsEnabled override both lead into
 * StartAnimation and StopAnimation, which reuse the _animation built in the constructor.
 */
using WelsaNia.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageActivityIndicator : ContentView
    {
        const string AnimationName = "PageLoadingAnimation";
        Animation _animation;

        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create("IsRunning", typeof(bool), typeof(PageActivityIndicator), false, BindingMode.TwoWay, null, IsRunning_PropertyChanged);

        private static void IsRunning_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

            PageActivityIndicator pageActivityIndicator = (PageActivityIndicator)bindable;
            bool oldB = (bool)oldValue;
            bool newB = (bool)newValue;

            // Changes are ignored while the control is disabled, so setting IsRunning to true then
            // starts nothing, and enabling the control later does not start it either.
            if (oldB == newB || !pageActivityIndicator.IsEnabled) return;

            if (newB)
            {
                pageActivityIndicator.StartAnimation();
            }
            else
            {
                pageActivityIndicator.StopAnimation();
            }
        }
        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set
            {
                SetValue(IsRunningProperty, value);
            }
        }
        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(PageActivityIndicator), new Color(), BindingMode.TwoWay, null, null);

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set
            {
                SetValue(ColorProperty, value);
            }
        }

        public PageActivityIndicator()
        {
            InitializeComponent();

            // Color follows the "PrimaryColor" resource and updates if that resource is replaced.
            this.SetDynamicResource(PageActivityIndicator.ColorProperty, "PrimaryColor");

            // The target width is captured once here: a display 400 units wide gives 360, and
            // later display changes do not alter _animation.
            double maxAnimationWidth = DeviceDisplayInfo.Current.Width * 0.9;
            _animation = new Animation(v => AnimationView.WidthRequest = v, 0, maxAnimationWidth, Easing.SinInOut);

        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "IsEnabled")
            {
                if (this.IsEnabled)
                {
                    IsVisible = true;
                }
                else
                {
                    IsVisible = false;
                    StopAnimation();
                }
            }

        }

        private void StartAnimation()
        {
            AnimationView.IsVisible = true;
            AnimationView.FadeTo(1, 50);

            // Committing under the fixed AnimationName lets StopAnimation abort this animation by
            // name.
            _animation.Commit(AnimationView, AnimationName, length: 3500, easing: Easing.Linear, finished: null, repeat: null);
        }

        private void StopAnimation()
        {

            // Starts from the view's current rendered width, so the bar continues from its present
            // size instead of jumping.
            Animation endAnimation = new Animation(v => AnimationView.WidthRequest = v, AnimationView.Width, DeviceDisplayInfo.Current.Width);
            endAnimation.Commit(AnimationView, "EndAnimation", length: 250, easing: Easing.Linear, finished: (v, c) =>
            {
                // Runs after the end animation finishes; resetting WidthRequest to 0 makes the
                // next StartAnimation begin from an empty bar.
                AnimationView.FadeTo(0, 50);
                AnimationView.WidthRequest = 0;
                AnimationView.IsVisible = false;
                AnimationView.AbortAnimation(AnimationName);
            }, repeat: null);

        }
    }
}
