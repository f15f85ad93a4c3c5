/*
 * Builds the template for numeric grid cells: each cell becomes a label placed in the grid by the
 * item's ColumnIndex and RowIndex, showing its DisplayValue, with padding and font size taken from
 * the enclosing SPDataGridForm's Scrollable value.
 */
using Xamarin.Forms;

namespace WelsaNia.Controls
{
	public partial class SPDataGridForm : ContentView
	{
        private DataTemplate CreateNumberCellTemplate()
        {
            // The factory lambda runs once per realized cell, so every cell gets its own label
            // instance.
            return new DataTemplate(() =>
            {
                SPMLabel label = new();
                // These attached Grid properties only position the label when its parent is a
                // Grid.
                label.SetBinding(Grid.ColumnProperty, new Binding("ColumnIndex"));
                label.SetBinding(Grid.RowProperty, new Binding("RowIndex"));
                label.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding("TextAlignment"));
                // Padding and font size come from the Scrollable value of the nearest
                // SPDataGridForm ancestor, not from the cell item. The shared
                // SPDataGridConverter picks the output from ConverterParameter, "RowPadding" here.
                label.SetBinding(Label.PaddingProperty, new Binding("Scrollable", converter: (IValueConverter)Application.Current.Resources["SPDataGridConverter"]) { Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPDataGridForm)), ConverterParameter = "RowPadding" });
                label.HorizontalOptions = label.VerticalOptions = LayoutOptions.FillAndExpand;
                label.SetBinding(SPMLabel.TextProperty, "DisplayValue");
                // A dynamic resource reference updates the text color whenever the TextColorDark
                // resource is replaced.
                label.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
                // Uses the same ancestor source and converter as padding, selecting font size via
                // FontSizeText.
                label.SetBinding(Label.FontSizeProperty, new Binding("Scrollable", converter: (IValueConverter)Application.Current.Resources["SPDataGridConverter"]) { Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPDataGridForm)), ConverterParameter = "FontSizeText" });
                // Long values wrap onto further lines instead of being cut off.
                label.LineBreakMode = LineBreakMode.WordWrap;
                return label;
            });
        }
	}
}
