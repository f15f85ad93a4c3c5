/*
 * Registers the bindable properties of the TextBox editor control with Xamarin.Forms, giving each
 * one a name, a value type, a default and, for several, a change callback defined elsewhere in the
 * partial class. __InitComponentRuntime loads the control's XAML and then finds the entry field
 * and the clear and password buttons by name, so those fields stay unset until it has run.
 * CreateWarningItemTemplate builds a data template that shows each warning string as a small
 * bulleted label in the warning color.
 */
namespace WelsaNia.Views.Controls.EditorControls {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime;
    using Xamarin.Forms;
    using NorbeRio;
    using Fonts;

    
    public partial class TextBox : StackLayout, IEditorControl {
        #region constructors
        /// <summary>
        /// Runs once, before the type is first used, so every property field assigned here exists
        /// before any instance reads or sets a value through it.
        /// </summary>
        static TextBox() {
            NameProperty = BindableProperty.Create("Name", typeof(string), typeof(TextBox));
            // Visible defaults to true, so a new control shows until told otherwise, and
            // Visible_Changed reacts to each later change.
            VisibleProperty = BindableProperty.Create("Visible", typeof(bool), typeof(TextBox), true, propertyChanged: Visible_Changed);

            EnabledProperty = BindableProperty.Create("Enabled", typeof(bool), typeof(TextBox), true);

            IsBusyProperty = BindableProperty.Create("IsBusy", typeof(bool), typeof(TextBox), false);

            ReadOnlyProperty = BindableProperty.Create("ReadOnly", typeof(bool), typeof(TextBox), false);

            CaptionProperty = BindableProperty.Create("Caption", typeof(string), typeof(TextBox));
            
            HelpTextProperty = BindableProperty.Create("HelpText", typeof(string), typeof(TextBox));
            RequiredProperty = BindableProperty.Create("Required", typeof(bool), typeof(TextBox), false);

            ValidationErrorsProperty = BindableProperty.Create("ValidationErrors", typeof(IEnumerable<string>), typeof(TextBox));
            ValidationWarningsProperty = BindableProperty.Create("ValidationWarnings", typeof(IEnumerable<string>), typeof(TextBox));

            ControlColorProperty = BindableProperty.Create("ControlColor", typeof(Color), typeof(TextBox), Color.Transparent);

            BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(TextBox), Color.Transparent);
            
            CaptionColorProperty = BindableProperty.Create("CaptionColor", typeof(Color), typeof(TextBox), default(Color));

            CaptionAlignmentProperty = BindableProperty.Create("CaptionAlignment", typeof(TextAlignment), typeof(TextBox), TextAlignment.Start, propertyChanged: CaptionAlignment_PropertyChanged);
            CaptionFontAttributesProperty = BindableProperty.Create("CaptionFontAttributes", typeof(FontAttributes), typeof(TextBox), FontAttributes.None);
            // The default caption size is the platform's named Caption size for a Label. TwoWay
            // mode lets a size set on the control flow back to the binding source.
            CaptionFontSizeProperty = BindableProperty.Create("CaptionFontSize", typeof(double), typeof(TextBox), Device.GetNamedSize(NamedSize.Caption, typeof(Label)), BindingMode.TwoWay);

            CustomKeyboardProperty = BindableProperty.Create("CustomKeyboard", typeof(bool), typeof(TextBox), false, propertyChanged: CustomKeyboard_Changed);
            // String is the default value type, and ValueType_Changed runs whenever the type is
            // switched.
            ValueTypeProperty = BindableProperty.Create("ValueType", typeof(NorbeRio.DataField.ValueType), typeof(TextBox), NorbeRio.DataField.ValueType.String
                , propertyChanged: ValueType_Changed);
            TextProperty = BindableProperty.Create("Text", typeof(string), typeof(TextBox), default(string), propertyChanged: Text_Changed);

            SliderEnabledProperty = BindableProperty.Create("SliderEnabled", typeof(bool), typeof(TextBox), true);
            SliderValueProperty = BindableProperty.Create("SliderValue", typeof(double), typeof(TextBox), 0.0, propertyChanged: SliderValue_Changed);
            // MinVal and MaxVal share Val_PropertyChanged, so a change to either bound goes
            // through the same handler.
            MinValProperty = BindableProperty.Create("MinVal", typeof(double?), typeof(TextBox), null, propertyChanged: Val_PropertyChanged);
            MaxValProperty = BindableProperty.Create("SliderMaxVal", typeof(double?), typeof(TextBox), null, propertyChanged: Val_PropertyChanged);
            // SliderStep uses the same SliderValue_Changed handler as SliderValue, so changing the
            // step re-runs the slider value handling.
            SliderStepProperty = BindableProperty.Create("SliderStep", typeof(double?), typeof(TextBox), null, propertyChanged: SliderValue_Changed);

            // By default the clear button follows the WhileEditing setting.
            ClearButtonVisibilityProperty = BindableProperty.Create("ClearButtonVisibility", typeof(ClearButtonVisibilityTypes), typeof(TextBox), ClearButtonVisibilityTypes.WhileEditing, propertyChanged: ClearButtonVisibility_Changed);

            IconProperty = BindableProperty.Create("Icon", typeof(IconFontCode), typeof(TextBox), IconFontCode.None);
            IconColorProperty = BindableProperty.Create("IconColor", typeof(Color), typeof(TextBox), default(Color));
            

            MaskProperty = BindableProperty.Create("Mask", typeof(string), typeof(TextBox));

            PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(TextBox));
            PlaceholderColorProperty = BindableProperty.Create("PlaceholderColor", typeof(Color), typeof(TextBox), default(Color));

            IsPasswordProperty = BindableProperty.Create("IsPassword", typeof(bool), typeof(TextBox), default(bool));

            // IsPasswordActive starts as true even though IsPassword starts as false.
            IsPasswordActiveProperty = BindableProperty.Create("IsPasswordActive", typeof(bool), typeof(TextBox), true);

        }
        #endregion

        void __InitComponentRuntime() {
            // The XAML must be loaded first, because the named elements only exist afterwards and
            // FindByName would otherwise find nothing.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(TextBox));
            TextBoxEntry = this.FindByName<WelsaNia.Views.Controls.BaseControls.BaseEntry>("TextBoxEntry");
            ButtonClear = this.FindByName<WelsaNia.Controls.SPButton>("ButtonClear");
            ButtonPassword = this.FindByName<WelsaNia.Controls.SPButton>("ButtonPassword");
        }

        static DataTemplate CreateWarningItemTemplate() {
            return new DataTemplate(() => {
                var label = new WelsaNia.Controls.SPMLabel();
                // The path "." binds to the item itself, which is each warning string, and the
                // format adds a bullet, so "Too long" is shown as "• Too long".
                label.SetBinding(WelsaNia.Controls.SPMLabel.TextProperty, new Binding(".", stringFormat: "• {0}"));
                // A dynamic resource is used so the label picks up the current "WarningColor"
                // resource, including any change to it made at runtime.
                label.SetDynamicResource(Label.TextColorProperty, "WarningColor");
                // The font uses the platform's Micro named size for this label, which keeps
                // warnings smaller than the caption.
                label.FontSize = Device.GetNamedSize(NamedSize.Micro, label);
                return label;
            });
        }
    }
}
