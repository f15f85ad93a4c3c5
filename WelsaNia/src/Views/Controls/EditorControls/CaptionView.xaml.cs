/*
 * Shows a caption, and on tap its help text in a popup, as a StackLayout that implements
 * IEditorControl. Styling comes from bindable properties, two of which have change callbacks:
 * Visible copies into IsVisible, and CaptionAlignment re-announces the derived
 * CaptionHorizontalOption. The constructor loads the XAML first and then ties CaptionColor to a
 * dynamic resource. The editor members hold plain state: Value only returns what the one-argument
 * SetValue last stored, and Validate has no body.
 */
using WelsaNia.Tools;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptionView : StackLayout, IEditorControl
    {
        #region Bindable Properties

        public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name),
            typeof(string),
            typeof(CaptionView),
            null);

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        /// <summary>
        /// Defaults to true, so the view starts shown unless Visible is set to false.
        /// </summary>
        public static readonly BindableProperty VisibleProperty = BindableProperty.Create(nameof(Visible),
            typeof(bool),
            typeof(CaptionView),
            true,
            propertyChanged: Visible_Changed);

        /// <summary>
        /// Runs after Visible changes and copies the new value into IsVisible. The null and type
        /// checks make it do nothing for any other bindable. The copy is one-way, so setting
        /// IsVisible directly leaves Visible unchanged.
        /// </summary>
        static void Visible_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable != null)
            {
                var control = bindable as CaptionView;
                if (control != null)
                    control.IsVisible = (bool)newValue;
            }
        }

        public bool Visible
        {
            get => (bool)GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }

        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(nameof(Caption),
            typeof(string),
            typeof(CaptionView),
            null);

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(nameof(HelpText),
            typeof(string),
            typeof(CaptionView),
            null);

        public string HelpText
        {
            get => (string)GetValue(HelpTextProperty);
            set => SetValue(HelpTextProperty, value);
        }

        public static readonly BindableProperty ControlColorProperty = BindableProperty.Create(nameof(ControlColor),
            typeof(Color),
            typeof(CaptionView),
            Color.Transparent);

        public Color ControlColor
        {
            get => (Color)GetValue(ControlColorProperty);
            set => SetValue(ControlColorProperty, value);
        }

        public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create(nameof(CaptionColor),
            typeof(Color),
            typeof(CaptionView),
            default(Color));

        public Color CaptionColor
        {
            get => (Color)GetValue(CaptionColorProperty);
            set => SetValue(CaptionColorProperty, value);
        }

        public static readonly BindableProperty CaptionAlignmentProperty = BindableProperty.Create(nameof(CaptionAlignment),
            typeof(TextAlignment),
            typeof(CaptionView),
            TextAlignment.Start,
            propertyChanged: CaptionAlignment_PropertyChanged);

        /// <summary>
        /// CaptionHorizontalOption is computed and has no bindable property of its own, so this
        /// raises PropertyChanged for it by name. Bindings to it then re-read the new alignment.
        /// </summary>
        static void CaptionAlignment_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var v = bindable as CaptionView;
            v?.OnPropertyChanged(nameof(CaptionHorizontalOption));
        }

        public TextAlignment CaptionAlignment
        {
            get => (TextAlignment)GetValue(CaptionAlignmentProperty);
            set => SetValue(CaptionAlignmentProperty, value);
        }

        /// <summary>
        /// Maps CaptionAlignment to layout options: Start gives Start, Center gives Center, and End
        /// or any other value falls through to End. For example, CaptionAlignment = Center yields
        /// LayoutOptions.Center.
        /// </summary>
        public LayoutOptions CaptionHorizontalOption
        {
            get
            {
                switch (this.CaptionAlignment)
                {
                    case TextAlignment.Start:
                        return LayoutOptions.Start;
                    case TextAlignment.Center:
                        return LayoutOptions.Center;
                    default:
                        return LayoutOptions.End;
                }
            }
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor),
            typeof(Color),
            typeof(CaptionView),
            Color.Transparent);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public static readonly BindableProperty CaptionFontAttributesProperty = BindableProperty.Create(nameof(CaptionFontAttributes),
            typeof(FontAttributes),
            typeof(CaptionView),
            FontAttributes.None);

        public FontAttributes CaptionFontAttributes
        {
            get => (FontAttributes)GetValue(CaptionFontAttributesProperty);
            set => SetValue(CaptionFontAttributesProperty, value);
        }

        /// <summary>
        /// The default is the platform's Caption named size for a Label, read once when the type
        /// initializes.
        /// </summary>
        public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(nameof(CaptionFontSize),
            typeof(double),
            typeof(CaptionView),
            (double)Device.GetNamedSize(NamedSize.Caption, typeof(Label)));

        /// <summary>
        /// Lets XAML give the size as a named-size string as well as a number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double CaptionFontSize
        {
            get => (double)GetValue(CaptionFontSizeProperty);
            set => SetValue(CaptionFontSizeProperty, value);
        }

       
        #endregion Bindable_Properties

        #region ""EditorControls.EditorControl"" Memebers
       
        /// <summary>
        /// Plain auto-properties with no change notification; setting Enabled, ReadOnly or IsBusy
        /// does not alter the view in this class.
        /// </summary>
        public bool Enabled { get; set; }
        
        public bool ReadOnly { get; set; }
       
        public bool IsBusy { get; set; }
        
        /// <summary>
        /// Returns the field stored by SetValue(object), which is null until that method is called.
        /// </summary>
        public object Value { get => value; }
        
        public bool Required { get; set; }
       
        public IEnumerable<string> ValidationErrors { get; set; }
        
        public IEnumerable<string> ValidationWarnings { get; set; }

        #endregion


        public CaptionView()
        {
            InitializeComponent();
            // The resource key is the name of the TextColorDark member. CaptionColor therefore
            // follows whatever is stored under that key and updates when it changes. This runs
            // after InitializeComponent has loaded the XAML.
            this.SetDynamicResource(CaptionColorProperty, nameof(WelsaNia.Resources.Constants.TextColorDark));
        }

        public event Validating_EventHandler Validating;
        object value;

        public void Validate(bool invokeEvent = true)
        {
        }

        /// <summary>
        /// This one-argument overload only stores the object returned by Value. The property
        /// setters above call the two-argument BindableObject.SetValue, so this overload does not
        /// affect them.
        /// </summary>
        public void SetValue(object value)
        {
            this.value = value;
        }

        void Info_Click(object sender, EventArgs e)
        {
            // With a null or empty HelpText there is nothing to show, so the tap opens no popup.
            if (string.IsNullOrEmpty(HelpText))
                return;

            // The popup content is a label with 4 units of padding, centered both ways. It uses
            // the current normal font size and dark text color from the shared constants.
            ContentView content = new ContentView
            {
                Padding = 4,
                // The content view which should shown in the popup
                Content = new WelsaNia.Controls.SPMLabel 
                { 
                    Text = HelpText,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment=TextAlignment.Center,
                    FontSize = WelsaNia.Resources.Constants.Current.FontSize_Normal,
                    TextColor=Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorDark)
                }
            };

            // Anchors the popup below the tapped view. If the sender is not a View, the cast
            // yields null and null is passed as the anchor.
            Tools.Popup.ShowPopup(content, sender as View, Syncfusion.XForms.PopupLayout.RelativePosition.AlignBottom);
        }

    }
}
