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

        public static readonly BindableProperty AnimationDurationProperty =
            BindableProperty.Create(nameof(AnimationDuration), typeof(double), typeof(SfShimmer), 0d);

        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(ShimmerTypes), typeof(SfShimmer), default(ShimmerTypes));

        public static readonly BindableProperty CustomViewProperty =
            BindableProperty.Create(nameof(CustomView), typeof(View), typeof(SfShimmer), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if (oldValue is View oldView)
                        oldView.Parent = null;
                    if (newValue is View newView)
                        newView.Parent = (SfShimmer)bindable;
                });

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

        public double AnimationDuration
        {
            get => (double)GetValue(AnimationDurationProperty);
            set => SetValue(AnimationDurationProperty, value);
        }

        public ShimmerTypes Type
        {
            get => (ShimmerTypes)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public View CustomView
        {
            get => (View)GetValue(CustomViewProperty);
            set => SetValue(CustomViewProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (CustomView != null)
                SetInheritedBindingContext(CustomView, BindingContext);
        }
    }

    public class ShimmerView : View
    {
    }

    public enum ShimmerTypes { Article, Profile, Custom }
}
