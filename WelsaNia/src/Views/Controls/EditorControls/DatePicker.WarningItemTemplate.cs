/*
 * Builds a DataTemplate that renders each validation warning as a small bulleted label, colored by
 * the "WarningColor" resource.
 */
namespace WelsaNia.Views.Controls.EditorControls;

using WelsaNia.Controls;
using Xamarin.Forms;

public partial class DatePicker : StackLayout, IEditorControl
{
	private DataTemplate CreateValidationWarningTemplate()
	{
		return new DataTemplate(() =>
		{
			var label = new SPMLabel();
			// Path "." binds the item itself, so a warning "Required" displays as "• Required".
			label.SetBinding(SPMLabel.TextProperty, new Binding(".", stringFormat: "• {0}"));
			label.SetDynamicResource(Label.TextColorProperty, "WarningColor");
			label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof( Label ));
			return label;
		});
	}
}
