/*
 * Provides an editor control that shows a picture whose source is kept as a string, and carries
 * the caption, help, validation and styling settings of an IEditorControl as bindable properties.
 * Most properties only store a value for the XAML layout to bind to. Only Visible and
 * CaptionAlignment react to changes: the first copies into IsVisible, and the second raises a
 * change notice for the derived CaptionHorizontalOption. SetValue turns any value into its string
 * form in ImageSource, and Value reads that string back. Tapping the info element shows HelpText
 * in a popup placed against the tapped view.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WelsaNia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ctrls = WelsaNia.Controls;

namespace WelsaNia.Views.Controls.EditorControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PictureBox : StackLayout, IEditorControl
    {
        /// <summary>
        /// Backing field for ClearButtonVisible. It is a plain field, not a bindable property, so
        /// the setter has to raise PropertyChanged by hand.
        /// </summary>
        private bool clearButtonVisible;
        public PictureBox()
        {
            InitializeComponent();

            // Links CaptionColor to the TextColorDark resource key, so the caption follows the
            // resource when it changes. A later direct assignment to CaptionColor replaces this
            // link.
            this.SetDynamicResource(CaptionColorProperty, nameof(Constants.TextColorDark));
        }

        public event Validating_EventHandler Validating;

        public event EventHandler TextChanged;

        public bool ClearButtonVisible
        {
            get
            {
                return clearButtonVisible;
            }
            // Only code in the same assembly can set this. OnPropertyChanged with no argument
            // takes the caller's name, "ClearButtonVisible", which lets XAML bindings refresh.
            internal set
            {
                clearButtonVisible = value;
                OnPropertyChanged();
            }
        }

        #region "Normal Properties"
        public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(PictureBox), null, propertyChanged: null);
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly BindableProperty VisibleProperty = BindableProperty.Create(nameof(Visible), typeof(bool), typeof(PictureBox), true, propertyChanged: Visible_Changed);
        /// <summary>
        /// Runs on every change of Visible. A bindable that is not a PictureBox is ignored. The
        /// default of true matches IsVisible's default, so the two start in step.
        /// </summary>
        private static void Visible_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable != null)
            {
                PictureBox ctrl = bindable as PictureBox;
                if (ctrl != null)
                {
                    // Copying into IsVisible takes the whole control out of layout, not just its
                    // content.
                    ctrl.IsVisible = (bool)newValue;
                }
            }
        }
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Stored only. Nothing in this class reads it, so any effect comes from bindings in the
        /// XAML layout.
        /// </summary>
        public static readonly BindableProperty EnabledProperty = BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(PictureBox), true, propertyChanged: null);
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(PictureBox), false, propertyChanged: null);
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(nameof(ReadOnly), typeof(bool), typeof(PictureBox), false, propertyChanged: null);
        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }

        /// <summary>
        /// Reads back the same string that SetValue stored. For example, SetValue(5) gives "5", and
        /// SetValue(null) gives null.
        /// </summary>
        public object Value { get => ImageSource; }

        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(nameof(Caption), typeof(string), typeof(PictureBox), null, propertyChanged: null);
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(nameof(HelpText), typeof(string), typeof(PictureBox), null, propertyChanged: null);
        public string HelpText
        {
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }



        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(nameof(Required), typeof(bool), typeof(PictureBox), false, propertyChanged: null);
        public bool Required
        {
            get { return (bool)GetValue(RequiredProperty); }
            set { SetValue(RequiredProperty, value); }
        }

        public static readonly BindableProperty ValidationErrorsProperty = BindableProperty.Create(nameof(ValidationErrors), typeof(IEnumerable<string>), typeof(PictureBox), null, propertyChanged: null);
        public IEnumerable<string> ValidationErrors
        {
            get { return (IEnumerable<string>)GetValue(ValidationErrorsProperty); }
            set { SetValue(ValidationErrorsProperty, value); }
        }

        public static readonly BindableProperty ValidationWarningsProperty = BindableProperty.Create(nameof(ValidationWarnings), typeof(IEnumerable<string>), typeof(PictureBox), null, propertyChanged: null);
        public IEnumerable<string> ValidationWarnings
        {
            get { return (IEnumerable<string>)GetValue(ValidationWarningsProperty); }
            set { SetValue(ValidationWarningsProperty, value); }
        }

        public static readonly BindableProperty ControlColorProperty = BindableProperty.Create(nameof(ControlColor), typeof(Color), typeof(PictureBox), Color.Transparent, propertyChanged: null);
        public Color ControlColor
        {
            get { return (Color)GetValue(ControlColorProperty); }
            set { SetValue(ControlColorProperty, value); }
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(PictureBox), Color.Transparent, propertyChanged: null);
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create(nameof(CaptionColor), typeof(Color), typeof(PictureBox), default(Color), propertyChanged: null);
        public Color CaptionColor
        {
            get { return (Color)GetValue(CaptionColorProperty); }
            set { SetValue(CaptionColorProperty, value); }
        }

        public static readonly BindableProperty CaptionAlignmentProperty = BindableProperty.Create(nameof(CaptionAlignment), typeof(TextAlignment), typeof(PictureBox), TextAlignment.Start, propertyChanged: CaptionAlignment_PropertyChanged);
        /// <summary>
        /// CaptionHorizontalOption is computed and has no bindable property of its own. Without
        /// this notice, bindings to it would keep showing the old alignment.
        /// </summary>
        private static void CaptionAlignment_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            PictureBox ctrl = bindable as PictureBox;
            if (ctrl != null)
            {
                ctrl.OnPropertyChanged(nameof(ctrl.CaptionHorizontalOption));
            }
        }
        public TextAlignment CaptionAlignment
        {
            get { return (TextAlignment)GetValue(CaptionAlignmentProperty); }
            set { SetValue(CaptionAlignmentProperty, value); }
        }
        /// <summary>
        /// Turns the caption's text alignment into layout options. For example, Center gives
        /// LayoutOptions.Center. Any value outside Start, Center and End falls to End, not to the
        /// Start default.
        /// </summary>
        public LayoutOptions CaptionHorizontalOption
        {
            get
            {
                switch (CaptionAlignment)
                {
                    case TextAlignment.Start: return LayoutOptions.Start;
                    case TextAlignment.Center: return LayoutOptions.Center;
                    case TextAlignment.End: return LayoutOptions.End;
                    default: return LayoutOptions.End;
                }
            }
        }

        public static readonly BindableProperty CaptionFontAttributesProperty = BindableProperty.Create(nameof(CaptionFontAttributes), typeof(FontAttributes), typeof(PictureBox), FontAttributes.None, propertyChanged: null);
        public FontAttributes CaptionFontAttributes
        {
            get { return (FontAttributes)GetValue(CaptionFontAttributesProperty); }
            set { SetValue(CaptionFontAttributesProperty, value); }
        }

        /// <summary>
        /// The default size is computed once, when the type is first initialized, from the
        /// platform's Caption named size for a Label. The default binding mode is TwoWay, unlike
        /// the other properties here.
        /// </summary>
        public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(nameof(CaptionFontSize), typeof(double), typeof(PictureBox), Device.GetNamedSize(NamedSize.Caption, typeof(Label)), defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
        /// <summary>
        /// Lets XAML give a named size, such as "Small", in place of a number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double CaptionFontSize
        {
            get { return (double)GetValue(CaptionFontSizeProperty); }
            set { SetValue(CaptionFontSizeProperty, value); }
        }

        /// <summary>
        /// Held as a plain string with a null default, not as a Xamarin.Forms ImageSource object.
        /// This is the value that Value and SetValue read and write.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(PictureBox), null, propertyChanged: null);
        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        #endregion
        /// <summary>
        /// An overload with one argument, separate from BindableObject.SetValue(BindableProperty,
        /// object). Any object is stored through ToString, and null stays null.
        /// </summary>
        public void SetValue(object value)
        {
            ImageSource = value?.ToString();
        }
        public void Validate(bool invokeEvent = true)
        {
        }
        /// <summary>
        /// Shows HelpText as a popup tied to the element that was tapped.
        /// </summary>
        private void Info_Click(object sender, EventArgs e)
        {
            // With no help text, no popup is shown at all, so an empty bubble never appears.
            if (string.IsNullOrEmpty(HelpText))
                return;

            // A padded wrapper, so the label's text does not touch the popup's edges.
            var content = new ContentView()
            {
                Padding = new Thickness(4)
            };
            // The label is centered both ways. Its font size and dark text color come from
            // Constants.Current when the tap happens, so it uses the current theme values.
            content.Content = new ctrls.SPMLabel()
            {
                Text = HelpText,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Constants.Current.FontSize_Normal,
                TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorDark)
            };

            // The sender is used as the anchor when it is a View. Otherwise the cast gives null,
            // and ShowPopup receives null as the anchor.
            Tools.Popup.ShowPopup(content, sender as Xamarin.Forms.View, Syncfusion.XForms.PopupLayout.RelativePosition.AlignBottom, null, false);
        }
    }
}
