/*
 * Shows or hides a content view inside a Grid, keeping the control's height and visibility in step
 * with three bindable properties. Changes to Content and Expandable reapply the current Expanded
 * value with animation turned off. Changes to Expanded pass the new value and allow animation.
 * AnimateExpand either applies sizes and visibility at once, or tweens the control's HeightRequest
 * toward the measured content height or toward zero, under animation names built from the
 * control's Id.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPExpander : Grid
    {
        public SPExpander()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting Content reapplies the current Expanded state at once, so new content appears
        /// already open or closed.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(SPExpander), propertyChanged: ContentPropertyChanged);

        private static void ContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (SPExpander)bindable;
            expander.AnimateExpand(expander.Expanded, false);
        }

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        /// <summary>
        /// Defaults to false, and while false AnimateExpand always takes the immediate path.
        /// </summary>
        public static readonly BindableProperty ExpandableProperty = BindableProperty.Create("Expandable", typeof(bool), typeof(SPExpander), false, propertyChanged: ExpandablePropertyChanged);

        private static void ExpandablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (SPExpander)bindable;
            var isExpandable = (bool)newValue;
            expander.AnimateExpand(expander.Expanded, false);
        }

        public bool Expandable
        {
            get { return (bool)GetValue(ExpandableProperty); }
            set { SetValue(ExpandableProperty, value); }
        }
        /// <summary>
        /// Defaults to true and binds two-way. Its handler does nothing while Content is null; the
        /// Content handler applies the state later.
        /// </summary>
        public static readonly BindableProperty ExpandedProperty = BindableProperty.Create("Expanded", typeof(bool), typeof(SPExpander),
            true, BindingMode.TwoWay, propertyChanged: ExpandedPropertyChanged);

        private static void ExpandedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (SPExpander)bindable;
            if (expander.Content != null)
                expander.AnimateExpand((bool)newValue);
        }

        public bool Expanded
        {
            get { return (bool)GetValue(ExpandedProperty); }
            set { SetValue(ExpandedProperty, value); }
        }
        public double AnimationDuration
        {
            get
            {
                return 0;
            }
            set { SetValue(AnimationDurationProperty, value); }
        }

        public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create("AnimationDuration", typeof(double), typeof(SPExpander), 400d);
        public Easing AnimationEasing
        {
            get { return ((Easing)GetValue(AnimationEasingProperty)); }
            set { SetValue(AnimationEasingProperty, value); }
        }

        public static readonly BindableProperty AnimationEasingProperty = BindableProperty.Create("AnimationEasing", typeof(Easing), typeof(SPExpander), Easing.Linear);
        /// <summary>
        /// Animation names carry the Id, so each instance aborts only its own expand or collapse.
        /// </summary>
        public void AnimateExpand(bool expand, bool animated = true)
        {
            if (Content == null)
                return;

            // If any of these holds, the change is applied at once: -1 clears the height request
            // so the content takes its natural size, the control's own one is cleared on expand,
            // and its visibility follows expand.
            if (!Expandable || Expanded != expand || AnimationDuration == 0 || !animated)
            {
                Content.HeightRequest = -1;
                Content.Opacity = 1;
                if (expand)
                {
                    HeightRequest = -1;
                    IsVisible = true;
                    return;
                }
                // An immediate collapse hides the control but leaves its HeightRequest unchanged.
                IsVisible = false;

                return;
            }
            // The control is made visible before the height tween starts, so an expand does not
            // run on a hidden view.
            if (!IsVisible)
                IsVisible = true;

            // Both named animations are aborted first, so an expand and a collapse never tween
            // HeightRequest at the same time when the state is toggled mid-animation.
            if (this.AnimationIsRunning($"Expand.{Id}"))
                this.AbortAnimation($"Expand.{Id}");
            if (this.AnimationIsRunning($"Collapse.{Id}"))
                this.AbortAnimation($"Collapse.{Id}");

            if (expand)
            {
                Content.Opacity = 1;
                // The content is measured against the current Width and Height, margins included.
                // For example, content that requests 120 moves HeightRequest from the current
                // Height, say 0, up to 120 over AnimationDuration milliseconds, at one step per 16
                // ms.
                var height = Content.Measure(Width, Height, MeasureFlags.IncludeMargins).Request.Height;
                new Animation(v => HeightRequest = v, Height, height).Commit(this, $"Expand.{Id}", rate: 16, length: (uint)this.AnimationDuration, easing: AnimationEasing);
            }
            else
            {
                // The collapse tweens to 0 and only sets the content's opacity to 0 once it
                // finishes. IsVisible stays true here, unlike on the immediate path.
                new Animation(v => HeightRequest = v, Height, 0).Commit(this,
                    $"Collapse.{Id}", rate: 16, length: (uint)this.AnimationDuration, easing: AnimationEasing, finished: (o, e) => Content.Opacity = 0);
            }
        }
    }
}
