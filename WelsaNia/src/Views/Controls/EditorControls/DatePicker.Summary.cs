using Xamarin.Forms;

namespace WelsaNia.Views.Controls.EditorControls {

    /// <summary>
    /// Custom Date selection control.
    /// This control opens a date picker dialog.
    /// </summary>
    public partial class DatePicker : StackLayout, IEditorControl
    {
	}
}
