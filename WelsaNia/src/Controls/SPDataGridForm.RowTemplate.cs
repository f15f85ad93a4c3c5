/*
 * Builds the view for one data grid row: a vertical stack with a thin separator line above a grid
 * of field cells. Row position, visibility, background and cells bind to the row item, while
 * spacing and column and row definitions bind to the enclosing SPDataGridForm, so every row lines
 * up. FindConverter supplies the converters by resource key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace WelsaNia.Controls
{
    public partial class SPDataGridForm : ContentView
    {
        readonly object focusedViewLock = new object();

        View CreateRowTemplate()
        {
            var rowLayout = new StackLayout();
            Grid.SetColumn(rowLayout, 0);
            // Places the row in the outer grid's row given by the item's RowIndex.
            rowLayout.SetBinding(Grid.RowProperty, "RowIndex");
            rowLayout.SetBinding(IsVisibleProperty, "Visible");
            // The background color is computed from RowIndex by the shared converter, with
            // "RowColor" as its parameter.
            rowLayout.SetBinding(BackgroundColorProperty,
                new Binding("RowIndex", converter: FindConverter(this, "SPDataGridConverter"), converterParameter: "RowColor"));
            rowLayout.Padding = new Thickness(0);
            rowLayout.Spacing = 0;

            var separator = new Line
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 0.5
            };
            separator.SetDynamicResource(BackgroundColorProperty, "LightSeparatorColor");
            rowLayout.Children.Add(separator);

            var fieldsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0)
            };
            // The source is the ancestor form, not the row item, so spacing follows the form's
            // Scrollable flag.
            fieldsGrid.SetBinding(Grid.ColumnSpacingProperty,
                new Binding("Scrollable",
                    converter: FindConverter(this, "SPDataGridConverter"),
                    converterParameter: "ColumnSpacing",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPDataGridForm))));
            fieldsGrid.RowSpacing = 0;
            fieldsGrid.SetBinding(Grid.ColumnDefinitionsProperty,
                new Binding("GridColumnDefinitions",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPDataGridForm))));
            fieldsGrid.SetBinding(Grid.RowDefinitionsProperty,
                new Binding("GridRowDefinitions",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPDataGridForm))));
            fieldsGrid.SetBinding(BindableLayout.ItemsSourceProperty, "Fields");
            // Each item in Fields gets a view built by CreateNumberCellTemplate.
            BindableLayout.SetItemTemplate(fieldsGrid, CreateNumberCellTemplate());
            rowLayout.Children.Add(fieldsGrid);

            return rowLayout;
        }

        static IValueConverter FindConverter(Element element, string key)
        {
            // Walks from the given element up through its parents. The first VisualElement whose
            // Resources holds the key wins, and if that value is not a converter the result is
            // null without searching further.
            for (var current = element; current != null; current = current.Parent)
            {
                if (current is VisualElement visual && visual.Resources.TryGetValue(key, out var value))
                    return value as IValueConverter;
            }

            // Falls back to application resources. Without an Application this is skipped.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue as IValueConverter;

            // A null converter leaves bound values unconverted.
            return null;
        }
    }
}
