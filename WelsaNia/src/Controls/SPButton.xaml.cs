/*
 * A composite button control built on a StackLayout that exposes bindable properties for text, an
 * optional font icon, colours, sizing, padding and a pulsing busy indicator. Layout properties
 * such as the text and icon columns, their alignments and which icon slot is visible are not
 * stored; they are computed on read from TextBegin, Icon, Text and Alignment. The TextBegin setter
 * and the IsEnabled change handler raise change notifications for these computed values so
 * bindings re-read them. Setting IsBusy to true starts a repeating animation that drives
 * BusyOpacity and BusySize, and the Clicked, OnDown and OnUp handlers re-raise their events with
 * this control as sender.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelsaNia.Fonts;
using WelsaNia.Resources;
using System.Runtime.CompilerServices;

namespace WelsaNia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPButton : StackLayout
    {
        #region Biding Properties

        /// <summary>
        /// Gap between the text and the icon, defaulting to 5.0 when nothing is set.
        /// </summary>
        public static readonly BindableProperty TextIconSpacingProperty =
            BindableProperty.Create("TextIconSpacing",
                                    typeof(double),
                                    typeof(SPButton),
                                    5.0
                                    );
        public double TextIconSpacing
        {
            get { return (double)GetValue(TextIconSpacingProperty); }
            set { SetValue(TextIconSpacingProperty, value); }
        }


        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text",
                                    typeof(string),
                                    typeof(SPButton),
                                    null);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create("TextColor",
                                    typeof(Color),
                                    typeof(SPButton),
                                    null);
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// Nullable so that null can mean "no preference": the alignment getters then fall back to
        /// Center, and only use this value when the text or the icon is absent.
        /// </summary>
        public static readonly BindableProperty AlignmentProperty =
            BindableProperty.Create("Alignment",
                                    typeof(TextAlignment?),
                                    typeof(SPButton),
                                    null);
        public TextAlignment? Alignment
        {
            get { return (TextAlignment?)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }


        /// <summary>
        /// Chooses the order of the parts: true puts the text in column 0 and the icon in column 1,
        /// and false swaps them.
        /// </summary>
        public static readonly BindableProperty TextBeginProperty =
            BindableProperty.Create("TextBegin",
                                    typeof(bool),
                                    typeof(SPButton),
                                    true);
        public bool TextBegin
        {
            get { return (bool)GetValue(TextBeginProperty); }
            set
            {
                SetValue(TextBeginProperty, value);

                // The computed layout properties below have no bindable property of their own, so
                // raising their names here lets bindings on them refresh after TextBegin changes.
                // The strings must match the property names exactly or the notification reaches
                // nothing.
                OnPropertyChanged("TextColumn");
                OnPropertyChanged("TextAlignment");

                OnPropertyChanged("IconColumn");
                OnPropertyChanged("IconAlignment");
                OnPropertyChanged("IconStartVisible");
                OnPropertyChanged("IconEndVisible");
            }
        }
        /// <summary>
        /// Example: TextBegin true gives column 0; false gives column 1, always the opposite of
        /// IconColumn.
        /// </summary>
        public int TextColumn
        {
            get
            {
                return TextBegin ? 0 : 1;
            }
        }
        public TextAlignment TextAlignment
        {
            get
            {
                // With no icon the text fills the control, so it uses the caller's Alignment, or
                // Center when Alignment is null.
                if (Icon == IconFontCode.None)
                {
                    return Alignment.HasValue ? (TextAlignment)Alignment : TextAlignment.Center;
                }

                // With an icon, text at the start is pushed to Start and text at the end to End,
                // keeping it on the outer side away from the icon.
                return TextBegin ? TextAlignment.Start : TextAlignment.End;
            }
        }


        /// <summary>
        /// IconFontCode.None means no icon; it is the default and switches off both icon slots and
        /// the icon-relative text alignment.
        /// </summary>
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create("Icon",
                                    typeof(IconFontCode),
                                    typeof(SPButton),
                                    IconFontCode.None);
        public IconFontCode Icon
        {
            get { return (IconFontCode)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create("IconColor",
                                    typeof(Color),
                                    typeof(SPButton),
                                    default(Color));
        public Color IconColor
        {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }


        /// <summary>
        /// Example: TextBegin true puts the icon in column 1, after the text.
        /// </summary>
        public int IconColumn
        {
            get
            {
                return TextBegin ? 1 : 0;
            }
        }

        /// <summary>
        /// The icon is shown in the leading slot only when an icon is set and the text comes
        /// second; IconEndVisible is the mirror case, so at most one of the two is true.
        /// </summary>
        public bool IconStartVisible
        {
            get
            {
                return (Icon != IconFontCode.None && !TextBegin);
            }
        }

        public bool IconEndVisible
        {
            get
            {
                return (Icon != IconFontCode.None && TextBegin);
            }
        }

        /// <summary>
        /// Example: with Text "OK" and TextBegin true the icon is aligned End; with Text empty or
        /// null the icon uses Alignment, or Center when Alignment is null.
        /// </summary>
        public TextAlignment IconAlignment
        {
            get
            {
                if (string.IsNullOrEmpty(Text))
                {
                    return Alignment.HasValue ? (TextAlignment)Alignment : TextAlignment.Center;
                }

                return TextBegin ? TextAlignment.End : TextAlignment.Start;
            }
        }


        public static readonly BindableProperty IgnoreFocusProperty =
           BindableProperty.Create("IgnoreFocus",
                                   typeof(bool),
                                   typeof(SPButton),
                                   false);
        public bool IgnoreFocus
        {
            get { return (bool)GetValue(IgnoreFocusProperty); }
            set { SetValue(IgnoreFocusProperty, value); }
        }


        /// <summary>
        /// Changes start or stop the busy animation through IsBusy_OnChanged.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create("IsBusy",
                                    typeof(bool),
                                    typeof(SPButton),
                                    false,
                                    propertyChanged: IsBusy_OnChanged);
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        /// <summary>
        /// Animated between 0.1 and the large font size while busy; 0.0 before any animation has
        /// run.
        /// </summary>
        public static readonly BindableProperty BusySizeProperty =
            BindableProperty.Create("BusySize",
                                    typeof(double),
                                    typeof(SPButton),
                                    0.0);
        public double BusySize
        {
            get { return (double)GetValue(BusySizeProperty); }
            set { SetValue(BusySizeProperty, value); }
        }

        /// <summary>
        /// Animated between 0 and 0.8 while busy and reset to 0 when the animation ends.
        /// </summary>
        public static readonly BindableProperty BusyOpacityProperty =
            BindableProperty.Create("BusyOpacity",
                                    typeof(double),
                                    typeof(SPButton),
                                    0.0);
        public double BusyOpacity
        {
            get { return (double)GetValue(BusyOpacityProperty); }
            set { SetValue(BusyOpacityProperty, value); }
        }

        public static readonly BindableProperty BusyColorProperty =
            BindableProperty.Create("BusyColor",
                                    typeof(Color),
                                    typeof(SPButton),
                                    default(Color));
        public Color BusyColor
        {
            get { return (Color)GetValue(BusyColorProperty); }
            set { SetValue(BusyColorProperty, value); }
        }


        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create("Content",
                                    typeof(View),
                                    typeof(SPButton),
                                    null);
        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Height of the first row of ButtonGrid, which the change handler applies directly.
        /// </summary>
        public static readonly BindableProperty ContentRowHeightProperty =
            BindableProperty.Create("ContentRowHeight",
                                    typeof(GridLength),
                                    typeof(SPButton),
                                    new GridLength(1, GridUnitType.Star),
                                    propertyChanged: ContentRowHeight_PropertyChanged);
        private static void ContentRowHeight_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SPButton button = bindable as SPButton;

            if (button != null)
            {
                // A null value falls back to one star, the same as the property's default.
                if (newValue != null)
                {
                    button.ButtonGrid.RowDefinitions[0].Height = (GridLength)newValue;
                }
                else
                {
                    button.ButtonGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                }
            }
        }
        public GridLength ContentRowHeight
        {
            get { return (GridLength)GetValue(ContentRowHeightProperty); }
            set { SetValue(ContentRowHeightProperty, value); }
        }


        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create("Color",
                                    typeof(Color),
                                    typeof(SPButton),
                                    default(Color));
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }


        public static readonly BindableProperty HeightRequestProperty =
            BindableProperty.Create("HeightRequest",
                                    typeof(double),
                                    typeof(SPButton),
                                    -1.0);
        public double HeightRequest
        {
            get { return (double)GetValue(HeightRequestProperty); }
            set { SetValue(HeightRequestProperty, value); }
        }

        public static readonly BindableProperty WidthRequestProperty =
            BindableProperty.Create("WidthRequest",
                                    typeof(double),
                                    typeof(SPButton),
                                    -1.0);
        public double WidthRequest
        {
            get { return (double)GetValue(WidthRequestProperty); }
            set { SetValue(WidthRequestProperty, value); }
        }
        

        /// <summary>
        /// Its change handler raises ColorOpacity, because the ColorOpacity getter depends on this
        /// value.
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty =
            BindableProperty.Create("IsEnabled",
                                    typeof(bool),
                                    typeof(SPButton),
                                    true,
                                    propertyChanged: IsEnabled_PropertyChanged);
        private static void IsEnabled_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SPButton button = bindable as SPButton;

            if (button != null)
            {
                button.OnPropertyChanged("ColorOpacity");
            }
        }
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Default of 15 horizontally and 10 vertically.
        /// </summary>
        public static readonly BindableProperty ContentPaddingProperty =
            BindableProperty.Create("ContentPadding",
                                    typeof(Thickness),
                                    typeof(SPButton),
                                    new Thickness(15, 10));
        public Thickness ContentPadding
        {
            get { return (Thickness)GetValue(ContentPaddingProperty); }
            set { SetValue(ContentPaddingProperty, value); }
        }

        public static readonly BindableProperty ContentCascadeInputTransparentProperty =
            BindableProperty.Create("ContentCascadeInputTransparent",
                                    typeof(bool),
                                    typeof(SPButton),
                                    true
                                    );
        public bool ContentCascadeInputTransparent
        {
            get { return (bool)GetValue(ContentCascadeInputTransparentProperty); }
            set { SetValue(ContentCascadeInputTransparentProperty, value); }
        }

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create("CornerRadius",
                                    typeof(int),
                                    typeof(SPButton),
                                    0);
        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }


        /// <summary>
        /// The stored value is the opacity while enabled; the getter derives the effective opacity
        /// from it.
        /// </summary>
        public static readonly BindableProperty ColorOpacityProperty =
            BindableProperty.Create("ColorOpacity",
                                    typeof(double),
                                    typeof(SPButton),
                                    1.0);
        public double ColorOpacity
        {
            get
            {
                double result = (double)GetValue(ColorOpacityProperty);

                // Example: a stored 1.0 reads back as 0.4 while disabled, and 0.5 reads back as
                // 0.2; with IgnoreDisabledOpacity true the stored value is returned unchanged.
                if (IsEnabled == false && IgnoreDisabledOpacity == false)
                {
                    result = result * 0.40;
                }

                return result;
            }
            set { SetValue(ColorOpacityProperty, value); }
        }

        public static readonly BindableProperty IgnoreDisabledOpacityProperty =
            BindableProperty.Create("IgnoreDisabledOpacity",
                                    typeof(bool),
                                    typeof(SPButton),
                                    false);
        public bool IgnoreDisabledOpacity
        {
            get { return (bool)GetValue(IgnoreDisabledOpacityProperty); }
            set { SetValue(IgnoreDisabledOpacityProperty, value); }
        }


        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create("Value",
                                    typeof(object),
                                    typeof(SPButton),
                                    null);
        public object Value
        {
            get { return (object)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        #endregion


        /// <summary>
        /// After the XAML tree is built, the text, icon, busy and main colours are linked to the
        /// "TextColorLight" and "PrimaryColor" resource keys, so they follow changes to those
        /// resources until a value is set directly.
        /// </summary>
        public SPButton()
        {
            InitializeComponent();

            SetDynamicResource(SPButton.TextColorProperty, "TextColorLight");
            SetDynamicResource(SPButton.IconColorProperty, "TextColorLight");

            SetDynamicResource(SPButton.BusyColorProperty, "PrimaryColor");
            SetDynamicResource(SPButton.ColorProperty, "PrimaryColor");
        }

        /// <summary>
        /// Keeps the first grid column in step with HorizontalOptions: an expanding option such as
        /// FillAndExpand gives a one-star column that takes the spare width, and any other option
        /// gives an Auto column sized to its content.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            
            if (propertyName == "HorizontalOptions")
            {
                if (HorizontalOptions.Expands)
                {
                    ButtonGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    ButtonGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Auto);
                }
            }
        }

        #region Clicked

        /// <summary>
        /// Occurs when the Button is clicked.
        /// </summary>
        public event System.EventHandler Clicked;


        /// <summary>
        /// Clickable
        /// </summary>
        private void Button_Clicked(object sender, System.EventArgs e)
        {
            // Re-raised with this control as sender, so subscribers receive the SPButton and not
            // the inner element that was tapped.
            this.Clicked?.Invoke(this, e);
        }

        #endregion

        #region On Down

        /// <summary>
        /// Occurs when the View is pressed down.
        /// </summary>
        public event System.EventHandler OnDown;

        /// <summary>
        /// ON DOWN
        /// </summary>
        private void Button_OnDown(object sender, System.EventArgs e)
        {
            this.OnDown?.Invoke(this, e);
        }

        #endregion

        #region On Up

        /// <summary>
        /// Occurs when the View is pressed down and then either/ clicked or released
        /// </summary>
        public event System.EventHandler OnUp;

        /// <summary>
        /// ON UP
        /// </summary>
        private void Button_OnUp(object sender, System.EventArgs e)
        {
            this.OnUp?.Invoke(this, e);
        }

        #endregion

        #region Is Busy Changed

        /// <summary>
        /// Starts the busy animation when IsBusy becomes true and stops it when it becomes false. A
        /// true value while the animation is already running returns early, so only one animation
        /// with this name runs at a time.
        /// </summary>
        private static void IsBusy_OnChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SPButton button = bindable as SPButton;

            if (button != null)
            {
                bool val = (bool)newValue;

                // Checking by name first means a repeated true does not start a second copy, and a
                // false only aborts an animation that exists.
                if (button.AnimationIsRunning("HeaderBusyAnimation"))
                {
                    if (val == false)
                    {
                        button.AbortAnimation("HeaderBusyAnimation");
                    }

                    return;
                }

                // False with nothing running leaves nothing to stop.
                if (val == false)
                {
                    return;
                }


                // The indicator grows up to the app's large font size.
                double size = Constants.Current.FontSize_Large;

                // The parent timeline is split by fractions: 0 to 0.6 fades in to 0.8 opacity
                // while growing from 0.1 to size, and 0.6 to 1 fades back to 0 while shrinking to
                // 0.1.
                Animation animation = new Animation();
                Animation animation1 = new Animation(x => button.BusyOpacity = x, 0, 0.8);
                Animation animation2 = new Animation(x => button.BusySize = x, 0.1, size, Easing.Linear);
                Animation animation3 = new Animation(x => button.BusyOpacity = x, 0.8, 0);
                Animation animation4 = new Animation(x => button.BusySize = x, size, 0.1, Easing.Linear);

                animation.Add(0, 0.6, animation1);
                animation.Add(0, 0.6, animation2);
                animation.Add(0.6, 1, animation3);
                animation.Add(0.6, 1, animation4);

                // One cycle lasts 800 ms with a 16 ms frame rate, so the grow phase takes 480 ms
                // and the shrink phase 320 ms. The repeat callback returns true, so the cycle
                // loops until it is aborted.
                animation.Commit(
                    button,
                    "HeaderBusyAnimation",
                    16, 800, Easing.Linear,
                    (v, c) =>
                    {
                        // When the animation ends, the indicator returns to its idle state of
                        // minimum size and zero opacity.
                        button.BusySize = 0.1;
                        button.BusyOpacity = 0;
                    },
                    () => { return true; }
                    );
            }
        }

        #endregion
    }
}
