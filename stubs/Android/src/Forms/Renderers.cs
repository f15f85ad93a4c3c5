// Stand-in for the renderer classes of Xamarin.Forms.Platform.Android: IVisualElementRenderer,
// VisualElementRenderer<T>, ViewRenderer<TView, TNativeView>, ElementChangedEventArgs<T>,
// VisualElementChangedEventArgs, and the renderers WelsaNia.Droid derives from (Entry, Editor, Button,
// CheckBox, CarouselView, Page, ScrollView; WebView is in WebViewRenderer.cs). A renderer is an
// Android view; SetElement runs OnElementChanged as on a phone, renderers with a native control
// create it there and keep it in step with the element's text, and effects get the control.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    using AView = global::Android.Views.View;

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
        {
        }
    }

    /// <summary>
    /// The stub keeps only Element, View and SetElement, while the platform's interface also
    /// declares the ElementChanged and ElementPropertyChanged events and members for measuring and
    /// layout.
    /// </summary>
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    /// <summary>What renderers share: following the element's size and handing effects the control.</summary>
    internal static class RendererSupport
    {
        public static void Follow(VisualElement oldElement, VisualElement newElement, EventHandler sizeChanged)
        {
            if (oldElement != null)
            {
                oldElement.SizeChanged -= sizeChanged;
            }

            if (newElement != null)
            {
                newElement.SizeChanged += sizeChanged;
            }
        }

        public static void Place(AView view, VisualElement element)
        {
            var density = view.Context?.Resources.DisplayMetrics.Density ?? 1f;
            view.Layout(
                (int)(element.X * density), (int)(element.Y * density),
                (int)((element.X + element.Width) * density), (int)((element.Y + element.Height) * density));
        }

        public static void Attach(Effect effect, ViewGroup container, AView control)
        {
            if (effect is PlatformEffect<ViewGroup, AView> platformEffect)
            {
                platformEffect.SetContainer(container);
                platformEffect.SetControl(control);
            }
        }
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer, IEffectControlProvider
        where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        /// <summary>The view effects attach to: the native control where there is one.</summary>
        internal virtual AView EffectControl => this;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            Element = element;

            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
                oldElement.EffectControlProvider = null;
            }

            RendererSupport.Follow(oldElement, element, OnElementSizeChanged);

            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
            }

            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));

            if (element != null)
            {
                element.EffectControlProvider = this;
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            ElementChanged?.Invoke(this, e);
        }

        /// <summary>
        /// This is an empty body in the stub, while the platform's renderer raises
        /// ElementPropertyChanged and updates the view from properties such as IsEnabled.
        /// </summary>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        internal virtual void OnElementSizeChanged(object sender, EventArgs e) => RendererSupport.Place(this, Element);

        void IEffectControlProvider.RegisterEffect(Effect effect) => RendererSupport.Attach(effect, this, EffectControl);
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>, INativeControlHolder
        where TView : Xamarin.Forms.View
        where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        AView INativeControlHolder.NativeControl => Control;

        internal override AView EffectControl => (AView)Control ?? this;

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
            {
                RemoveView(Control);
            }

            Control = control;
            AddView(control);
        }

        internal override void OnElementSizeChanged(object sender, EventArgs e)
        {
            base.OnElementSizeChanged(sender, e);
            if (Control != null)
            {
                Control.Layout(0, 0, Width, Height);
            }
        }
    }

    /// <summary>
    /// Only the element's Text and Placeholder reach the EditText. Typing into the control does not
    /// update Entry.Text here, as it does with the platform's renderer.
    /// </summary>
    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new EditText(Context));
                }

                Control.Text = e.NewElement.Text;
                Control.Hint = e.NewElement.Placeholder;
            }

            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control == null || Element == null)
            {
                return;
            }

            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
            else if (e.PropertyName == Entry.PlaceholderProperty.PropertyName)
            {
                Control.Hint = Element.Placeholder;
            }
        }
    }

    /// <summary>
    /// As in EntryRenderer, text typed into the control is not written back to Editor.Text in this
    /// stub, and later Placeholder changes are not followed.
    /// </summary>
    public class EditorRenderer : ViewRenderer<Editor, EditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new EditText(Context));
                }

                Control.Text = e.NewElement.Text;
                Control.Hint = e.NewElement.Placeholder;
            }

            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && Element != null && e.PropertyName == Editor.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
    }

    /// <summary>
    /// Only Text is copied to the native button. A click on it does not raise the Forms Button's
    /// Clicked here, as it does on the platform.
    /// </summary>
    public class ButtonRenderer : ViewRenderer<Xamarin.Forms.Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new global::Android.Widget.Button(Context));
                }

                Control.Text = e.NewElement.Text;
            }

            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && Element != null && e.PropertyName == Xamarin.Forms.Button.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
    }

    /// <summary>
    /// This stub makes no native check box, so nothing shows IsChecked or reports a tap, unlike the
    /// platform's renderer.
    /// </summary>
    public class CheckBoxRenderer : VisualElementRenderer<CheckBox>
    {
        public CheckBoxRenderer(Context context) : base(context)
        {
        }
    }

    public class CarouselViewRenderer : VisualElementRenderer<CarouselView>
    {
        public CarouselViewRenderer(Context context) : base(context)
        {
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// This stub neither scrolls nor renders its Content, while the platform's renderer is a
    /// NestedScrollView that hosts a renderer for the content.
    /// </summary>
    public class ScrollViewRenderer : ViewGroup, IVisualElementRenderer, IEffectControlProvider
    {
        public ScrollViewRenderer(Context context) : base(context)
        {
        }

        public VisualElement Element { get; private set; }

        public AView View => this;

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = element;
            if (oldElement != null)
            {
                oldElement.EffectControlProvider = null;
            }

            RendererSupport.Follow(oldElement, element, OnElementSizeChanged);
            OnElementChanged(new VisualElementChangedEventArgs(oldElement, element));
            if (element != null)
            {
                element.EffectControlProvider = this;
            }
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
        {
            ElementChanged?.Invoke(this, e);
        }

        void OnElementSizeChanged(object sender, EventArgs e) => RendererSupport.Place(this, Element);

        void IEffectControlProvider.RegisterEffect(Effect effect) => RendererSupport.Attach(effect, this, this);
    }
}
