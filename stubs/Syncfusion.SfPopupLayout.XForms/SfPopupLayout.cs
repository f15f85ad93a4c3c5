// Stand-in for Syncfusion.XForms.PopupLayout (assembly Syncfusion.SfPopupLayout.XForms): a layout
// whose Content is the page, and a PopupView shown over it. Nothing is drawn: Show builds the
// popup's view from PopupView.ContentTemplate into PopupView.Content and sets IsOpen; Dismiss
// raises Closing (which may cancel) and clears them again. The device stand-in's text screen reads
// IsOpen and PopupView.Content.
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false);

        PopupView popupView;

        public SfPopupLayout()
        {
            PopupView = new PopupView();
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public bool StaysOpen { get; set; }
        public bool ShowOverlayAlways { get; set; }

        public PopupView PopupView
        {
            get => popupView;
            set
            {
                if (popupView != null)
                    popupView.Parent = null;
                popupView = value;
                if (popupView != null)
                    popupView.Parent = this;
            }
        }

        public event EventHandler<CancelEventArgs> Closing;

        /// <summary>
        /// Each Show overload ignores its arguments and runs Open. Position, full-screen and
        /// animation have no effect here, unlike the Syncfusion layout, which uses them to place
        /// and animate the popup.
        /// </summary>
        public void Show(bool isFullScreen = false, bool animate = true) => Open();

        public void Show(double xPosition, double yPosition) => Open();

        public void ShowRelativeToView(View relativeView, RelativePosition position, double relativeX, double relativeY) => Open();

        public void Dismiss()
        {
            if (!IsOpen)
                return;
            var args = new CancelEventArgs();
            Closing?.Invoke(this, args);
            if (args.Cancel)
                return;
            PopupView.Content = null;
            IsOpen = false;
        }

        public void Dispose()
        {
            PopupView.Content = null;
            IsOpen = false;
        }

        void Open()
        {
            PopupView.Content = PopupView.ContentTemplate?.CreateContent() as View;
            IsOpen = true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (popupView != null)
                SetInheritedBindingContext(popupView, BindingContext);
        }
    }

    public class PopupView : ContentView
    {
        PopupStyle popupStyle;

        public PopupView()
        {
            PopupStyle = new PopupStyle();
        }

        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowCloseButton { get; set; }
        public AnimationMode AnimationMode { get; set; }
        public double AnimationDuration { get; set; }
        public AnimationEasing AnimationEasing { get; set; }
        public AutoSizeMode AutoSizeMode { get; set; }
        public DataTemplate ContentTemplate { get; set; }

        public PopupStyle PopupStyle
        {
            get => popupStyle;
            set
            {
                if (popupStyle != null)
                    popupStyle.Parent = null;
                popupStyle = value;
                if (popupStyle != null)
                    popupStyle.Parent = this;
            }
        }
    }

    public class PopupStyle : Element
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(PopupStyle), Color.Default);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderThickness { get; set; }
        public double CornerRadius { get; set; }
        public Color OverlayColor { get; set; }
        public double OverlayOpacity { get; set; }
        public bool HasShadow { get; set; }
    }

    public enum RelativePosition { AlignBottom, AlignBottomRight }

    public enum AnimationMode { None, Fade }

    public enum AnimationEasing { }

    public enum AutoSizeMode { None, Width }
}
