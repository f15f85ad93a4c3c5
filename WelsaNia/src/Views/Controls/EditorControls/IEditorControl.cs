/*
 * Declares the contract shared by editor controls: naming, enabled, read-only, busy and visible
 * flags, caption text and styling, and validation results held as lists of errors and warnings.
 * The value is written through SetValue and read back through the read-only Value property.
 * Validate can raise the Validating event and takes a flag that defaults to true.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace WelsaNia.Views.Controls.EditorControls
{
    /// <summary>
    /// Interface IEditorControl
    /// </summary>
    public interface IEditorControl
    {
        event Validating_EventHandler Validating;

        string Name { get; set; }

        bool Enabled { get; set; }

        bool ReadOnly { get; set; }

        bool IsBusy { get; set; }

        bool Visible { get; set; }

        string Caption { get; set; }

        string HelpText { get; set; }

        object Value { get; }

        bool Required { get; set; }

        IEnumerable<string> ValidationErrors { get; set; }

        IEnumerable<string> ValidationWarnings { get; set; }

        void Validate(bool invokeEvent = true);

        void SetValue(object value);

        Color CaptionColor { get; set; }

        Color ControlColor { get; set; }

        TextAlignment CaptionAlignment { get; set; }
        FontAttributes CaptionFontAttributes { get; set; }

        /// <summary>
        /// The XAML type converter lets markup give CaptionFontSize as a named size as well as a
        /// number.
        /// </summary>
        [Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
        double CaptionFontSize { get; set; }
    }

    /// <summary>
    /// Handlers receive the editor control that raises the event together with a value.
    /// </summary>
    public delegate void Validating_EventHandler(IEditorControl sender, object value);
}
