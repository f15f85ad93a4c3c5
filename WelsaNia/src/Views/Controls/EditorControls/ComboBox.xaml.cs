/*
 * Provides a selection editor: a StackLayout whose content comes from its XAML markup through
 * InitializeComponent, with bindable properties for caption, help text, validation messages,
 * colours, fonts and icon. The chosen object arrives through SelectedItem. Text and Value are then
 * read from it by reflection, using the property names held in DisplayMember and ValueMember, so
 * items can be of any type. A change of SelectedItem raises change notices for the derived
 * properties, clears earlier validation messages and calls Validate(true). The constructor ties
 * the caption, icon and placeholder colours to theme resources.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelsaNia.Fonts;

namespace WelsaNia.Views.Controls.EditorControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComboBox : StackLayout, IEditorControl
    {
        #region private members

        bool suspendValidate = false;

        #endregion

        #region construction

        public ComboBox()
        {
            InitializeComponent();

            // SetDynamicResource ties these colours to the TextColorDark and PlaceholderColor
            // resource keys, so replacing those resources at runtime recolours the control without
            // rebuilding it.
            this.SetDynamicResource(CaptionColorProperty, "TextColorDark");
            this.SetDynamicResource(IconColorProperty, "PlaceholderColor");
            this.SetDynamicResource(PlaceholderColorProperty, "PlaceholderColor");
        }

        #endregion

        #region public properties

        /// <summary>
        /// Computed from Text and with no backing store, so bindings learn of a new value only
        /// because the SelectedItem change handler raises a notice for this name. An item whose
        /// display property is null or "" hides the button.
        /// </summary>
        public bool ClearButtonVisible => !string.IsNullOrEmpty(Text);

        #region control behavior

        public static readonly BindableProperty NameProperty = BindableProperty.Create(
            propertyName: "Name",
            returnType: typeof(string),
            declaringType: typeof(ComboBox),
            defaultValue: default(string));

        public string Name
        {
            set { SetValue(NameProperty, value); }
            get { return (string)GetValue(NameProperty); }
        }

        /// <summary>
        /// The default of true matches IsVisible's own default. The change callback runs only when
        /// the value really differs, so nothing has to happen at construction.
        /// </summary>
        public static readonly BindableProperty VisibleProperty = BindableProperty.Create(
            propertyName: "Visible",
            returnType: typeof(bool),
            declaringType: typeof(ComboBox),
            defaultValue: true,
            propertyChanged: Visible_Changed);
        /// <summary>
        /// Copies the new value into IsVisible, so binding Visible hides or shows the whole
        /// StackLayout and everything inside it.
        /// </summary>
        private static void Visible_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable != null)
            {
                var control = bindable as ComboBox;
                if (control != null)
                {
                    control.IsVisible = (bool)newValue;
                }
            }
        }
        public bool Visible
        {
            set { SetValue(VisibleProperty, value); }
            get { return (bool)GetValue(VisibleProperty); }
        }

        /// <summary>
        /// This flag and the IsBusy and ReadOnly flags below are stored values with no change
        /// handlers, so setting them runs none of this class's logic.
        /// </summary>
        public static readonly BindableProperty EnabledProperty = BindableProperty.Create(
            propertyName: "Enabled",
            returnType: typeof(bool),
            declaringType: typeof(ComboBox),
            defaultValue: true);

        public bool Enabled
        {
            set { SetValue(EnabledProperty, value); }
            get { return (bool)GetValue(EnabledProperty); }
        }

        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(
            propertyName: "IsBusy",
            returnType: typeof(bool),
            declaringType: typeof(ComboBox),
            defaultValue: false);

        public bool IsBusy
        {
            set { SetValue(IsBusyProperty, value); }
            get { return (bool)GetValue(IsBusyProperty); }
        }

        public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(
            propertyName: "ReadOnly",
            returnType: typeof(bool),
            declaringType: typeof(ComboBox),
            defaultValue: default(bool));

        public bool ReadOnly
        {
            set { SetValue(ReadOnlyProperty, value); }
            get { return (bool)GetValue(ReadOnlyProperty); }
        }

        #endregion

        #region data value

        /// <summary>
        /// Reads the property named by ValueMember from the selected item by reflection. Returns
        /// null when nothing is selected, when ValueMember is null, or when the item's runtime type
        /// has no public property of that name. For an item with Id = 7 and ValueMember "Id", the
        /// result is 7, boxed as object.
        /// </summary>
        public object Value
        {
            get
            {
                if (SelectedItem is not null)
                {
                    dynamic o = SelectedItem;
                    if (o != null)
                    {
                        // The ?. after GetProperty turns a missing property into null instead of
                        // an exception, whereas Text relies on a catch for the same case.
                        return ValueMember is null ? null : o?.GetType().GetProperty(ValueMember)?.GetValue(o, null);
                    }
                }
                return null;
            }
        }

        #endregion

        #region text value

        /// <summary>
        /// Display text for the selection, read by reflection from the property named by
        /// DisplayMember. It is null when SelectedItem is null, or when the property exists but
        /// holds null.
        /// </summary>
        public string Text
        {
            get
            {
                if (SelectedItem is not null)
                {
                    dynamic o = SelectedItem;
                    if (o != null)
                    {
                        // Any failure here falls back to the item's ToString. A null DisplayMember
                        // makes GetProperty throw, and a missing property leaves GetValue to be
                        // called on null. Because the expression is dynamic, a property value that
                        // isn't a string fails its conversion to string at runtime. So
                        // DisplayMember "Id" on an item with Id = 7 gives the item's ToString
                        // result, not "7".
                        try
                        {
                            return o?.GetType().GetProperty(DisplayMember).GetValue(o, null);
                        }
                        catch
                        {
                            return $"{o}";
                        }
                    }
                }
                return null;
            }
        }

        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(
            propertyName: "Caption",
            returnType: typeof(string),
            declaringType: typeof(ComboBox),
            defaultValue: default(string));

        public string Caption
        {
            set { SetValue(CaptionProperty, value); }
            get { return (string)GetValue(CaptionProperty); }
        }

        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(
            propertyName: "HelpText",
            returnType: typeof(string),
            declaringType: typeof(ComboBox),
            defaultValue: default(string));

        public string HelpText
        {
            set { SetValue(HelpTextProperty, value); }
            get { return (string)GetValue(HelpTextProperty); }
        }

        #endregion

        #region validation

        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(
            propertyName: "Required",
            returnType: typeof(bool),
            declaringType: typeof(ComboBox),
            defaultValue: default(bool));

        public bool Required
        {
            set { SetValue(RequiredProperty, value); }
            get { return (bool)GetValue(RequiredProperty); }
        }

        /// <summary>
        /// Null is the empty state for this list and for ValidationWarnings. It is the default, and
        /// the SelectedItem handler resets both to null before it revalidates.
        /// </summary>
        public static readonly BindableProperty ValidationErrorsProperty = BindableProperty.Create(
            propertyName: "ValidationErrors",
            returnType: typeof(IEnumerable<string>),
            declaringType: typeof(ComboBox),
            defaultValue: default(IEnumerable<string>));

        public IEnumerable<string> ValidationErrors
        {
            set { SetValue(ValidationErrorsProperty, value); }
            get { return (IEnumerable<string>)GetValue(ValidationErrorsProperty); }
        }

        public static readonly BindableProperty ValidationWarningsProperty = BindableProperty.Create(
            propertyName: "ValidationWarnings",
            returnType: typeof(IEnumerable<string>),
            declaringType: typeof(ComboBox),
            defaultValue: default(IEnumerable<string>));

        public IEnumerable<string> ValidationWarnings
        {
            set { SetValue(ValidationWarningsProperty, value); }
            get { return (IEnumerable<string>)GetValue(ValidationWarningsProperty); }
        }

        #endregion

        #region formatting

        public static readonly BindableProperty ControlColorProperty = BindableProperty.Create(
            propertyName: "ControlColor",
            returnType: typeof(Color),
            declaringType: typeof(ComboBox),
            defaultValue: default(Color));

        public Color ControlColor
        {
            set { SetValue(ControlColorProperty, value); }
            get { return (Color)GetValue(ControlColorProperty); }
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            propertyName: "BorderColor",
            returnType: typeof(Color),
            declaringType: typeof(ComboBox),
            defaultValue: default(Color));

        public Color BorderColor
        {
            set { SetValue(BorderColorProperty, value); }
            get { return (Color)GetValue(BorderColorProperty); }
        }

        public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create(
            propertyName: "CaptionColor",
            returnType: typeof(Color),
            declaringType: typeof(ComboBox),
            defaultValue: default(Color));

        public Color CaptionColor
        {
            set { SetValue(CaptionColorProperty, value); }
            get { return (Color)GetValue(CaptionColorProperty); }
        }

        public static readonly BindableProperty CaptionAlignmentProperty = BindableProperty.Create(
            propertyName: "CaptionAlignment",
            returnType: typeof(TextAlignment),
            declaringType: typeof(ComboBox),
            defaultValue: default(TextAlignment),
            propertyChanged: CaptionAlignment_PropertyChanged);
        /// <summary>
        /// Caption placement reaches the layout through the computed CaptionHorizontalOption. This
        /// handler raises that property's change notice so bindings read it again.
        /// </summary>
        private static void CaptionAlignment_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as ComboBox;
            control?.OnPropertyChanged("CaptionHorizontalOption");
        }

        public TextAlignment CaptionAlignment
        {
            set { SetValue(CaptionAlignmentProperty, value); }
            get { return (TextAlignment)GetValue(CaptionAlignmentProperty); }
        }

        public LayoutOptions CaptionHorizontalOption
        {
            get
            {
                // Maps text alignment to layout options: Start gives Start, Center gives Center,
                // and End or any other value gives End. The default TextAlignment is Start, so a
                // caption whose alignment was never set sits at the start.
                switch (CaptionAlignment)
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

        public static readonly BindableProperty CaptionFontAttributesProperty = BindableProperty.Create(
            propertyName: "CaptionFontAttributes",
            returnType: typeof(FontAttributes),
            declaringType: typeof(ComboBox),
            defaultValue: default(FontAttributes));

        public FontAttributes CaptionFontAttributes
        {
            set { SetValue(CaptionFontAttributesProperty, value); }
            get { return (FontAttributes)GetValue(CaptionFontAttributesProperty); }
        }

        public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(
            propertyName: "CaptionFontSize",
            returnType: typeof(double),
            declaringType: typeof(ComboBox),
            defaultValue: default(double));

        /// <summary>
        /// FontSizeConverter lets XAML give this as a named size, such as Small or Large, as well
        /// as a number. The two item font sizes below use the same converter.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double CaptionFontSize
        {
            set { SetValue(CaptionFontSizeProperty, value); }
            get { return (double)GetValue(CaptionFontSizeProperty); }
        }

        #endregion

        #region choose value

        /// <summary>
        /// The one input that drives Text, Value, ClearButtonVisible and revalidation. Setting the
        /// same object again raises no change callback.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            propertyName: "SelectedItem",
            returnType: typeof(object),
            declaringType: typeof(ComboBox),
            defaultValue: default(object),
            propertyChanged: SelectedItem_PropertyChanged);
        /// <summary>
        /// The order matters. Text, Value and ClearButtonVisible are announced first. Next, the old
        /// messages are cleared so errors from the previous item do not remain. Only then does
        /// Validate(true) run for the new item, so any messages it sets are not wiped out by the
        /// reset.
        /// </summary>
        private static void SelectedItem_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as ComboBox;
            if (control != null)
            {
                control.OnPropertyChanged("ClearButtonVisible");
                control.OnPropertyChanged("Text");
                control.OnPropertyChanged("Value");
                control.ValidationErrors = null;
                control.ValidationWarnings = null;
                control.Validate(true);
            }
        }

        public object SelectedItem
        {
            set { SetValue(SelectedItemProperty, value); }
            get { return GetValue(SelectedItemProperty); }
        }

        /// <summary>
        /// Holds a single property name, not a path: GetProperty looks it up directly on the item's
        /// runtime type, so a dotted name such as "A.B" finds nothing and Text falls back to
        /// ToString. Changing this property raises no notice for Text.
        /// </summary>
        public static readonly BindableProperty DisplayMemberProperty = BindableProperty.Create(
            propertyName: "DisplayMember",
            returnType: typeof(string),
            declaringType: typeof(ComboBox),
            defaultValue: default(string));

        public string DisplayMember
        {
            set { SetValue(DisplayMemberProperty, value); }
            get { return (string)GetValue(DisplayMemberProperty); }
        }

        /// <summary>
        /// Looked up the same way as DisplayMember, but a missing or null name gives null for Value
        /// rather than a fallback. Changing it raises no notice for Value.
        /// </summary>
        public static readonly BindableProperty ValueMemberProperty = BindableProperty.Create(
            propertyName: "ValueMember",
            returnType: typeof(string),
            declaringType: typeof(ComboBox),
            defaultValue: default(string));

        public string ValueMember
        {
            set { SetValue(ValueMemberProperty, value); }
            get { return (string)GetValue(ValueMemberProperty); }
        }

        /// <summary>
        /// Typed as object and stored without a change handler. Nothing in this class compares it
        /// with SelectedItem, so the selection is not checked against its items.
        /// </summary>
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(
            propertyName: "DataSource",
            returnType: typeof(object),
            declaringType: typeof(ComboBox),
            defaultValue: default(object));

        public object DataSource
        {
            set { SetValue(DataSourceProperty, value); }
            get { return (object)GetValue(DataSourceProperty); }
        }

        #endregion

        #region appearance

        /// <summary>
        /// Holds a code from the WelsaNia.Fonts IconFontCode type and starts at that type's default
        /// value.
        /// </summary>
        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            propertyName: "Icon",
            returnType: typeof(IconFontCode),
            declaringType: typeof(ComboBox),
            defaultValue: default(IconFontCode));

        public IconFontCode Icon
        {
            set { SetValue(IconProperty, value); }
            get { return (IconFontCode)GetValue(IconProperty); }
        }

        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(
            propertyName: "IconColor",
            returnType: typeof(Color),
            declaringType: typeof(ComboBox),
            defaultValue: default(Color));

        public Color IconColor
        {
            set { SetValue(IconColorProperty, value); }
            get { return (Color)GetValue(IconColorProperty); }
        }

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            propertyName: "Placeholder",
            returnType: typeof(string),
            declaringType: typeof(ComboBox),
            defaultValue: default(string));

        public string Placeholder
        {
            set { SetValue(PlaceholderProperty, value); }
            get { return (string)GetValue(PlaceholderProperty); }
        }

        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(
            propertyName: "PlaceholderColor",
            returnType: typeof(Color),
            declaringType: typeof(ComboBox),
            defaultValue: default(Color));

        public Color PlaceholderColor
        {
            set { SetValue(PlaceholderColorProperty, value); }
            get { return (Color)GetValue(PlaceholderColorProperty); }
        }

        /// <summary>
        /// Has no change handler here, like SelectedItemFontSize below. XAML can give either one as
        /// a named size or as a number.
        /// </summary>
        public static readonly BindableProperty UnSelectedItemFontSizeProperty = BindableProperty.Create(
            propertyName: "UnSelectedItemFontSize",
            returnType: typeof(double),
            declaringType: typeof(ComboBox),
            defaultValue: default(double));

        [TypeConverter(typeof(FontSizeConverter))]
        public double UnSelectedItemFontSize
        {
            set { SetValue(UnSelectedItemFontSizeProperty, value); }
            get { return (double)GetValue(UnSelectedItemFontSizeProperty); }
        }

        public static readonly BindableProperty SelectedItemFontSizeProperty = BindableProperty.Create(
            propertyName: "SelectedItemFontSize",
            returnType: typeof(double),
            declaringType: typeof(ComboBox),
            defaultValue: default(double));

        [TypeConverter(typeof(FontSizeConverter))]
        public double SelectedItemFontSize
        {
            set { SetValue(SelectedItemFontSizeProperty, value); }
            get { return (double)GetValue(SelectedItemFontSizeProperty); }
        }

        #endregion

        #endregion

        #region events

        /// <summary>
        /// Handlers attach with the Validating_EventHandler delegate type, which fixes the
        /// arguments they receive.
        /// </summary>
        public event Validating_EventHandler Validating;

        #endregion
    }
}
