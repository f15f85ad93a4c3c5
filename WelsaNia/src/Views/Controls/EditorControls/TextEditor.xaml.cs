/*
 * Implements a themed, validating multi-line text field that wraps a XAML-declared Editor with a
 * caption, a help popup and a clear button. Most settings are bindable properties; the change
 * callbacks of a few (Text, ClearButtonVisibility, Placeholder, PlaceholderColor,
 * CaptionAlignment, EditorLines, Visible) push values into the inner Editor or raise change
 * notifications for computed properties such as Value, EditorHeight and CaptionHorizontalOption.
 * Focus events, the Text callback and the clear button all feed into SetClearButtonVisibility and
 * Validate, which share the isFocused and suspendValidate fields. Validation runs on losing focus
 * or on a text change made while unfocused, and SetValue loads a value without raising the
 * Validating event.
 */
using WelsaNia.Controls;
using WelsaNia.Fonts;
using WelsaNia.Locales;
using WelsaNia.Resources;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _Popup = WelsaNia.Tools.Popup;

namespace WelsaNia.Views.Controls.EditorControls
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class TextEditor : StackLayout, IEditorControl
   {
      /// <summary>
      /// Set only for the duration of SetValue so that the Validate call triggered by the Text
      /// change clears old messages but neither checks Required nor raises Validating.
      /// </summary>
      private bool suspendValidate = false;
      /// <summary>
      /// Backing field for ClearButtonVisible, computed by SetClearButtonVisibility rather than set
      /// by callers.
      /// </summary>
      private bool clearButtonVisible = false;

      /// <summary>
      /// Raised by Validate with this control and its Value, but only after the Required check has
      /// passed and only when invokeEvent is true.
      /// </summary>
      public event Validating_EventHandler Validating;


      public TextEditor()
      {
         // The dynamic resources are attached after InitializeComponent so they apply to the fully
         // built control; they track the named resource keys, so a theme change that replaces
         // those resources recolors the text, caption and placeholder.
         InitializeComponent();

         this.SetDynamicResource(TextEditor.TextColorProperty, "TextColorDark");
         this.SetDynamicResource(TextEditor.CaptionColorProperty, "TextColorDark");
         this.SetDynamicResource(TextEditor.PlaceholderColorProperty, "PlaceholderColor");
      }


      public bool ClearButtonVisible
      {
         get { return clearButtonVisible; }
         // Not a bindable property, so the setter raises PropertyChanged itself to keep XAML
         // bindings on the clear button in step.
         internal set
         {
            this.clearButtonVisible = value;
            OnPropertyChanged(nameof(ClearButtonVisible));
         }
      }

      /// <summary>
      /// Exposes the inner Editor declared in XAML so callers can reach members this wrapper does
      /// not forward.
      /// </summary>
      public Editor EditorControl
      {
         get { return Editor; }
      }

      public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(TextEditor), null, BindingMode.OneWay);
      public string Name
      {
         get { return (string)GetValue(TextEditor.NameProperty); }
         set { SetValue(TextEditor.NameProperty, value); }
      }

      public static readonly BindableProperty VisibleProperty = BindableProperty.Create(nameof(Visible), typeof(bool), typeof(TextEditor), true, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(TextEditor.Visible_Changed));
      /// <summary>
      /// Mirrors Visible onto IsVisible; Visible is also read by Validate, so a hidden required
      /// field is never flagged as missing.
      /// </summary>
      private static void Visible_Changed(BindableObject bindable, object oldValue, object newValue)
      {
         if (bindable != null)
         {
            TextEditor target = bindable as TextEditor;

            if (target != null)
               target.IsVisible = (bool)newValue;
         }
      }
      public bool Visible
      {
         get { return (bool)GetValue(TextEditor.VisibleProperty); }
         set { SetValue(TextEditor.VisibleProperty, value); }
      }

      public static readonly BindableProperty EnabledProperty = BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(TextEditor), true, BindingMode.OneWay);
      public bool Enabled
      {
         get { return (bool)GetValue(TextEditor.EnabledProperty); }
         set { SetValue(TextEditor.EnabledProperty, value); }
      }

      public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(TextEditor), false, BindingMode.OneWay);
      public bool IsBusy
      {
         get { return (bool)GetValue(TextEditor.IsBusyProperty); }
         set { SetValue(TextEditor.IsBusyProperty, value); }
      }

      public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(nameof(ReadOnly), typeof(bool), typeof(TextEditor), false, BindingMode.OneWay);
      public bool ReadOnly
      {
         get { return (bool)GetValue(TextEditor.ReadOnlyProperty); }
         set { SetValue(TextEditor.ReadOnlyProperty, value); }
      }

      /// <summary>
      /// Normalizes empty text to null, so an empty string and no text both count as missing for
      /// the Required check and reach Validating handlers as null.
      /// </summary>
      public object Value
      {
         get
         {
            if (string.IsNullOrEmpty(Text))
               return null;
            else
               return Text;
         }
      }

      public static readonly BindableProperty CaptionProperty = BindableProperty.Create(nameof(Caption), typeof(string), typeof(TextEditor), null, BindingMode.OneWay);
      public string Caption
      {
         get { return (string)GetValue(TextEditor.CaptionProperty); }
         set { SetValue(TextEditor.CaptionProperty, value); }
      }

      public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(nameof(HelpText), typeof(string), typeof(TextEditor), null, BindingMode.OneWay);
      public string HelpText
      {
         get { return (string)GetValue(TextEditor.HelpTextProperty); }
         set { SetValue(TextEditor.HelpTextProperty, value); }
      }

      public static readonly BindableProperty RequiredProperty = BindableProperty.Create(nameof(Required), typeof(bool), typeof(TextEditor), false, BindingMode.OneWay);
      public bool Required
      {
         get { return (bool)GetValue(TextEditor.RequiredProperty); }
         set { SetValue(TextEditor.RequiredProperty, value); }
      }

      public static readonly BindableProperty ValidationErrorsProperty = BindableProperty.Create(nameof(ValidationErrors), typeof(IEnumerable<string>), typeof(TextEditor), null, BindingMode.OneWay);
      public IEnumerable<string> ValidationErrors
      {
         get { return (IEnumerable<string>)GetValue(TextEditor.ValidationErrorsProperty); }
         set { SetValue(TextEditor.ValidationErrorsProperty, value); }
      }

      public static readonly BindableProperty ValidationWarningsProperty = BindableProperty.Create(nameof(ValidationWarnings), typeof(IEnumerable<string>), typeof(TextEditor), null, BindingMode.OneWay);
      public IEnumerable<string> ValidationWarnings
      {
         get { return (IEnumerable<string>)GetValue(TextEditor.ValidationWarningsProperty); }
         set { SetValue(TextEditor.ValidationWarningsProperty, value); }
      }

      public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TextEditor), new Color(), BindingMode.OneWay);
      public Color TextColor
      {
         get { return (Color)GetValue(TextEditor.TextColorProperty); }
         set { SetValue(TextEditor.TextColorProperty, value); }
      }

      public static readonly BindableProperty ControlColorProperty = BindableProperty.Create(nameof(ControlColor), typeof(Color), typeof(TextEditor), Color.Transparent, BindingMode.OneWay);
      public Color ControlColor
      {
         get { return (Color)GetValue(TextEditor.ControlColorProperty); }
         set { SetValue(TextEditor.ControlColorProperty, value); }
      }

      public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(TextEditor), Color.Transparent, BindingMode.OneWay);
      public Color BorderColor
      {
         get { return (Color)GetValue(TextEditor.BorderColorProperty); }
         set { SetValue(TextEditor.BorderColorProperty, value); }
      }

      public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create(nameof(CaptionColor), typeof(Color), typeof(TextEditor), new Color(), BindingMode.OneWay);
      public Color CaptionColor
      {
         get { return (Color)GetValue(TextEditor.CaptionColorProperty); }
         set { SetValue(TextEditor.CaptionColorProperty, value); }
      }

      public static readonly BindableProperty CaptionAlignmentProperty = BindableProperty.Create(nameof(CaptionAlignment), typeof(TextAlignment), typeof(TextEditor), TextAlignment.Start, Xamarin.Forms.BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(TextEditor.CaptionAlignment_PropertyChanged));
      /// <summary>
      /// CaptionHorizontalOption is computed from CaptionAlignment, so its change must be announced
      /// here for bindings on it to refresh.
      /// </summary>
      private static void CaptionAlignment_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
      {
         TextEditor target = bindable as TextEditor;

         if (target != null)
            target.OnPropertyChanged(nameof(target.CaptionHorizontalOption));
      }
      public TextAlignment CaptionAlignment
      {
         get { return (TextAlignment)GetValue(TextEditor.CaptionAlignmentProperty); }
         set { SetValue(TextEditor.CaptionAlignmentProperty, value); }
      }
      public LayoutOptions CaptionHorizontalOption
      {
         get
         {
            // Maps Start to Start and Center to Center; End and any other value fall to End.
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

      public static readonly BindableProperty CaptionFontAttributesProperty = BindableProperty.Create(nameof(CaptionFontAttributes), typeof(FontAttributes), typeof(TextEditor), FontAttributes.None, BindingMode.OneWay);
      public FontAttributes CaptionFontAttributes
      {
         get { return (FontAttributes)GetValue(TextEditor.CaptionFontAttributesProperty); }
         set { SetValue(TextEditor.CaptionFontAttributesProperty, value); }
      }

      /// <summary>
      /// The default is read once when the type is initialized, using the platform's named Caption
      /// size for a Label.
      /// </summary>
      public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(nameof(CaptionFontSize), typeof(double), typeof(TextEditor), Device.GetNamedSize(NamedSize.Caption, typeof(Label)), BindingMode.TwoWay);
      [global::Xamarin.Forms.TypeConverter(typeof(global::Xamarin.Forms.FontSizeConverter))]
      public double CaptionFontSize
      {
         get { return (double)GetValue(TextEditor.CaptionFontSizeProperty); }
         set { SetValue(TextEditor.CaptionFontSizeProperty, value); }
      }

      private bool isFocused = false;
      /// <summary>
      /// Plain field without change notification; Text_Changed and SetClearButtonVisibility read
      /// it, and the focus handlers keep it current.
      /// </summary>
      public bool IsFocused
      {
         get { return isFocused; }
         internal set { this.isFocused = value; }
      }

      public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextEditor), null, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(TextEditor.Text_Changed));
      /// <summary>
      /// Each text change refreshes the clear button and announces Value, since Value is derived
      /// from Text.
      /// </summary>
      private static void Text_Changed(BindableObject bindable, object oldValue, object newValue)
      {
         if (bindable != null)
         {
            TextEditor target = bindable as TextEditor;

            if (target != null)
            {
               target.SetClearButtonVisibility();
               target.OnPropertyChanged(nameof(Value));

               // While the user is typing, validation is left to Entry_Unfocused so errors do not
               // appear on every keystroke; changes made while unfocused, such as bindings or
               // SetValue, validate at once.
               if (!target.IsFocused)
                  target.Validate();
            }
         }
      }
      public string Text
      {
         get { return (string)GetValue(TextEditor.TextProperty); }
         set { SetValue(TextEditor.TextProperty, value); }
      }

      public static readonly BindableProperty ClearButtonVisibilityProperty = BindableProperty.Create(nameof(ClearButtonVisibility), typeof(ClearButtonVisibilityTypes), typeof(TextEditor), ClearButtonVisibilityTypes.WhileEditing, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(TextEditor.ClearButtonVisibility_Changed));
      private static void ClearButtonVisibility_Changed(BindableObject bindable, object oldValue, object newValue)
      {
         if (bindable != null)
         {
            TextEditor target = bindable as TextEditor;

            if (target != null)
               target.SetClearButtonVisibility();
         }
      }
      public ClearButtonVisibilityTypes ClearButtonVisibility
      {
         get { return (ClearButtonVisibilityTypes)GetValue(TextEditor.ClearButtonVisibilityProperty); }
         set { SetValue(TextEditor.ClearButtonVisibilityProperty, value); }
      }

      public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(TextEditor), null, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(TextEditor.Placeholder_PropertyChanged));
      /// <summary>
      /// Forwards the placeholder straight to the inner Editor; null clears it.
      /// </summary>
      private static void Placeholder_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
      {
         TextEditor target = bindable as TextEditor;

         if (target != null)
            target.Editor.Placeholder = newValue as string;
      }
      public string Placeholder
      {
         get { return (string)GetValue(TextEditor.PlaceholderProperty); }
         set { SetValue(TextEditor.PlaceholderProperty, value); }
      }

      public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(TextEditor), new Color(), BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(TextEditor.PlaceholderColor_PropertyChanged));
      private static void PlaceholderColor_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
      {
         TextEditor target = bindable as TextEditor;

         // Falls back to the PlaceholderColor hex value from Constants.Current whenever the new
         // value is not a Color.
         if (target != null)
            target.Editor.PlaceholderColor = newValue is Color ? (Color)newValue : Color.FromHex(Constants.Current.PlaceholderColor);
      }
      public Color PlaceholderColor
      {
         get { return (Color)GetValue(TextEditor.PlaceholderColorProperty); }
         set { SetValue(TextEditor.PlaceholderColorProperty, value); }
      }

      public static readonly BindableProperty EditorLinesProperty = BindableProperty.Create(nameof(EditorLines), typeof(int), typeof(TextEditor), 1, Xamarin.Forms.BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(TextEditor.EditorLines_Changed));

      /// <summary>
      /// EditorHeight depends on EditorLines, so bindings on the height are notified here.
      /// </summary>
      private static void EditorLines_Changed(BindableObject bindable, object oldValue, object newValue)
      {
         if (bindable != null)
         {
            TextEditor target = bindable as TextEditor;

            if (target != null)
               target.OnPropertyChanged(nameof(target.EditorHeight));
         }
      }

      public int EditorLines
      {
         get { return (int)GetValue(TextEditor.EditorLinesProperty); }
         set { SetValue(TextEditor.EditorLinesProperty, value); }
      }

      /// <summary>
      /// The default TextChanges lets the Editor grow with its content; only Disabled makes
      /// EditorHeight return a fixed value.
      /// </summary>
      public static readonly BindableProperty EditorAutoSizeProperty = BindableProperty.Create(nameof(EditorAutoSize), typeof(EditorAutoSizeOption), typeof(TextEditor), EditorAutoSizeOption.TextChanges, Xamarin.Forms.BindingMode.OneWay);
      public EditorAutoSizeOption EditorAutoSize
      {
         get { return (EditorAutoSizeOption)GetValue(TextEditor.EditorAutoSizeProperty); }
         set { SetValue(TextEditor.EditorAutoSizeProperty, value); }
      }
      /// <summary>
      /// Returns -1, the Xamarin.Forms value for an unset height request, when auto-size is on or
      /// EditorLines is -1; otherwise 20 plus 20 per line, with at least one line. For example, 3
      /// lines give 20 + 3 * 20 = 80, and 0 lines are treated as 1, giving 40.
      /// </summary>
      public double EditorHeight
      {
         get
         {
            if (this.EditorAutoSize == EditorAutoSizeOption.Disabled)
            {
               if (this.EditorLines == -1)
                  return -1;
               else
                  return 20 + (Math.Max(EditorLines, 1) * 20); ;
            }

            return -1;
         }
      }


      /// <summary>
      /// On iOS only, the nearest SPScrollView ancestor is found by walking up the Parent chain,
      /// and it and the inner EditorScrollView are each asked to scroll, with animation, to the
      /// position they already hold.
      /// </summary>
      private void Entry_Focused(object sender, FocusEventArgs e)
      {
         if (Device.RuntimePlatform == Device.iOS)
         {
            Element element = Parent;

            while (element != null)
            {
               if (element is SPScrollView sPScrollView)
               {
                  sPScrollView.ScrollToAsync(sPScrollView.ScrollX, sPScrollView.ScrollY, true);
                  break;
               }

               element = element.Parent;
            }

            EditorScrollView.ScrollToAsync(EditorScrollView.ScrollX, EditorScrollView.ScrollY, true);
         }

         // IsFocused must be set before SetClearButtonVisibility, because the WhileEditing mode
         // shows the button only while focused.
         this.IsFocused = true;

         SetClearButtonVisibility();

         // Only errors are hidden while editing; warnings stay visible until the next Validate.
         ValidationErrors = null;
      }

      private void Entry_Unfocused(object sender, FocusEventArgs e)
      {
         // Cleared first so the WhileEditing clear button hides and the following Validate sees
         // the control as unfocused.
         this.IsFocused = false;

         SetClearButtonVisibility();

         // Validation on leaving the field covers every edit made while focused, because
         // Text_Changed skipped validation during that time.
         this.Validate();
      }

      /// <summary>
      /// Loads a value from code: non-null values are stored through ToString, and null clears the
      /// text. Because the flag is set around the assignment, existing errors and warnings are
      /// cleared but no new ones are produced and Validating is not raised.
      /// </summary>
      public void SetValue(object value)
      {
         suspendValidate = true;

         if (value != null)
            Text = value.ToString();
         else
            Text = null;

         suspendValidate = false;
      }

      /// <summary>
      /// Always clears errors and warnings first, so a suspended or passing run leaves no stale
      /// messages. The built-in Required check runs before the Validating event; when it fails, the
      /// single localized message from StringLocator is set and handlers are not called.
      /// </summary>
      public void Validate(bool invokeEvent = true)
      {
         ValidationErrors = null;
         ValidationWarnings = null;

         if (suspendValidate)
            return;

         // Required fails only for a visible control whose Value is null, meaning text that is
         // null or empty.
         if (Required && Visible && Value == null)
         {
            ValidationErrors = new List<string>() { StringLocator.Current.T("Andere.Validierung.AngabeErforderlich") };
            return;
         }

         // Passing false runs only the Required check, leaving any further checks done by
         // Validating handlers out.
         if (invokeEvent)
            Validating?.Invoke(this, this.Value);
      }

      /// <summary>
      /// Recomputes ClearButtonVisible from the mode, the focus state and the text; any mode other
      /// than the three handled hides the button.
      /// </summary>
      private void SetClearButtonVisibility()
      {
         switch (this.ClearButtonVisibility)
         {
            case ClearButtonVisibilityTypes.Always:
               ClearButtonVisible = true;
               break;
            case ClearButtonVisibilityTypes.WhileEditing:
               // WhileEditing needs both focus and non-empty text, so an empty focused field shows
               // no button.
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
      /// Setting Text to null goes through Text_Changed, which validates only when unfocused; the
      /// explicit call makes sure validation also runs when the field has focus, so when it is
      /// unfocused validation runs twice.
      /// </summary>
      private void Clear_Clicked(object sender, EventArgs e)
      {
         Text = null;
         this.Validate();
      }

      /// <summary>
      /// Does nothing without help text; otherwise wraps it in a centered SPMLabel with the theme's
      /// dark text color and normal font size from Constants.Current.
      /// </summary>
      private void Info_Click(object sender, EventArgs e)
      {
         if (string.IsNullOrEmpty(HelpText))
            return;

         ContentView contentView = new ContentView()
         {
            Padding = new Thickness(4),
            Content = new SPMLabel()
            {
               Text = HelpText,
               HorizontalOptions = LayoutOptions.Center,
               HorizontalTextAlignment = TextAlignment.Center,
               VerticalOptions = LayoutOptions.Center,
               VerticalTextAlignment = TextAlignment.Center,
               TextColor = Color.FromHex(Constants.Current.TextColorDark),
               FontSize = Constants.Current.FontSize_Normal
            }
         };

         // The popup is placed with RelativePosition.AlignBottom against the tapped element,
         // passed as sender cast to View.
         _Popup.ShowPopup(contentView, sender as View, RelativePosition.AlignBottom);
      }
   }
}
