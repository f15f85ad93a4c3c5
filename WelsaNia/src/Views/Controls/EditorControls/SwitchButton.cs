/*
 * Builds a captioned switch as a StackLayout: a horizontal row holding the caption label and the
 * Switch, then the warning and error message lists, each drawn from its own bindable property.
 * Caption, colour and font settings reach the inner controls through bindings whose source is the
 * control itself, while IsToggled, Enabled, ReadOnly and Visible pass their values on through
 * property-changed callbacks. IsToggled and the inner Switch mirror each other. A change in code
 * flows down to the Switch, and a user toggle flows back up, validates and raises Validating.
 * Validate refills the message lists that the layout shows.
 */
using System.Collections.Generic;
using WelsaNia.Locales;
using WelsaNia.Resources;
using Xamarin.Forms;

namespace WelsaNia.Views.Controls.EditorControls
{
    /// <summary>
    /// A yes/no field: the caption beside a switch, its validation messages below. Value is
    /// IsToggled. A toggle by the user validates and raises Validating; a change through IsToggled
    /// or SetValue raises nothing.
    /// </summary>
    public class SwitchButton : StackLayout, IEditorControl
    {
        private readonly Label captionLabel;
        private readonly Switch toggleSwitch;

        public SwitchButton()
        {
            captionLabel = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
            captionLabel.SetBinding(Label.TextProperty, new Binding(nameof(Caption), source: this));
            captionLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(CaptionColor), source: this));
            captionLabel.SetBinding(Label.FontSizeProperty, new Binding(nameof(CaptionFontSize), source: this));
            captionLabel.SetBinding(Label.FontAttributesProperty, new Binding(nameof(CaptionFontAttributes), source: this));
            captionLabel.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding(nameof(CaptionAlignment), source: this));

            toggleSwitch = new Switch { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End };
            // The key is the member name of Constants.PrimaryColor, so the on-colour follows the
            // theme resource of that name and changes whenever that resource changes.
            toggleSwitch.SetDynamicResource(Switch.OnColorProperty, nameof(Constants.PrimaryColor));
            toggleSwitch.Toggled += Switch_Toggled;

            // Only this row takes ControlColor, so the message lists below it are not coloured by
            // it; with zero padding and a spacing of 10, the caption and the switch sit in one
            // line.
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0), Spacing = 10 };
            row.SetBinding(BackgroundColorProperty, new Binding(nameof(ControlColor), source: this));
            row.Children.Add(captionLabel);
            row.Children.Add(toggleSwitch);
            Children.Add(row);
            // Warnings are added before errors, so a control that shows both lists them in that
            // order; the second argument is a resource key for the text colour, not a colour
            // value.
            Children.Add(Messages(nameof(ValidationWarnings), "Warning"));
            Children.Add(Messages(nameof(ValidationErrors), "Error"));

            // Gives the caption the theme's dark text colour instead of the property's
            // default(Color), which would leave the label at the platform default.
            this.SetDynamicResource(CaptionColorProperty, nameof(Constants.TextColorDark));
        }

        /// <summary>
        /// Raised only by Validate with invokeEvent true, after the required check passes, with the
        /// control as sender and the boxed IsToggled as the value.
        /// </summary>
        public event Validating_EventHandler Validating;

        // The messages below the switch, one bold line each in the theme's colour, as the other
        // editors show them.
        private StackLayout Messages(string property, string color)
        {
            var messages = new StackLayout { Padding = new Thickness(0), Spacing = 2 };
            messages.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(property, source: this));
            BindableLayout.SetItemTemplate(messages, new DataTemplate(() =>
            {
                var label = new Label { FontAttributes = FontAttributes.Bold, FontSize = Constants.Current.FontSize_Micro };
                // The items are plain strings, so the path "." binds each label to the message
                // itself.
                label.SetBinding(Label.TextProperty, ".");
                label.SetDynamicResource(Label.TextColorProperty, color);
                return label;
            }));
            return messages;
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // Only the user's toggle differs from IsToggled here; a change made through IsToggled
            // has already been stored.
            if (e.Value == IsToggled)
                return;

            // Storing the user's value runs IsToggledProperty's callback, which sets the inner
            // Switch to the value it already has, so no second Toggled arrives; the TwoWay mode
            // writes the value back to the bound source before Validate runs.
            IsToggled = e.Value;
            Validate();
        }

        /// <summary>
        /// TwoWay by default, so a binding in XAML with no mode still writes the user's toggle back
        /// to its source.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(SwitchButton), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((SwitchButton)bindable).toggleSwitch.IsToggled = (bool)newValue);
        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(SwitchButton), null);
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Visible is kept apart from IsVisible: the callback copies it over, but setting IsVisible
        /// directly leaves Visible, and with it the required check in Validate, unchanged.
        /// </summary>
        public static readonly BindableProperty VisibleProperty = BindableProperty.Create(nameof(Visible), typeof(bool), typeof(SwitchButton), true, propertyChanged: (bindable, oldValue, newValue) => ((SwitchButton)bindable).IsVisible = (bool)newValue);
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        public static readonly BindableProperty EnabledProperty = BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(SwitchButton), true, propertyChanged: (bindable, oldValue, newValue) => ((SwitchButton)bindable).UpdateSwitchEnabled());
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(nameof(ReadOnly), typeof(bool), typeof(SwitchButton), false, propertyChanged: (bindable, oldValue, newValue) => ((SwitchButton)bindable).UpdateSwitchEnabled());
        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }

        private void UpdateSwitchEnabled()
        {
            // The switch takes input only when both allow it: Enabled true with ReadOnly true
            // still gives a disabled switch. The caption label is not affected.
            toggleSwitch.IsEnabled = Enabled && !ReadOnly;
        }

        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SwitchButton), false);
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        /// <summary>
        /// The boxed IsToggled, read-only; callers set the value through SetValue(object) or
        /// IsToggled.
        /// </summary>
        public object Value { get => IsToggled; }

        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(nameof(Caption), typeof(string), typeof(SwitchButton), null);
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(nameof(HelpText), typeof(string), typeof(SwitchButton), null);
        public string HelpText
        {
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }

        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(nameof(Required), typeof(bool), typeof(SwitchButton), false);
        public bool Required
        {
            get { return (bool)GetValue(RequiredProperty); }
            set { SetValue(RequiredProperty, value); }
        }

        public static readonly BindableProperty ValidationErrorsProperty = BindableProperty.Create(nameof(ValidationErrors), typeof(IEnumerable<string>), typeof(SwitchButton), null);
        public IEnumerable<string> ValidationErrors
        {
            get { return (IEnumerable<string>)GetValue(ValidationErrorsProperty); }
            set { SetValue(ValidationErrorsProperty, value); }
        }

        public static readonly BindableProperty ValidationWarningsProperty = BindableProperty.Create(nameof(ValidationWarnings), typeof(IEnumerable<string>), typeof(SwitchButton), null);
        public IEnumerable<string> ValidationWarnings
        {
            get { return (IEnumerable<string>)GetValue(ValidationWarningsProperty); }
            set { SetValue(ValidationWarningsProperty, value); }
        }

        public static readonly BindableProperty ControlColorProperty = BindableProperty.Create(nameof(ControlColor), typeof(Color), typeof(SwitchButton), Color.Transparent);
        public Color ControlColor
        {
            get { return (Color)GetValue(ControlColorProperty); }
            set { SetValue(ControlColorProperty, value); }
        }

        public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create(nameof(CaptionColor), typeof(Color), typeof(SwitchButton), default(Color));
        public Color CaptionColor
        {
            get { return (Color)GetValue(CaptionColorProperty); }
            set { SetValue(CaptionColorProperty, value); }
        }

        public static readonly BindableProperty CaptionAlignmentProperty = BindableProperty.Create(nameof(CaptionAlignment), typeof(TextAlignment), typeof(SwitchButton), TextAlignment.Start);
        public TextAlignment CaptionAlignment
        {
            get { return (TextAlignment)GetValue(CaptionAlignmentProperty); }
            set { SetValue(CaptionAlignmentProperty, value); }
        }

        public static readonly BindableProperty CaptionFontAttributesProperty = BindableProperty.Create(nameof(CaptionFontAttributes), typeof(FontAttributes), typeof(SwitchButton), FontAttributes.None);
        public FontAttributes CaptionFontAttributes
        {
            get { return (FontAttributes)GetValue(CaptionFontAttributesProperty); }
            set { SetValue(CaptionFontAttributesProperty, value); }
        }

        /// <summary>
        /// The default size is looked up once, when the property is created, from the platform's
        /// default Label size.
        /// </summary>
        public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(nameof(CaptionFontSize), typeof(double), typeof(SwitchButton), Device.GetNamedSize(NamedSize.Default, typeof(Label)));
        /// <summary>
        /// Lets XAML give the size by name, such as Small or Large, as it can for a Label.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double CaptionFontSize
        {
            get { return (double)GetValue(CaptionFontSizeProperty); }
            set { SetValue(CaptionFontSizeProperty, value); }
        }

        /// <summary>
        /// Takes a bool, or its text ("True"/"False", as a form field holds it) or "1"/"0";
        /// anything else, null included, gives false.
        /// </summary>
        public void SetValue(object value)
        {
            // Worked cases: the string "true" parses because bool.TryParse ignores case; the int 1
            // becomes "1" and gives true; "yes" fails both tests and gives false; null becomes the
            // empty string and gives false.
            IsToggled = value is bool b ? b : bool.TryParse($"{value}", out var parsed) ? parsed : $"{value}" == "1";
        }

        /// <summary>
        /// A required, visible switch must be on. Pass false to validate without raising
        /// Validating.
        /// </summary>
        public void Validate(bool invokeEvent = true)
        {
            // Both lists are cleared first so that old messages disappear; warnings are never
            // filled here, so after any Validate call they stay null.
            ValidationErrors = null;
            ValidationWarnings = null;

            // A switch hidden through Visible is never required; a switch that is required,
            // visible and off gets one localized error and returns before Validating is raised.
            if (Required && Visible && !IsToggled)
            {
                ValidationErrors = new List<string>() { StringLocator.Current.T("Andere.Validierung.AngabeErforderlich") };
                return;
            }

            if (invokeEvent)
            {
                Validating?.Invoke(this, Value);
            }
        }
    }
}
