/*
 * Hosts a DataForm and a ReadOnly flag as bindable properties of a Xamarin.Forms view. Assigning
 * DataForm through its CLR setter puts the form's fields into row-then-column order before storing
 * it. The validating handler writes an editor control's current value, and a file picker's file,
 * back into the field whose Name matches the control's.
 */
using NorbeRio;
using WelsaNia.Extensions;
using WelsaNia.Views.Controls.EditorControls;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.Form
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPEditForm : ContentView
    {
        /// <summary>
        /// DataFormProperty
        /// </summary>
        public static readonly BindableProperty DataFormProperty =
            BindableProperty.Create(
                "DataForm",
                typeof(DataForm),
                typeof(SPEditForm),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        public SPEditForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataForm
        /// </summary>
        public DataForm DataForm
        {
            get { return (DataForm)GetValue(DataFormProperty); }
            set
            {
                var dataform = value;
                // Sorts by Row, then by Col within a row, and replaces Fields with a new list, so
                // fields at (1,0), (0,2), (0,1) end up as (0,1), (0,2), (1,0). Bindings set the
                // value through SetValue directly, so this step runs only for assignments made in
                // code.
                dataform.Fields = dataform.Fields.OrderBy(x => x.Row).ThenBy(x => x.Col).ToList();
                SetValue(DataFormProperty, dataform);
            }
        }

        /// <summary>
        /// ReadOnlyProperty
        /// </summary>
        public static readonly BindableProperty ReadOnlyProperty =
            BindableProperty.Create(
                "ReadOnly",
                typeof(bool),
                typeof(SPEditForm),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// ReadOnly
        /// </summary>
        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set
            {
                SetValue(ReadOnlyProperty, value);
            }
        }

        private void Control_Validating(IEditorControl sender, object value)
        {
            // Only the first field with a matching name is updated, and with no match the call
            // does nothing.
            var field = DataForm.Fields.FirstOrDefault(x => x.Name == sender.Name);
            if (field != null)
            {
                field.Value = sender.Value;

                if (sender is FilePicker filePicker)
                {
                    field.File = filePicker.File;
                }
            }
        }
    }
}
