/*
 * Part of a date editor control that reports itself as a date-time editor and builds a template
 * showing each error message as a small bulleted label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ENUMS;
using WelsaNia.Controls;

namespace WelsaNia.Views.Controls.EditorControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatePicker : StackLayout, IEditorControl
    {
        bool _editing;
        bool _readonly;
        bool _required;
        bool _isGridRows = false;

        public eControlType ControlType { get { return eControlType.DATETIME; } }

        public DatePicker() {
            InitializeComponent();
        }

        static DataTemplate CreateErrorItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new SPMLabel();
                // Binding to "." uses the item itself, so an item "Required" shows as "•
                // Required".
                label.SetBinding(Label.TextProperty, new Binding(".", stringFormat: "• {0}"));
                // A dynamic resource keeps the color in step if "ErrorColor" is replaced at
                // runtime.
                label.SetDynamicResource(Label.TextColorProperty, "ErrorColor");
                label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                return label;
            });
        }
    }
}
