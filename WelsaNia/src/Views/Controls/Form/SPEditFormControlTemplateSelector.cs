/*
 * Picks the control template for each field of an edit form from the field's kind and, for choice
 * fields, from how many options it has and how long their labels are. Xamarin.Forms calls
 * OnSelectTemplate for each item, and the template properties must be set before then.
 */
using NorbeRio;
using System.Linq;
using Xamarin.Forms;

namespace WelsaNia.Views.Controls.Form
{
    public class SPEditFormControlTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextBoxTemplate { get; set; }
        public DataTemplate TextBoxPasswordTemplate { get; set; }
        public DataTemplate TextEditorTemplate { get; set; }
        public DataTemplate CheckBoxTemplate { get; set; }
        public DataTemplate ComboBoxTemplate { get; set; }
        public DataTemplate ToggleButtonTemplate { get; set; }
        public DataTemplate DatePickerTemplate { get; set; }
        public DataTemplate FilePickerTemplate { get; set; }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The item is expected to be a DataField, since its Type is read straight away.
            var field = item as DataField;
            switch (field.Type)
            {
                // All three choice kinds follow one rule: five options, or any label of 16 or more
                // characters, gives the combo box, while four short options still give toggle
                // buttons.
                case DataField.FieldType.Dropdown:
                case DataField.FieldType.Flag:
                case DataField.FieldType.Multiselect:
                    // For now assume this type I want to use a picker form for
                    if (field.DataSource.Count > 4 || field.DataSource.Any(x => x.DisplayText.Length > 15))
                    {
                        // Render these as a picker form item
                        return ComboBoxTemplate;
                    }
                    else
                    {
                        return ToggleButtonTemplate;
                    }
                case DataField.FieldType.FilePick:
                    return FilePickerTemplate;
                case DataField.FieldType.PasswordTextbox:
                    return TextBoxPasswordTemplate;
                case DataField.FieldType.LongText:
                    // Use the textEditor template
                    return TextEditorTemplate;
                case DataField.FieldType.Boolean:
                    return CheckBoxTemplate;
                // Any other kind falls back on the value type, so a DateTime field gets a date
                // picker and everything else a plain text box.
                default:
                    if (field.DataType == DataField.ValueType.DateTime)
                    {
                        return DatePickerTemplate;
                    }
                    else
                    {
                        return TextBoxTemplate;
                    }
            }
        }
    }
}
