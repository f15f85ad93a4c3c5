// Stand-in for Syncfusion.XForms.Shimmer (assembly Syncfusion.Core.XForms): the loading shimmer.
// It draws nothing; it keeps its settings and its CustomView.
using Xamarin.Forms;

namespace Syncfusion.XForms.Shimmer
{
    public class SfShimmer : View
    {
        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(SfShimmer), true);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(SfShimmer), Color.Default);

        public static readonly BindableProperty WaveColorProperty =
            BindableProperty.Create(nameof(WaveColor), typeof(Color), typeof(SfShimmer), Color.Default);

        View customView;

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color WaveColor
        {
            get => (Color)GetValue(WaveColorProperty);
            set => SetValue(WaveColorProperty, value);
        }

        public double AnimationDuration { get; set; }
        public ShimmerTypes Type { get; set; }

        public View CustomView
        {
            get => customView;
            set
            {
                if (customView != null)
                    customView.Parent = null;
                customView = value;
                if (customView != null)
                    customView.Parent = this;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (customView != null)
                SetInheritedBindingContext(customView, BindingContext);
        }
    }

    public class ShimmerView : View
    {
    }

    public enum ShimmerTypes { Article }
}
