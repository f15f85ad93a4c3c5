using Newtonsoft.Json.Linq;
using WelsaNia.Controls;
using WelsaNia.Fonts;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.Views.Controls.BaseControls;
using NorbeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Constants = WelsaNia.Resources.Constants;
using ValueType = NorbeRio.DataField.ValueType;
using WelsaNia.Locales;

namespace WelsaNia.Views.Controls.EditorControls
{
	/// <summary>
	/// Implementation eines SPiView TextBox Controls
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TextBox : StackLayout, IEditorControl
	{
		#region Constructor

		/// <summary>
		/// Default Ctor
		/// Setzt die Defaultwerte und Verbindet Event Handler
		/// </summary>
		public TextBox()
		{
			// Default keyboard for CustomKeyboard mode until one is assigned.
			inputKeyBoard = Keyboard.Default;
			InitializeComponent();

			// Dynamic resources, so the colours follow theme changes at runtime.
			SetDynamicResource(TextBox.CaptionColorProperty, nameof(Constants.Current.TextColorDark));
			SetDynamicResource(TextBox.IconColorProperty, nameof(Constants.Current.PlaceholderColor));
			SetDynamicResource(TextBox.PlaceholderColorProperty, nameof(Constants.Current.PlaceholderColor));
		}

		#endregion

		#region Data Members

		private bool suspendValidate;
		private bool clearButtonVisible;

		#endregion

		#region Events

		/// <summary>
		/// Event bei Validierung
		/// </summary>
		public event Validating_EventHandler Validating;
		/// <summary>
		/// Event bei Text Änderung
		/// </summary>
		public event EventHandler TextChanged;

		/// <summary>
		/// Ruft ab, wenn der Clear Button angezeigt werden soll
		/// </summary>
		public bool ClearButtonVisible
		{
			get { return clearButtonVisible; }
			internal set
			{
				clearButtonVisible = value;
				OnPropertyChanged(nameof(ClearButtonVisible));
			}
		}

		#endregion

		#region IEditorControl

		#region Name

		/// <summary>
		/// Bindable Property für den Namen des Controls
		/// </summary>
		public static readonly BindableProperty NameProperty = BindableProperty.Create(
			nameof(Name),
			typeof(string),
			typeof(TextBox));

		/// <summary>
		/// Ruft den Namen des Controls ab oder legt diesen fest
		/// </summary>
		public string Name
		{
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}

		#endregion

		#region Visible & Enabled

		/// <summary>
		/// Bindable Property für die Sichtbarkeit des Controls
		/// </summary>
		public static readonly BindableProperty VisibleProperty = BindableProperty.Create(
			nameof(Visible),
			typeof(bool),
			typeof(TextBox),
			defaultValue: true,
			propertyChanged: Visible_Changed);

		private static void Visible_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is not null)
			{
				if (bindable as TextBox is TextBox control)
					control.IsVisible = (bool)newValue;
			}
		}

		/// <summary>
		/// Ruft die Sichtbarkeit des Controls ab oder Legt diese fest
		/// </summary>
		public bool Visible
		{
			get { return (bool)GetValue(VisibleProperty); }
			set { SetValue(VisibleProperty, value); }
		}

		/// <summary>
		/// Bindable Property für die Aktivierung des Controls
		/// </summary>
		public static readonly BindableProperty EnabledProperty = BindableProperty.Create(
			nameof(Enabled),
			typeof(bool),
			typeof(TextBox),
			defaultValue: true);

		/// <summary>
		/// Ruft die Aktivität des Controls ab oder legt diese fest
		/// </summary>
		public bool Enabled
		{
			get { return (bool)GetValue(EnabledProperty); }
			set { SetValue(EnabledProperty, value); }
		}

		/// <summary>
		/// Bindable Property für Status IsBusy
		/// </summary>
		public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(
			nameof(IsBusy),
			typeof(bool),
			typeof(TextBox),
			defaultValue: false);

		/// <summary>
		/// Ruft den Status IsBusy ab oder legt diesen fest
		/// </summary>
		public bool IsBusy
		{
			get { return (bool)GetValue(IsBusyProperty); }
			set { SetValue(IsBusyProperty, value); }
		}

		/// <summary>
		/// Bindable Property für Status ReadOnly
		/// </summary>
		public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(
			nameof(ReadOnly),
			typeof(bool),
			typeof(TextBox),
			defaultValue: false);

		/// <summary>
		/// Ruft ab/legt fest, ob der Inhalt des Controls geänder werden kann
		/// </summary>
		public bool ReadOnly
		{
			get { return (bool)GetValue(ReadOnlyProperty); }
			set { SetValue(ReadOnlyProperty, value); }
		}

		#endregion

		#region Value

		/// <summary>
		/// Ruft den Wert des Controls ab
		/// </summary>
		public object Value
		{
			// Apostrophes are treated as thousands separators and removed. Parsing uses the
			// current culture. Integer gives long, Decimal gives double, and Percent gives a
			// fraction ("12.5%" gives 0.125). Empty or unparsable text gives null.
			get
			{
				object output = Text;
				string input = Text;
				if (string.IsNullOrEmpty(input))
					return null;
				switch (ValueType)
				{
					case ValueType.Integer:
						input = input.Replace("'", "");
						if (long.TryParse(input, out long l))
							return l;
						else
							return null;
					case ValueType.Decimal:
						input = input.Replace("'", "");
						if (double.TryParse(input, out double d))
							return d;
						else
							return null;
					case ValueType.Percent:
						input = input.Replace("'", "").Replace("%", "");
						if (double.TryParse(input, out double d1))
							return d1 / 100;
						else
							return null;
					default:
						return output;
				}
			}
		}

		/// <summary>
		/// Legt den Wert des Controls fest
		/// </summary>
		/// <param name="value">Neuer Wert</param>
		public void SetValue(object value)
		{
			// Programmatic writes set suspendValidate, so the Validate call inside Text_Changed
			// returns early. No Validating event is raised for values loaded from code.
			suspendValidate = true;
			this.Text = value != null ? value.ToString() : null;
			suspendValidate = false;
		}

		/// <summary>
		/// Validiert den Wert des Controls
		/// </summary>
		/// <param name="invokeEvent">Zeigt an ob ein Validieren Event aufgerufen werden soll</param>
		public void Validate(bool invokeEvent = true)
		{
			// Old messages are cleared before the suspend check, so a suspended validation also
			// leaves no stale errors.
			ValidationErrors = null;
			ValidationWarnings = null;
			if (suspendValidate) return;
			// The required check only applies to visible controls. When it fails, Validating is
			// not raised, so external rules only see non-empty values.
			if (Required && Visible && Value is null)
				ValidationErrors = new List<string> { StringLocator.Current.T("Andere.Validierung.AngabeErforderlich") };
			else if (invokeEvent)
				Validating?.Invoke(this, Value);
		}


		/// <summary>
		/// Bindable Property für Caption
		/// </summary>
		public static readonly BindableProperty CaptionProperty = BindableProperty.Create(
			nameof(Caption),
			typeof(string),
			typeof(TextBox),
			defaultValue: "Bezeichnung");

		/// <summary>
		/// Ruft das Bezeichnung des Controls ab oder legt diese fest
		/// </summary>
		public string Caption
		{
			get { return (string)GetValue(CaptionProperty); }
			set { SetValue(CaptionProperty, value); }
		}

		/// <summary>
		/// Bindable Property für den Hilfeausdruck
		/// </summary>
		public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(
			nameof(HelpText),
			typeof(string),
			typeof(TextBox));

		/// <summary>
		/// Ruft den Hilfe Ausdruck ab oder legt diesen fest
		/// </summary>
		public string HelpText
		{
			get { return (string)GetValue(HelpTextProperty); }
			set { SetValue(HelpTextProperty, value); }
		}

		/// <summary>
		/// Bindable Property für Required
		/// </summary>
		public static readonly BindableProperty RequiredProperty = BindableProperty.Create(
			nameof(Required),
			typeof(bool),
			typeof(TextBox),
			defaultValue: false);

		/// <summary>
		/// Ruft ab/legt fest, ob das Control unbedingt ausgefüllt werden muss
		/// </summary>
		public bool Required
		{
			get { return (bool)GetValue(RequiredProperty); }
			set { SetValue(RequiredProperty, value); }
		}

		/// <summary>
		/// Bindable Property für ValidationErrors
		/// ValidationErrors sind Fehler in Validierung
		/// </summary>
		public static readonly BindableProperty ValidationErrorsProperty = BindableProperty.Create(
			nameof(ValidationErrors),
			typeof(IEnumerable<string>),
			typeof(TextBox));

		/// <summary>
		/// Ruft die Validierungsfehler ab oder legt diese fest
		/// </summary>
		public IEnumerable<string> ValidationErrors
		{
			get { return (IEnumerable<string>)GetValue(ValidationErrorsProperty); }
			set { SetValue(ValidationErrorsProperty, value); }
		}

		/// <summary>
		/// Bindable Property für ValidationWarnings
		/// ValidationWarnings sind Warnungen in Validierung
		/// </summary>
		public static readonly BindableProperty ValidationWarningsProperty = BindableProperty.Create(
			nameof(ValidationWarnings),
			typeof(IEnumerable<string>),
			typeof(TextBox));

		/// <summary>
		/// Ruft die Validierungswarnungen ab oder legt diese fest
		/// </summary>
		public IEnumerable<string> ValidationWarnings
		{
			get { return (IEnumerable<string>)GetValue(ValidationWarningsProperty); }
			set { SetValue(ValidationWarningsProperty, value); }
		}

		/// <summary>
		/// Bindable Property für ControlColor
		/// </summary>
		public static readonly BindableProperty ControlColorProperty = BindableProperty.Create(
			nameof(ControlColor),
			typeof(Color),
			typeof(TextBox),
			defaultValue: default(Color));

		/// <summary>
		/// Ruft die Hintergrundfarbe ab oder legt diese fest
		/// </summary>
		public Color ControlColor
		{
			get { return (Color)GetValue(ControlColorProperty); }
			set { SetValue(ControlColorProperty, value); }
		}

		/// <summary>
		/// Bindable Property für die Rahmenfarbe
		/// </summary>
		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
			nameof(BorderColor),
			typeof(Color),
			typeof(TextBox),
			defaultValue: default(Color));

		/// <summary>
		/// Ruft die Rahmenfarbe ab oder legt diese fest
		/// </summary>
		public Color BorderColor
		{
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}

		/// <summary>
		/// Bindable Property für die Textfarbe der beschreibung
		/// </summary>
		public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create(
			nameof(CaptionColor),
			typeof(Color),
			typeof(TextBox),
			defaultValue: default);

		/// <summary>
		/// Ruft die Textfarbe der Beschriftung ab oder legt diese fest
		/// </summary>
		public Color CaptionColor
		{
			get { return (Color)GetValue(CaptionColorProperty); }
			set { SetValue(CaptionColorProperty, value); }
		}

		/// <summary>
		/// Bindable Property für die Ausrichtung der der Beschriftung
		/// </summary>
		public static readonly BindableProperty CaptionAlignmentProperty = BindableProperty.Create(
			nameof(CaptionAlignment),
			typeof(TextAlignment),
			typeof(TextBox),
			defaultValue: TextAlignment.Start,
			propertyChanged: CaptionAlignment_PropertyChanged);

		private static void CaptionAlignment_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable as TextBox is TextBox control)
				control.OnPropertyChanged(nameof(control.CaptionHorizontalOption));
		}

		/// <summary>
		/// Ruft die Ausrichtung der Beschriftung ab oder legt diese fest
		/// </summary>
		public TextAlignment CaptionAlignment
		{
			get { return (TextAlignment)GetValue(CaptionAlignmentProperty); }
			set { SetValue(CaptionAlignmentProperty, value); }
		}

		/// <summary>
		/// Ruft LayouOptions ab, abhängig von CaptionAlignment
		/// </summary>
		public LayoutOptions CaptionHorizontalOption
		{
			get
			{
				switch (CaptionAlignment)
				{
					case TextAlignment.Center:
						return LayoutOptions.Center;
					case TextAlignment.End:
						return LayoutOptions.End;
					default:
						return LayoutOptions.Start;
				}
			}
		}

		/// <summary>
		/// Bindable Property für die Schriftart der Beschriftung
		/// </summary>
		public static readonly BindableProperty CaptionFontAttributesProperty = BindableProperty.Create(
			nameof(CaptionFontAttributes),
			typeof(FontAttributes),
			typeof(TextBox),
			defaultValue: FontAttributes.None);

		/// <summary>
		/// Ruft die Schriftart der Beschriftung ab oder legt diese fest
		/// </summary>
		public FontAttributes CaptionFontAttributes
		{
			get { return (FontAttributes)GetValue(CaptionFontAttributesProperty); }
			set { SetValue(CaptionFontAttributesProperty, value); }
		}

		/// <summary>
		/// Bindable Property für die Schriftgröße der Beschriftung
		/// </summary>
		public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(
			nameof(CaptionFontSize),
			typeof(double),
			typeof(TextBox),
			defaultValue: Device.GetNamedSize(NamedSize.Default, typeof(Label)));

		/// <summary>
		/// Ruft die Schriftgröße der Beschriftung ab oder legt diese fest
		/// </summary>
		[TypeConverter(typeof(FontSizeConverter))]
		public double CaptionFontSize
		{
			get { return (double)GetValue(CaptionFontSizeProperty); }
			set { SetValue(CaptionFontSizeProperty, value); }
		}

		#endregion

		#region IsFocused

		private bool isFocused = false;

		/// <summary>
		/// Zeigt ob das Control im Fokus ist
		/// </summary>
		public bool IsFocused
		{
			get { return isFocused; }
			internal set { this.isFocused = value; }
		}

		#endregion

		#region InputKeyBoard

		private Keyboard inputKeyBoard;

		/// <summary>
		/// Ruft das KeyBoard für Texteingaben ab
		/// </summary>
		public Keyboard InputKeyBoard
		{
			get
			{
				// With CustomKeyboard the explicitly assigned keyboard wins over the numeric
				// keyboard chosen by type.
				if (CustomKeyboard)
					return inputKeyBoard;
				switch (ValueType)
				{
					case ValueType.Integer:
					case ValueType.Decimal:
					case ValueType.Percent:
						return Keyboard.Numeric;
					default:
						return Keyboard.Default;
				}
			}
			set
			{
				inputKeyBoard = value;
			}
		}

		/// <summary>
		/// Bindable Property für CustomKeyboard
		/// Bei true wird nicht das Keyboard aufgrund vom Datentyp genutzt
		/// </summary>
		public static readonly BindableProperty CustomKeyboardProperty = BindableProperty.Create(
			nameof(CustomKeyboard),
			typeof(bool),
			typeof(TextBox),
			defaultValue: false,
			propertyChanged: CustomKeyboard_Changed);

		private static void CustomKeyboard_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is not null)
			{
				if (bindable as TextBox is TextBox control)
					control.OnPropertyChanged(nameof(control.InputKeyBoard));
			}
		}

		/// <summary>
		/// Ruft ab, ob ein eigenes Keyboard für Texteingaben genutzt wird, oder legt dies fest
		/// </summary>
		public bool CustomKeyboard
		{
			get { return (bool)GetValue(CustomKeyboardProperty); }
			set { SetValue(CustomKeyboardProperty, value); }
		}

		#endregion

		#region Value Type

		/// <summary>
		/// Bindable Property für Datentyp des Controls
		/// ValueType = Datum wirft Fehler
		/// </summary>
		public static readonly BindableProperty ValueTypeProperty = BindableProperty.Create(
			nameof(ValueType),
			typeof(ValueType),
			typeof(TextBox),
			defaultValue: ValueType.String,
			propertyChanged: ValueType_Changed);

		private static void ValueType_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is not null)
			{
				if (bindable as TextBox is TextBox control)
				{
					if (newValue is ValueType vt)
					{
						// Date values are not supported by this text field and are rejected as
						// soon as they are set.
						if (vt == ValueType.Date)
							throw new NotSupportedException("Datum");
					}
					// Slider availability, the parsed Value and the display format all depend on
					// ValueType, so they are refreshed.
					control.OnPropertyChanged(nameof(control.IsSliderActive));
					control.OnPropertyChanged(nameof(control.Value));
					control.FormatText();
				}
			}
		}

		/// <summary>
		/// Ruft den Typ des Werts ab oder legt diesen fest
		/// </summary>
		public ValueType ValueType
		{
			get { return (ValueType)GetValue(ValueTypeProperty); }
			set { SetValue(ValueTypeProperty, value); }
		}

		private bool isFormattingText = false;
		private bool isValueTextSync;

		#endregion

		#region Text

		/// <summary>
		/// Bindable Property für Text
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			nameof(Text),
			typeof(string),
			typeof(TextBox),
			propertyChanged: Text_Changed);

		/// <summary>
		/// Central text pipeline. Every write to Text, including the writes made here, comes back
		/// through this handler, so each branch relies on guard flags or an early return to end the
		/// recursion.
		/// </summary>
		private static void Text_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is not null)
			{
				if (bindable as TextBox is TextBox control)
				{
					// FormatText sets this flag around its own write. Without it, the reformatted
					// text would be validated, masked and synced a second time.
					if (control.isFormattingText)
						return;
					// A disabled control takes text as it is, with no masking, clamping,
					// formatting or events.
					if (!control.Enabled)
						return;

					// Min/max is only checked when the field is not focused. While typing, partial
					// input such as "1" on the way to "15" with MinVal 10 must not be clamped.
					if (!control.IsInputValid(newValue as string, !control.IsFocused))
					{
						// Out of range: the value is clamped to MinVal or MaxVal. Input that is
						// numerically unusable reverts to the previous text. Each assignment
						// re-enters this handler with the corrected text.
						if (control.MinVal.HasValue && double.TryParse((newValue as string).Replace("'", "").Replace("%", ""), out double d1) && d1 < control.MinVal.Value)
							control.Text = string.Format("{0}", control.MinVal.Value);
						else if (control.MaxVal.HasValue && double.TryParse((newValue as string).Replace("'", "").Replace("%", ""), out double d) && d > control.MaxVal.Value)
							control.Text = string.Format("{0}", control.MaxVal.Value);
						else
							control.Text = (oldValue as string);
					}
					else
					{
						// FormatMask returns true only after it has written a corrected Text. That
						// write re-enters and does the rest of the work, so this pass stops here.
						if (control.FormatMask(oldValue as string, newValue as string))
							return;
						control.SetClearButtonVisibility();
						control.SetSliderEnabled();
						control.ValidationErrors = null;
						control.ValidationWarnings = null;
						control.TextChanged?.Invoke(control, new EventArgs());
						control.OnPropertyChanged(nameof(Value));
						// Formatting and validation run only when the value is set from outside
						// while unfocused. Text typed during editing is formatted and validated in
						// Entry_Unfocused.
						if (!control.IsFocused)
						{
							control.FormatText();
							// When the text change comes from the slider, SliderValue_Changed
							// decides whether to validate, so it does not happen here.
							if (!control.isValueTextSync)
								control.Validate();
						}
						// isValueTextSync breaks the loop text → slider → text. It is set while
						// SliderValue is written, so SliderValue_Changed does not write Text back.
						if (!control.isValueTextSync && control.IsSliderActive)
						{
							if (double.TryParse(string.Format("{0}", control.Value), out double d) || string.IsNullOrEmpty(string.Format("{0}", control.Value)))
							{
								control.isValueTextSync = true;
								if (string.IsNullOrEmpty(string.Format("{0}", control.Value)))
									control.SliderValue = 0d;
								// Value holds a fraction for percentages, while the slider works
								// in percent. For example, "25%" gives Value 0.25 and SliderValue
								// 25.
								if (control.ValueType == ValueType.Percent)
									control.SliderValue = d * 100;
								else
									control.SliderValue = d;
								control.isValueTextSync = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ruft den Text ab oder legt diesen fest
		/// </summary>
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		#endregion

		#region Slider

		/// <summary>
		/// Ruft ab ob der Slider für das Eingabefeld aktiviert ist
		/// </summary>
		public bool IsSliderActive
		{
			get
			{
				// The slider needs both bounds, a non-negative minimum and a positive maximum, and
				// a numeric ValueType.
				if (MinVal.HasValue && MinVal >= 0 && MaxVal.HasValue && MaxVal > 0 && (ValueType == ValueType.Integer || ValueType == ValueType.Decimal || ValueType == ValueType.Percent))
					return true;
				return false;
			}
		}

		/// <summary>
		/// Ruft ab ob der Wert im Slider geändert wird
		/// </summary>
		public bool IsSliderDragging { get; private set; }

		/// <summary>
		/// Bindable Property für SliderEnabled
		/// </summary>
		public static readonly BindableProperty SliderEnabledProperty = BindableProperty.Create(
			nameof(SliderEnabled),
			typeof(bool),
			typeof(TextBox),
			defaultValue: false);

		/// <summary>
		/// Ruft ab/legt fest, ob der slider aktiv ist
		/// </summary>
		public bool SliderEnabled
		{
			get { return (bool)GetValue(SliderEnabledProperty); }
			set { SetValue(SliderEnabledProperty, value); }
		}

		/// <summary>
		/// Bindable Property für SliderValue
		/// </summary>
		public static readonly BindableProperty SliderValueProperty = BindableProperty.Create(
			nameof(SliderValue),
			typeof(double),
			typeof(TextBox),
			propertyChanged: SliderValue_Changed);

		/// <summary>
		/// The slider writes its value into Text under the sync flag, so Text_Changed does not push
		/// it back to the slider. Validation waits until dragging ends (see
		/// RangeSlider_DragCompleted), so it does not fire on every thumb step.
		/// </summary>
		private static void SliderValue_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is not null)
			{
				if (bindable as TextBox is TextBox control)
				{
					if (!control.isValueTextSync)
					{
						control.isValueTextSync = true;
						control.Text = string.Format("{0}", newValue);
						if (!control.IsSliderDragging)
							control.Validate();
						control.isValueTextSync = false;
					}
				}
			}
		}

		/// <summary>
		/// Ruft den Wert des Sliders ab oder legt diesen fest
		/// </summary>
		public double SliderValue
		{
			get { return (double)GetValue(SliderValueProperty); }
			set { SetValue(SliderValueProperty, value); }
		}

		/// <summary>
		/// Bindable Property für MinVal
		/// </summary>
		public static readonly BindableProperty MinValProperty = BindableProperty.Create(
			nameof(MinVal),
			typeof(double?),
			typeof(TextBox),
			defaultValue: default,
			propertyChanged: Val_PropertyChanged);

		private static void Val_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// After the range changes, text that falls outside the new bounds is cleared instead
			// of clamped.
			if (bindable as TextBox is TextBox control)
			{
				control.OnPropertyChanged(nameof(control.IsSliderActive));
				if (!control.IsInputValid(control.Text, true))
					control.Text = null;
			}
		}

		/// <summary>
		/// Ruft den Mindestwert für den Slider ab oder lelgt diesen fest
		/// </summary>
		public double? MinVal
		{
			get { return (double?)GetValue(MinValProperty); }
			set { SetValue(MinValProperty, value); }
		}

		/// <summary>
		/// Bindable Property für MaxVal
		/// </summary>
		public static readonly BindableProperty MaxValProperty = BindableProperty.Create(
			nameof(MaxVal),
			typeof(double?),
			typeof(TextBox),
			defaultValue: default,
			propertyChanged: Val_PropertyChanged);

		/// <summary>
		/// Ruft den Maximalwert für den Slider ab oder legt diesen fest
		/// </summary>
		public double? MaxVal
		{
			get { return (double?)GetValue(MaxValProperty); }
			set { SetValue(MaxValProperty, value); }
		}

		/// <summary>
		/// Bindable Property für SliderStep
		/// </summary>
		public static readonly BindableProperty SliderStepProperty = BindableProperty.Create(
			nameof(SliderStep),
			typeof(double?),
			typeof(TextBox),
			defaultValue: default);

		/// <summary>
		/// Ruft den Skalierungsschritt für den Slider ab oder legt diesen fest
		/// </summary>
		public double? SliderStep
		{
			// A missing step is read as 1.
			get { return (double?)GetValue(SliderStepProperty) ?? 1; }
			set { SetValue(SliderStepProperty, value); }
		}

		#endregion

		#region Clear Button

		/// <summary>
		/// Bindable Property für ClearButtonVisibility
		/// </summary>
		public static readonly BindableProperty ClearButtonVisibilityProperty = BindableProperty.Create(
			nameof(ClearButtonVisibility),
			typeof(ClearButtonVisibilityTypes),
			typeof(TextBox),
			defaultValue: ClearButtonVisibilityTypes.Never,
			propertyChanged: ClearButtonVisibility_Changed);

		private static void ClearButtonVisibility_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is not null)
			{
				if (bindable as TextBox is TextBox control)
					control.SetClearButtonVisibility();
			}
		}

		/// <summary>
		/// Ruft die Möglichkeit der Clear Button Anzeige ab oder legt diese fest
		/// </summary>
		public ClearButtonVisibilityTypes ClearButtonVisibility
		{
			get { return (ClearButtonVisibilityTypes)GetValue(ClearButtonVisibilityProperty); }
			set { SetValue(ClearButtonVisibilityProperty, value); }
		}

		#endregion

		#region Icon

		/// <summary>
		/// Bindable Property für Icon
		/// </summary>
		public static readonly BindableProperty IconProperty = BindableProperty.Create(
			nameof(Icon),
			typeof(IconFontCode),
			typeof(TextBox),
			defaultValue: IconFontCode.Search);

		/// <summary>
		/// Ruft das Icon des Controls ab oder legt diese fest
		/// </summary>
		public IconFontCode Icon
		{
			get { return (IconFontCode)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		/// <summary>
		/// Bindable Property für IconColor
		/// </summary>
		public static readonly BindableProperty IconColorProperty = BindableProperty.Create(
			nameof(IconColor),
			typeof(Color),
			typeof(TextBox),
			defaultValue: default);

		/// <summary>
		/// Ruft die Iconfarbe des Controls ab oder legt diese fest
		/// </summary>
		public Color IconColor
		{
			get { return (Color)GetValue(IconColorProperty); }
			set { SetValue(IconColorProperty, value); }
		}

		#endregion

		#region Mask

		/// <summary>
		/// Bindable Property für Mask
		/// </summary>
		public static readonly BindableProperty MaskProperty = BindableProperty.Create(
			nameof(Mask),
			typeof(string),
			typeof(TextBox),
			defaultValue: default);

		/// <summary>
		/// Ruft die Maske des Controls ab oder legt diese fest
		/// </summary>
		public string Mask
		{
			get { return (string)GetValue(MaskProperty); }
			set { SetValue(MaskProperty, value); }
		}

		#endregion

		#region Placeholder

		/// <summary>
		/// Bindable Property für Placeholder
		/// </summary>
		public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
			nameof(Placeholder),
			typeof(string),
			typeof(TextBox),
			defaultValue: default);

		/// <summary>
		/// Ruft den Platzhalter des Controls ab oder legt diese fest
		/// </summary>
		public string Placeholder
		{
			get { return (string)GetValue(PlaceholderProperty); }
			set { SetValue(PlaceholderProperty, value); }
		}

		/// <summary>
		/// Bindable Property für PlaceholderColor
		/// </summary>
		public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(
			nameof(PlaceholderColor),
			typeof(Color),
			typeof(TextBox),
			defaultValue: default);

		/// <summary>
		/// Ruft die Placeholderfarbe des Controls ab oder legt diese fest
		/// </summary>
		public Color PlaceholderColor
		{
			get { return (Color)GetValue(PlaceholderColorProperty); }
			set { SetValue(PlaceholderColorProperty, value); }
		}

		#endregion

		#region Password

		/// <summary>
		/// Bindable Property für die Password Eigenschaft des Controls
		/// </summary>
		public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
			nameof(IsPassword),
			typeof(bool),
			typeof(TextBox),
			defaultValue: false);

		/// <summary>
		/// Ruft ab oder legt fest, ob das Control ein Password ist
		/// </summary>
		public bool IsPassword
		{
			get { return (bool)GetValue(IsPasswordProperty); }
			set { SetValue(IsPasswordProperty, value); }
		}

		/// <summary>
		/// Bindable Property für die IsPasswordActive Eigenschaft des Controls
		/// </summary>
		public static readonly BindableProperty IsPasswordActiveProperty = BindableProperty.Create(
			nameof(IsPasswordActive),
			typeof(bool),
			typeof(TextBox),
			defaultValue: true);

		/// <summary>
		/// Ruft ab, ob das Control ein Password ist und die Passwortanzeige aktiv ist
		/// </summary>
		public bool IsPasswordActive
		{
			// Only counts when IsPassword is also set, so toggling has no effect on non-password
			// fields.
			get { return (bool)GetValue(IsPasswordProperty) && (bool)GetValue(IsPasswordActiveProperty); }
			private set { SetValue(IsPasswordActiveProperty, value); }
		}

		#endregion

		/// <summary>
		/// EventHandler bei Focus
		/// </summary>
		/// <param name="sender">Sender des Events</param>
		/// <param name="e">Event Argument des Events</param>
		private void Entry_Focused(object sender, FocusEventArgs e)
		{
			IsFocused = true;
			SetClearButtonVisibility();
			SetSliderEnabled();
			FormatText();
			ValidationErrors = null;
		}


		/// <summary>
		/// EventHandler bei Lost Focus
		/// </summary>
		/// <param name="sender">Sender des Events</param>
		/// <param name="e">Event Argument des Events</param>
		private void Entry_Unfocused(object sender, FocusEventArgs e)
		{
			IsFocused = false;
			SetClearButtonVisibility();
			SetSliderEnabled();

			if (!IsInputValid(Text, true))
			{
				if (MinVal.HasValue && double.TryParse(Text.Replace("'", "").Replace("%", ""), out double d) && d < MinVal.Value)
					Text = string.Format("{0}", MinVal.Value);
				else if (MaxVal.HasValue && double.TryParse(Text.Replace("'", "").Replace("%", ""), out double d1) && d1 > MaxVal.Value)
					Text = string.Format("{0}", MaxVal.Value);
				else
					Text = null;
			}
			else {
				FormatText();
				Validate();
			}
		}

		/// <summary>
		/// Prüft ob der InputString gültig ist
		/// </summary>
		/// <param name="input">Eingabestring</param>
		/// <returns></returns>
		private bool IsInputValid(string input, bool checkMinMaxVal = false)
		{
			// Empty input is always valid here; required checks happen in Validate.
			if (string.IsNullOrEmpty(input)) return true;

			switch (ValueType)
			{
				case ValueType.Integer:
					{
						input = input.Replace("'", "");
						// Integer input is checked as int here, while Value parses it as long.
						if (int.TryParse(input, out int i))
						{
							return System.Text.RegularExpressions.Regex.IsMatch(input.Replace("'", ""), Constants.Regex_Int) &&
								(!checkMinMaxVal || ((!MinVal.HasValue || i >= MinVal.Value) && (!MaxVal.HasValue || i <= MaxVal.Value)));
						}
						else
							return false;
					}

				case ValueType.Decimal:
					{
						input = input.Replace("'", "").Replace("%", "");
						if (double.TryParse(input, out double d))
						{
							return System.Text.RegularExpressions.Regex.IsMatch(input, Constants.Regex_Double) &&
								(!checkMinMaxVal || ((!MinVal.HasValue || d >= MinVal.Value) && (!MaxVal.HasValue || d <= MaxVal.Value)));
						}
						else
							return false;
					}

				case ValueType.Percent:
					{
						input = input.Replace("'", "").Replace("%", "");
						if (double.TryParse(input, out double d))
						{
							return System.Text.RegularExpressions.Regex.IsMatch(input, Constants.Regex_Double) &&
								(!checkMinMaxVal || ((!MinVal.HasValue || d >= MinVal.Value) && (!MaxVal.HasValue || d <= MaxVal.Value)));
						}
						else
							return false;
					}
				default:
					return true;
			}
		}

		/// <summary>
		/// Formatiert den Text des Eingabefeldes auf Basis der Maske
		/// </summary>
		/// <param name="oldValue">Alter Eingabefeldwert</param>
		/// <param name="newValue">Neuer Eingabefeldwert</param>
		/// <returns>Gibt an ob der Text verändert wurde</returns>
		private bool FormatMask(string oldValue, string newValue)
		{
			if (string.IsNullOrEmpty(Mask))
				return false;
			// -1 for a null old value means the "exactly one character appended" checks below fail
			// on the very first assignment.
			int oldLength = oldValue is null ? -1 : oldValue.Length;
			if (newValue is null || newValue.Length < oldLength)
				return false;
			if (!string.IsNullOrEmpty(Mask) && newValue.Length > 0)
			{
				char[] specialMaskPlaceholders = new[] { '#', 'A', 'N', 'X' };
				string formattedNewValue = newValue;
				bool cutted = false;
				// Input longer than the mask is cut to the mask length, for example a pasted
				// value.
				if(formattedNewValue.Length > Mask.Length) {
					formattedNewValue = formattedNewValue.Substring(0, Mask.Length);
					cutted = true;
				}
				for (int i = 0; i < formattedNewValue.Length; i++)
				{
					char c = formattedNewValue[i];
					char m = Mask[i];
					if ((m == '#' && !char.IsDigit(c)) || (m == 'A' && !char.IsLetter(c)) || (m == 'N' && !char.IsLetter(c) && !char.IsDigit(c)) || (!specialMaskPlaceholders.Contains(m) && c != m))
					{
						// On the first mismatch the text is cut there. If a single character was
						// appended where a literal is expected, the literal is inserted before it.
						// Example with mask "##-##": old "12", new "123" becomes "12-3".
						formattedNewValue = formattedNewValue.Substring(0, i);
						if (formattedNewValue.Length < Mask.Length && !specialMaskPlaceholders.Contains(Mask[formattedNewValue.Length]) && oldLength == newValue.Length - 1 && oldValue == newValue.Substring(0, formattedNewValue.Length))
						{
							Text = formattedNewValue + Mask[formattedNewValue.Length].ToString() + newValue.Substring(newValue.Length - 1);
							return true;
						}
						else
						{
							Text = formattedNewValue;
							return true;
						}
					}
				}
				if (cutted) {
					Text = formattedNewValue;
					return true;
				}
				// After a valid single-character append, a following literal is added
				// automatically. Example with mask "##-##": old "1", new "12" becomes "12-".
				if (formattedNewValue.Length < Mask.Length && !specialMaskPlaceholders.Contains(Mask[formattedNewValue.Length]) && oldLength == newValue.Length - 1 && oldValue == newValue.Substring(0, oldValue.Length))
				{
					Text += Mask[formattedNewValue.Length].ToString();
					return true;
				}


			}
			return false;
		}

		/// <summary>
		/// Formatiert den Text des Eingabefeldes
		/// </summary>
		private void FormatText()
		{
			if (string.IsNullOrEmpty(Text))
				return;
			string text = this.Text;
			switch (ValueType)
			{
				case ValueType.Integer:
					{
						object value = Value;
						if (value is long l)
						{
							if (!IsFocused)
								text = l.ToString();
							else
								text = l.ToString();
						}
						else
							text = null;
						break;
					}

				case ValueType.Decimal:
					{
						object value = Value;
						if (value is double d)
						{
							if (!IsFocused)
								text = d.ToString("N2");
							else
								text = d.ToString();
						}
						else
							text = null;
						break;
					}

				case ValueType.Percent:
					{
						object value = Value;
						if (value is double d)
						{
							if (!IsFocused)
								text = d.ToString("P").Replace(" ", "");
							else
								text = (d * 100).ToString();
						}
						else
							text = null;
						break;
					}
			}
			// The write is wrapped in isFormattingText, so Text_Changed ignores it.
			isFormattingText = true;
			Text = text;
			isFormattingText = false;
		}


		/// <summary>
		/// Aktualisiert die Sichtbarkeit des ClearButtons
		/// </summary>
		private void SetClearButtonVisibility()
		{
			switch (ClearButtonVisibility)
			{
				case ClearButtonVisibilityTypes.Always:
					ClearButtonVisible = true;
					break;
				case ClearButtonVisibilityTypes.WhileEditing:
					// WhileEditing also needs text; an empty focused field shows no button.
					ClearButtonVisible = IsFocused && !string.IsNullOrEmpty(Text);
					break;
				case ClearButtonVisibilityTypes.WhileTextIsNotEmpty:
					ClearButtonVisible = !string.IsNullOrEmpty(Text);
					break;
				default:
					ClearButtonVisible = false;
					break;
			}
		}

		/// <summary>
		/// Aktualisiert die Aktivität des Sliders
		/// </summary>
		private void SetSliderEnabled()
		{
			// The slider cannot be used while the entry has focus, so typing and dragging never
			// edit the value at the same time.
			SliderEnabled = !IsFocused;
		}

		/// <summary>
		/// Legt die Cursorposition im Eingabefeld fest
		/// </summary>
		/// <param name="position">Neue Position des Cursors</param>
		public void SetCursorPosition(int position)
		{
			TextBoxEntry.CursorPosition = position;
		}

		/// <summary>
		/// Lässt das Eingabefeld kurz pulsieren, z. B. wenn eine Suche mit seinem Text gelaufen ist
		/// </summary>
		public async System.Threading.Tasks.Task ExecuteAnimation()
		{
			await this.ScaleTo(1.03, 100, Easing.CubicOut);
			await this.ScaleTo(1, 100, Easing.CubicIn);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// EventHandler beim Klicken auf den Clear Button
		/// </summary>
		/// <param name="sender"><see cref="SPButton"/> Clear</param>
		/// <param name="e">Event Argument des Events</param>
		private void Clear_Clicked(object sender, EventArgs e)
		{
			// Clearing goes through Text_Changed, and Validate is then called explicitly, so a
			// required error appears right away even while focused.
			Text = null;
			Validate();
		}

		/// <summary>
		/// EventHandler beim Klicken auf den Passwort Button
		/// </summary>
		/// <param name="sender"><see cref="SPButton"/> Passwort</param>
		/// <param name="e">Event Argument des Events</param>
		private void Password_Clicked(object sender, EventArgs e)
		{
			if (sender as SPButton is SPButton b)
			{
				IsPasswordActive = !IsPasswordActive;
				b.Icon = IsPasswordActive ? IconFontCode.Eye : IconFontCode.EyeSlash;
			}
		}

		/// <summary>
		/// EventHandler beim Klicken auf den Info Button
		/// </summary>
		/// <param name="sender"><see cref="SPButton"/> Info</param>
		/// <param name="e">Event Argument des Events</param>
		private void Info_Click(object sender, EventArgs e)
		{
			// Without help text no popup is shown at all.
			if (string.IsNullOrEmpty(HelpText))
				return;
			Tools.Popup.ShowPopup(new ContentView()
			{
				Padding = 4,
				Content = new SPMLabel()
				{
					Text = HelpText,
					HorizontalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center,
					FontSize = Constants.Current.FontSize_Normal,
					TextColor = Color.FromHex(Constants.Current.TextColorDark)
				}
			}, sender as View);
		}

		private void RangeSlider_DragCompleted(object sender, Syncfusion.SfRangeSlider.XForms.DragThumbEventArgs e)
		{
			// The drag has ended, so the validation skipped during dragging in SliderValue_Changed
			// runs now.
			IsSliderDragging = false;
			Validate();
		}

		private void RangeSlider_DragStarted(object sender, Syncfusion.SfRangeSlider.XForms.DragThumbEventArgs e)
		{
			IsSliderDragging = true;
		}

		#endregion

	}
}
