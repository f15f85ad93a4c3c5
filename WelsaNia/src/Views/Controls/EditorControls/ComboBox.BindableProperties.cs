/*
 * Declares the bindable properties of the ComboBox editor control, so that pages and XAML can bind
 * its name, visibility, enabled, busy and read-only state, caption and icon styling, placeholder,
 * font sizes, validation messages, data source, display and value members, and selected item. Each
 * property pairs a static BindableProperty registered against ComboBox with a public property of
 * the same name and type. Nineteen registrations bind one-way from source to control. The data
 * source, member names, selected item and three font sizes default to two-way, so values set on
 * the control flow back to the bound source. These registrations attach change callbacks only to
 * visibility, caption alignment and the selected item, and a shared item template formats
 * validation messages as bullet lines.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using WelsaNia.Controls;
using WelsaNia.Resources;
using WelsaNia.Fonts;
using WelsaNia.Locales;

namespace WelsaNia.Views.Controls.EditorControls
{
	public partial class ComboBox : StackLayout, IEditorControl
	{
		/// <summary>
		/// Registered under the name produced by nameof(Name), so renaming the property also
		/// renames the key that bindings and change notifications use; the default is null, so the
		/// control has no name until one is bound or set.
		/// </summary>
		public static readonly BindableProperty NameProperty = BindableProperty.Create(propertyName: nameof(Name),
																					   returnType: typeof(string),
																					   declaringType: typeof(ComboBox),
																					   defaultValue: null,
																					   defaultBindingMode: BindingMode.OneWay);
		/// <summary>
		/// Counterpart of NameProperty. Because its default mode is one-way, a value given to the
		/// control never travels back to a bound source.
		/// </summary>
		public string Name { get; set; }

        /// <summary>
        /// Determines if control appears on the form
        /// </summary>
        public static readonly BindableProperty VisibleProperty = BindableProperty.Create(propertyName: nameof(Visible),
																						  returnType: typeof(bool),
																						  declaringType: typeof(ComboBox),
																						  defaultValue: true,
																						  defaultBindingMode: BindingMode.OneWay,
																						  propertyChanged: Visible_Changed);

		/// <summary>
		/// Counterpart of VisibleProperty, whose default of true makes the control start visible.
		/// Xamarin.Forms runs Visible_Changed only when the stored bindable value actually changes,
		/// so a fresh control keeping its default, or the same value assigned twice, does not call
		/// it.
		/// </summary>
		public bool Visible { get; set; }


		/// <summary>
		/// Determines if the user can change the value of the control.
		/// </summary>
		public static readonly BindableProperty EnabledProperty = BindableProperty.Create(propertyName: nameof(Enabled),
																						  returnType: typeof(bool),
																						  declaringType: typeof(ComboBox),
																						  defaultValue: true,
																						  defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Counterpart of EnabledProperty, which defaults to true so the control accepts input
		/// unless a binding or caller turns it off; no change callback is registered for it here.
		/// </summary>
		public bool Enabled { get; set; }


		/// <summary>
		/// Determines if the control is busy, to display an activity indicator
		/// </summary>
		public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(propertyName: nameof(IsBusy),
																						  returnType: typeof(bool),
																						  declaringType: typeof(ComboBox),
																						  defaultValue: false,
																						  defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Counterpart of IsBusyProperty, false by default, so no busy state is assumed until the
		/// source sets it; it has no change callback in its registration.
		/// </summary>
		public bool IsBusy { get; set; }


		/// <summary>
		/// Determines if the control is for viewing only.
		/// </summary>
		public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(propertyName: nameof(ReadOnly),
																						  returnType: typeof(bool),
																						  declaringType: typeof(ComboBox),
																						  defaultValue: false,
																						  defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Counterpart of ReadOnlyProperty, false by default. It is registered separately from
		/// Enabled, with its own default, so the two flags can hold any combination, such as
		/// enabled and read-only at once.
		/// </summary>
		public bool ReadOnly { get; set; }

        /// <summary>
        /// The name of the control
        /// </summary>
        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(propertyName: nameof(Caption),
                                                                                          returnType: typeof(string),
                                                                                          declaringType: typeof(ComboBox),
                                                                                          defaultValue: null,
                                                                                          defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Counterpart of CaptionProperty, which defaults to null, so a control with no caption
        /// bound starts with no caption text.
        /// </summary>
        public string Caption { get; set; }


        /// <summary>
        /// Text that appears in a popup when pressing the Help Icon
        /// </summary>
        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(propertyName: nameof(HelpText),
                                                                                            returnType: typeof(string),
                                                                                            declaringType: typeof(ComboBox),
                                                                                            defaultValue: null,
                                                                                            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Counterpart of HelpTextProperty, null by default; like the other text properties it
        /// binds one-way only.
        /// </summary>
        public string HelpText { get; set; }
        

        /// <summary>
        /// Determines if the control a value assigned before leaving the form.
        /// </summary>
        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(propertyName: nameof(Required),
																						   returnType: typeof(bool),
																						   declaringType: typeof(ComboBox),
																						   defaultValue: false,
																						   defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Counterpart of RequiredProperty, false by default. Its registration holds only the flag
		/// and attaches no callback or validation of its own.
		/// </summary>
		public bool Required { get; set; }

        /// <summary>
        /// Validation Errors 
        /// </summary>
        public static readonly BindableProperty ValidationErrorsProperty = BindableProperty.Create(propertyName: "ValidationErrors",
                                                                                                    returnType: typeof(IEnumerable<string>),
                                                                                                    declaringType: typeof(ComboBox),
                                                                                                    defaultValue: null,
                                                                                                    defaultBindingMode: BindingMode.OneWay
                                                                                                    );

        /// <summary>
        /// ValidationErrorsProperty is registered with the string literal "ValidationErrors" rather
        /// than nameof, so that literal has to be kept equal to this property's name by hand if
        /// either is renamed. The default is null, not an empty sequence, so code reading it has to
        /// treat null as having no errors.
        /// </summary>
        public IEnumerable<string> ValidationErrors { get; set; }


        /// <summary>
        /// Validation Warnings
        /// </summary>
        public static readonly BindableProperty ValidationWarningsProperty = BindableProperty.Create(propertyName: "ValidationWarnings",
                                                                                                    returnType: typeof(IEnumerable<string>),
                                                                                                    declaringType: typeof(ComboBox),
                                                                                                    defaultValue: null,
                                                                                                    defaultBindingMode: BindingMode.OneWay
                                                                                                    );

        /// <summary>
        /// Like the errors property, ValidationWarningsProperty uses a hand-written literal that
        /// must match this name, and it defaults to null rather than an empty sequence.
        /// </summary>
        public IEnumerable<string> ValidationWarnings { get; set; }

        /// <summary>
        /// The Color of the Value Text
        /// </summary>
        public static readonly BindableProperty ControlColorProperty = BindableProperty.Create(propertyName: nameof(ControlColor),
                                                                                                returnType: typeof(Color),
                                                                                                declaringType: typeof(ComboBox),
                                                                                                defaultValue: Color.Transparent,
                                                                                                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Counterpart of ControlColorProperty, which defaults to Color.Transparent, so the value
        /// text colour stays invisible-neutral until a colour is bound or set.
        /// </summary>
        public Color ControlColor { get; set; }


        /// <summary>
        /// The Color of the Border for the Control
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(propertyName: nameof(BorderColor),
                                                                                                returnType: typeof(Color),
                                                                                                declaringType: typeof(ComboBox),
                                                                                                defaultValue: Color.Transparent,
                                                                                                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Counterpart of BorderColorProperty, also defaulting to Color.Transparent, so no border
        /// colour shows until one is supplied.
        /// </summary>
        public Color BorderColor { get; set; }


        /// <summary>
        /// The Color of the Name for the Control
        /// </summary>
        public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create(propertyName: nameof(CaptionColor),
                                                                                                returnType: typeof(Color),
                                                                                                declaringType: typeof(ComboBox),
                                                                                                defaultValue: default(Color),
                                                                                                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// CaptionColorProperty defaults to default(Color) rather than Transparent, the default
        /// that the two colours above use.
        /// </summary>
        public Color CaptionColor { get; set; }


        /// <summary>
        /// Caption Alignment
        /// </summary>
        public static readonly BindableProperty CaptionAlignmentProperty = BindableProperty.Create(propertyName: nameof(CaptionAlignment),
                                                                                                returnType: typeof(TextAlignment),
                                                                                                declaringType: typeof(ComboBox),
                                                                                                defaultValue: TextAlignment.Start,
                                                                                                defaultBindingMode: BindingMode.OneWay,
                                                                                                propertyChanged: CaptionAlignment_PropertyChanged);

        /// <summary>
        /// Counterpart of CaptionAlignmentProperty, which starts at TextAlignment.Start.
        /// CaptionAlignment_PropertyChanged runs only when the stored alignment actually changes,
        /// so keeping Start, or setting Start on a fresh control, does not invoke it.
        /// </summary>
        public TextAlignment CaptionAlignment { get; set; }




        /// <summary>
        /// Caption Font Attributes
        /// </summary>
        public static readonly BindableProperty CaptionFontAttributesProperty = BindableProperty.Create(propertyName: nameof(CaptionFontAttributes),
                                                                                                returnType: typeof(FontAttributes),
                                                                                                declaringType: typeof(ComboBox),
                                                                                                defaultValue: FontAttributes.None,
                                                                                                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Counterpart of CaptionFontAttributesProperty, which defaults to FontAttributes.None,
        /// meaning neither bold nor italic.
        /// </summary>
        public FontAttributes CaptionFontAttributes { get; set; }

        /// <summary>
        /// Caption Font Size
        /// </summary>
        public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(propertyName: nameof(CaptionFontSize),
                                                                                                returnType: typeof(double),
                                                                                                declaringType: typeof(ComboBox),
                                                                                                defaultValue: Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                                                                                                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The default for CaptionFontSizeProperty comes from
        /// Device.GetNamedSize(NamedSize.Caption, typeof(Label)). It is evaluated once, when
        /// ComboBox's static fields are initialised, and is then shared by every instance. Unlike
        /// the other caption settings, it binds two-way.
        /// </summary>
        public double CaptionFontSize { get; set; }

		/// <summary>
		/// The Value or Values of the Selected Item
		/// </summary>
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(propertyName: nameof(SelectedItem),
                                                                                                returnType: typeof(object),
																								declaringType: typeof(ComboBox),
																								defaultValue: null,
																								defaultBindingMode: BindingMode.TwoWay,
                                                                                                propertyChanged: SelectedItem_PropertyChanged);
		/// <summary>
		/// SelectedItemProperty is typed as object, so it accepts any value, including null, which
		/// is also its default. Its two-way mode pushes a selection made on the control back to the
		/// bound source. SelectedItem_PropertyChanged fires only when the stored value changes, so
		/// reselecting the same object does not fire it, while clearing to null after a selection
		/// does.
		/// </summary>
		public object SelectedItem { get; set; }


		/// <summary>
		/// The Display Member of the List
		/// </summary>
		public static readonly BindableProperty DisplayMemberProperty = BindableProperty.Create(propertyName: nameof(DisplayMember),
                                                                                                returnType: typeof(string),
                                                                                                declaringType: typeof(ComboBox),
																								defaultValue: null,
																			                    defaultBindingMode: BindingMode.TwoWay);
		/// <summary>
		/// Counterpart of DisplayMemberProperty, a string that defaults to null and binds two-way,
		/// so a value assigned on the control is written back to the source.
		/// </summary>
		public string DisplayMember { get; set; }


		/// <summary>
		/// The Value Member of the List
		/// </summary>
		public static readonly BindableProperty ValueMemberProperty = BindableProperty.Create(propertyName: nameof(ValueMember),
                                                                                                returnType: typeof(string),
                                                                                                declaringType: typeof(ComboBox),
																								defaultValue: null,
																								defaultBindingMode: BindingMode.TwoWay);
		/// <summary>
		/// Counterpart of ValueMemberProperty, which mirrors DisplayMember: string type, null
		/// default and two-way binding.
		/// </summary>
		public string ValueMember { get; set; }


		/// <summary>
		/// The choices that can be chosen
		/// </summary>
		public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(propertyName: nameof(DataSource),
                                                                                             returnType: typeof(object),
                                                                                             declaringType: typeof(ComboBox),
                                                                                             defaultValue: null,
                                                                                             defaultBindingMode: BindingMode.TwoWay);
		/// <summary>
		/// DataSourceProperty is typed as object, so the registration accepts any value and does
		/// not restrict it to collections; it defaults to null and binds two-way.
		/// </summary>
		public object DataSource { get; set; }

        /// <summary>
        /// The Icon to Display in the Name Label
        /// </summary>
        public static readonly BindableProperty IconProperty = BindableProperty.Create(propertyName: nameof(Icon),
                                                                                        returnType: typeof(IconFontCode),
                                                                                        declaringType: typeof(ComboBox),
                                                                                        defaultValue: IconFontCode.None,
                                                                                        defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Counterpart of IconProperty, which defaults to IconFontCode.None and binds one-way.
        /// </summary>
        public IconFontCode Icon { get; set; }

        /// <summary>
        /// The Color of the Icon
        /// </summary>
        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(propertyName: nameof(IconColor),
                                                                                            returnType: typeof(Color),
                                                                                            declaringType: typeof(ComboBox),
                                                                                            defaultValue: default(Color),
                                                                                            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Counterpart of IconColorProperty, which defaults to default(Color), the same default as
        /// the caption and placeholder colours.
        /// </summary>
        public Color IconColor { get; set; }


        /// <summary> 
        /// The Placeholder for the control 
        /// </summary> 
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(propertyName: nameof(Placeholder),
                                                                                                      returnType: typeof(string),
                                                                                                      declaringType: typeof(ComboBox),
                                                                                                      defaultValue: null,
                                                                                                      defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// Counterpart of PlaceholderProperty, which defaults to null so no placeholder text is set
        /// until one is bound.
        /// </summary>
        public string Placeholder { get; set; }


        /// <summary>
        /// Placeholder Color 
        /// </summary>
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(propertyName: nameof(PlaceholderColor),
                                                                                                returnType: typeof(Color),
                                                                                                declaringType: typeof(ComboBox),
                                                                                                defaultValue: default(Color),
                                                                                                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Counterpart of PlaceholderColorProperty, which defaults to default(Color) and binds
        /// one-way.
        /// </summary>
        public Color PlaceholderColor { get; set; }


        /// <summary>
        /// The Font Size for the Value
        /// </summary>
        public static readonly BindableProperty UnSelectedItemFontSizeProperty = BindableProperty.Create(propertyName: nameof(UnSelectedItemFontSize),
                                                                                returnType: typeof(double),
                                                                                declaringType: typeof(ComboBox),
                                                                                defaultValue: Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                                                                                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// UnSelectedItemFontSizeProperty defaults to the platform's small Entry size, from
        /// Device.GetNamedSize(NamedSize.Small, typeof(Entry)), computed once at static
        /// initialisation. It binds two-way.
        /// </summary>
        public double UnSelectedItemFontSize { get; set; }

        /// <summary>
        /// The Font Size for the Value
        /// </summary>
        public static readonly BindableProperty SelectedItemFontSizeProperty = BindableProperty.Create(propertyName: nameof(SelectedItemFontSize),
                                                                                returnType: typeof(double),
                                                                                declaringType: typeof(ComboBox),
                                                                                defaultValue: Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                                                                                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// SelectedItemFontSizeProperty gets exactly the same default expression as the unselected
        /// size, so the two sizes are equal until one of them is bound or set.
        /// </summary>
        public double SelectedItemFontSize { get; set; }

        /// <summary>
        /// Item template showing each validation message as a bullet line
        /// </summary>
        private static readonly DataTemplate WarningItemTemplate = new DataTemplate(() =>
        {
            // DataTemplate runs this lambda each time it creates content, so every item gets its
            // own label, while the template object is static and shared by all ComboBox instances.
            var label = new SPMLabel();
            // The path "." binds to the item itself, here each message string, and the format
            // string puts a bullet in front of it: a message of Value required is shown as • Value
            // required.
            label.SetBinding(SPMLabel.TextProperty, new Binding(".", stringFormat: "• {0}"));
            // SetDynamicResource looks up the WarningColor resource key and keeps following it, so
            // a later change to that resource also recolours labels already created.
            label.SetDynamicResource(Label.TextColorProperty, "WarningColor");
            // Unlike the static font-size defaults above, this micro size is fetched again for
            // every label the template creates.
            label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            // The returned label is the whole visual content for one message item.
            return label;
        });
	}
}
