/*
 * Edits one date held as the string property Text, which is also the value read back through Value
 * and SetValue. Each change to Text runs Text_Changed, which rewrites the string into the current
 * culture's short date format, or null if it does not parse. The isFormattingText flag stops that
 * rewrite from re-entering itself. Tapping the field seeds PickerDate from Text and opens the
 * picker; Select copies the date back into Text, closes the picker and calls Validate. Validate
 * clears old messages, applies the Required check and then raises Validating.
 */
using System;
using System.Collections.Generic;
using WelsaNia.Controls;
using WelsaNia.Fonts;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Tools;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatePicker : StackLayout, IEditorControl
    {
        /// <summary>
        /// Raised at the end of Validate with the current Value, a boxed DateTime or null, but only
        /// when the Required check passed and invokeEvent is true.
        /// </summary>
        public event Validating_EventHandler Validating;

        /// <summary>
        /// While true, any Validate call only clears the messages and returns; SetValue sets it
        /// around its assignment to Text.
        /// </summary>
        bool suspendValidate;

        #region Properties
        /// <summary>
        /// Computed from Text and has no bindable property of its own, so Text_Changed raises its
        /// change notification by hand.
        /// </summary>
        public bool ClearButtonVisible => !string.IsNullOrEmpty(Text);

        public static readonly BindableProperty NameProperty = BindableProperty.Create(propertyName: "Name", returnType: typeof(string), declaringType: typeof(DatePicker), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: null);
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly BindableProperty VisibleProperty = BindableProperty.Create(propertyName: "Visible", returnType: typeof(bool), declaringType: typeof(DatePicker), defaultValue: true, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: Visible_Changed);
        /// <summary>
        /// Mirrors Visible into the base IsVisible. Validate also reads Visible, so a hidden
        /// required field is not reported as missing.
        /// </summary>
        static void Visible_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable != null)
            {
                var control = bindable as DatePicker;
                if (control != null)
                {
                    control.IsVisible = (bool)newValue;
                }
            }
        }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        public static readonly BindableProperty EnabledProperty = BindableProperty.Create(propertyName: "Enabled", returnType: typeof(bool), declaringType: typeof(DatePicker), defaultValue: true, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: null);
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(propertyName: "IsBusy", returnType: typeof(bool), declaringType: typeof(DatePicker), defaultValue: false, defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: null);
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(propertyName: "ReadOnly", returnType: typeof(bool), declaringType: typeof(DatePicker), defaultValue: false, defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: null);
        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }

        /// <summary>
        /// Parses Text with DateTime.TryParse in the current culture. Null, empty or unparseable
        /// text yields null, which is what the Required check in Validate and the seed choice in
        /// Combobox_Click test for.
        /// </summary>
        public object Value
        {
            get
            {
                if (DateTime.TryParse(Text, out var dateTime))
                {
                    return dateTime;
                }
                else
                {
                    return null;
                }
            }
        }

        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(propertyName: "Caption", returnType: typeof(string), declaringType: typeof(DatePicker), defaultValue: null, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: null);
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(propertyName: "HelpText", returnType: typeof(string), declaringType: typeof(DatePicker), defaultValue: null, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: null);
        public string HelpText
        {
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }

        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(propertyName: "Required", returnType: typeof(bool), declaringType: typeof(DatePicker), defaultValue: false, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: null);
        public bool Required
        {
            get { return (bool)GetValue(RequiredProperty); }
            set { SetValue(RequiredProperty, value); }
        }

        public static readonly BindableProperty ValidationErrorsProperty = BindableProperty.Create(propertyName: nameof(ValidationErrors), returnType: typeof(IEnumerable<string>), declaringType: typeof(DatePicker), defaultValue: null, defaultBindingMode: BindingMode.OneWay, null, null);
        public IEnumerable<string> ValidationErrors
        {
            get { return (IEnumerable<string>)GetValue(ValidationErrorsProperty); }
            set { SetValue(ValidationErrorsProperty, value); }
        }

        public static readonly BindableProperty ValidationWarningsProperty = BindableProperty.Create(nameof(ValidationWarnings), typeof(IEnumerable<string>), typeof(DatePicker), null);
        public IEnumerable<string> ValidationWarnings
        {
            get { return (IEnumerable<string>)GetValue(ValidationWarningsProperty); }
            set { SetValue(ValidationWarningsProperty, value); }
        }

        public static readonly BindableProperty ControlColorProperty = BindableProperty.Create(nameof(ControlColor), typeof(Color), typeof(DatePicker), Color.Accent, BindingMode.OneWay);
        public Color ControlColor
        {
            get { return (Color)GetValue(ControlColorProperty); }
            set { SetValue(ControlColorProperty, value); }
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(DatePicker), Color.Accent, BindingMode.OneWay);
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create(propertyName: "CaptionColor", returnType: typeof(Color), declaringType: typeof(DatePicker), defaultValue: Color.Default, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: null);
        public Color CaptionColor
        {
            get { return (Color)GetValue(CaptionColorProperty); }
            set { SetValue(CaptionColorProperty, value); }
        }

        public static readonly BindableProperty CaptionAlignmentProperty = BindableProperty.Create(propertyName: "CaptionAlignment", returnType: typeof(TextAlignment), declaringType: typeof(DatePicker), defaultValue: TextAlignment.Start, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: CaptionAlignment_PropertyChanged);
        /// <summary>
        /// CaptionHorizontalOption is derived from CaptionAlignment, so its change must be
        /// announced here for bindings on it to refresh.
        /// </summary>
        static void CaptionAlignment_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as DatePicker;
            if (control != null)
            {
                control.OnPropertyChanged(nameof(CaptionHorizontalOption));
            }
        }
        public TextAlignment CaptionAlignment
        {
            get { return (TextAlignment)GetValue(CaptionAlignmentProperty); }
            set { SetValue(CaptionAlignmentProperty, value); }
        }
        /// <summary>
        /// Maps the caption's text alignment onto layout options: Start to Start, Center to Center,
        /// End to End. Any value outside those three falls back to End.
        /// </summary>
        public LayoutOptions CaptionHorizontalOption
        {
            get
            {
                switch (CaptionAlignment)
                {
                    case TextAlignment.Start:
                        return LayoutOptions.Start;
                    case TextAlignment.Center:
                        return LayoutOptions.Center;
                    case TextAlignment.End:
                        return LayoutOptions.End;
                    default:
                        return LayoutOptions.End;
                }
            }
        }

        public static readonly BindableProperty CaptionFontAttributesProperty = BindableProperty.Create(propertyName: nameof(CaptionFontAttributes), returnType: typeof(FontAttributes), declaringType: typeof(DatePicker), defaultValue: FontAttributes.Bold, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: null);
        public FontAttributes CaptionFontAttributes
        {
            get { return (FontAttributes)GetValue(CaptionFontAttributesProperty); }
            set { SetValue(CaptionFontAttributesProperty, value); }
        }

        public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(nameof(CaptionFontSize), typeof(double), typeof(DatePicker), Constants.Current.FontSize_Small, BindingMode.OneWay);
        /// <summary>
        /// The converter lets XAML give this size by name as well as by number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double CaptionFontSize
        {
            get { return (double)GetValue(CaptionFontSizeProperty); }
            set { SetValue(CaptionFontSizeProperty, value); }
        }

        /// <summary>
        /// Recomputed on every read as the display width minus 40, with no change notification, so
        /// bindings see the width from when they last read it.
        /// </summary>
        public double PickerWidth
        {
            get { return DeviceDisplayInfo.Current.Width - 40; }
        }

        public static readonly BindableProperty IsPickerOpenProperty = BindableProperty.Create(propertyName: nameof(IsPickerOpen), returnType: typeof(bool), declaringType: typeof(DatePicker), defaultValue: false, defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: null);
        public bool IsPickerOpen
        {
            get { return (bool)GetValue(IsPickerOpenProperty); }
            set { SetValue(IsPickerOpenProperty, value); }
        }

        /// <summary>
        /// This default is evaluated once, when the type is first initialized. Combobox_Click
        /// overwrites PickerDate before each opening, so the picker does not rely on it.
        /// </summary>
        public static readonly BindableProperty PickerDateProperty = BindableProperty.Create(propertyName: nameof(PickerDate), returnType: typeof(DateTime), declaringType: typeof(DatePicker), defaultValue: DateTime.Today, defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: null);
        public DateTime PickerDate
        {
            get { return (DateTime)GetValue(PickerDateProperty); }
            set { SetValue(PickerDateProperty, value); }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(propertyName: "Text", returnType: typeof(string), declaringType: typeof(DatePicker), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: Text_Changed);
        /// <summary>
        /// Runs after every change to Text, whether set by code or through the two-way binding. The
        /// nested change that FormatDate makes returns early at the isFormattingText check. So the
        /// two notifications below fire once per outside change, after Text has reached its final,
        /// normalized value.
        /// </summary>
        static void Text_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable != null)
            {
                var control = bindable as DatePicker;
                if (control != null)
                {
                    if (control.isFormattingText)
                        return;

                    control.FormatDate();

                    control.OnPropertyChanged(nameof(ClearButtonVisible));
                    control.OnPropertyChanged(nameof(Value));
                }
            }
        }

        /// <summary>
        /// Re-entry guard for FormatDate: without it, the Text assignment inside FormatDate would
        /// call Text_Changed, which would call FormatDate again.
        /// </summary>
        bool isFormattingText;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(IconFontCode), typeof(DatePicker), default(IconFontCode), BindingMode.OneWay);
        public IconFontCode Icon
        {
            get { return (IconFontCode)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(propertyName: nameof(IconColor), returnType: typeof(Color), declaringType: typeof(DatePicker), defaultValue: Color.Default, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: null);
        public Color IconColor
        {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(DatePicker), null, BindingMode.OneWay);
        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(propertyName: nameof(PlaceholderColor), returnType: typeof(Color), declaringType: typeof(DatePicker), defaultValue: Color.Default, defaultBindingMode: BindingMode.OneTime, validateValue: null, propertyChanged: null);
        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }
        #endregion



        #region Methods
        /// <summary>
        /// InitializeComponent runs first so the XAML is built. The dynamic resources then replace
        /// the declared color defaults, and they follow later changes to those resource keys.
        /// </summary>
        public DatePicker()
        {
            InitializeComponent();
            
            SetDynamicResource(CaptionColorProperty, "TextColorDark");
            SetDynamicResource(IconColorProperty, "PlaceholderColor");
            SetDynamicResource(PlaceholderColorProperty, "PlaceholderColor");
        }

        /// <summary>
        /// Stores the value's ToString() result in Text, and null stays null. Text_Changed then
        /// reformats it, so a DateTime comes back as a short date, and text that does not parse
        /// becomes null.
        /// </summary>
        public void SetValue(object value)
        {
            // Any Validate triggered while Text is being assigned only clears messages instead of
            // reporting on a value that was set from code.
            suspendValidate = true;
            Text = value?.ToString();
            suspendValidate = false;
        }

        /// <summary>
        /// Old errors and warnings are cleared before the suspend check, so even a suppressed call
        /// leaves no stale messages. A required, visible field with no parseable date gets one
        /// error and returns before Validating is raised. Handlers therefore only see values that
        /// passed the Required check.
        /// </summary>
        public void Validate(bool invokeEvent = true)
        {
            ValidationErrors = null;
            ValidationWarnings = null;

            if (suspendValidate)
                return;

            if (Required && Visible && Value == null)
            {
                ValidationErrors = new List<string>
                {
                    StringLocator.Current.T("Andere.Validierung.AngabeErforderlich")
                };
                return;
            }

            if (invokeEvent)
                Validating?.Invoke(this, Value);
        }
        #endregion



        #region Eventhandler
        /// <summary>
        /// Normalizes Text: parseable text is replaced by DateTime.ToShortDateString in the current
        /// culture, which drops any time of day. Anything else becomes null. Text == null is
        /// checked first, though TryParse would also fail on it.
        /// </summary>
        private void FormatDate()
        {
            // Set before the assignments so the resulting Text_Changed call returns at once.
            // Cleared afterwards so later outside changes are formatted again.
            isFormattingText = true;

            if (Text != null && DateTime.TryParse(Text, out var dateTime))
            {
                // If the formatted string equals the current Text, the bindable property does not
                // change and Text_Changed is not raised again.
                Text = dateTime.ToShortDateString();
            }
            else
            {
                Text = null;
            }

            isFormattingText = false;
        }

        /// <summary>
        /// Seeds the picker before opening it. Value == null means Text did not parse, so the
        /// current time is used. Otherwise Value being non-null guarantees that DateTime.Parse on
        /// the same text succeeds, because both use the current culture.
        /// </summary>
        private void Combobox_Click(object sender, EventArgs e)
        {
            // DateTime.Now carries a time of day, but Picker_Select_Click keeps only the short
            // date.
            PickerDate = Value == null ? DateTime.Now : DateTime.Parse(Text);
            IsPickerOpen = true;
        }

        /// <summary>
        /// Setting Text to null makes ClearButtonVisible false and Value null through Text_Changed.
        /// Validate then reports the empty field if Required is set.
        /// </summary>
        private void Clear_Clicked(object sender, EventArgs e)
        {
            Text = null;
            Validate();
        }

        /// <summary>
        /// Closes without touching Text. Whatever date was chosen in the picker is discarded,
        /// because the next opening reseeds PickerDate from Text.
        /// </summary>
        private void Picker_Cancel_Click(object sender, EventArgs e)
        {
            IsPickerOpen = false;
        }

        /// <summary>
        /// Writes the chosen date as a short date string. Text_Changed reparses it in the same
        /// culture, so FormatDate normally produces the same string and raises no second change.
        /// The picker is closed before Validate runs, so validation messages appear with the picker
        /// already gone.
        /// </summary>
        private void Picker_Select_Click(object sender, EventArgs e)
        {
            Text = PickerDate.ToShortDateString();
            IsPickerOpen = false;
            Validate();
        }

        /// <summary>
        /// Does nothing when there is no help text. Otherwise it shows HelpText in a small padded
        /// popup anchored below the tapped view.
        /// </summary>
        private void Info_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(HelpText))
                return;

            var content = new ContentView
            {
                Padding = new Thickness(4)
            };

            // The label is centered in both directions, and its color and size come from shared
            // constants, not dynamic resources.
            content.Content = new SPMLabel
            {
                Text = HelpText,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(Constants.Current.TextColorDark),
                FontSize = Constants.Current.FontSize_Normal,
            };

            // "sender as View" passes null when the sender is not a View. The popup is positioned
            // with RelativePosition.AlignBottom against that view.
            Tools.Popup.ShowPopup(content, sender as View, RelativePosition.AlignBottom);
        }
        #endregion
    }
}
