/*
 * Builds the data template for one group of a data grid: a collapsible header bound to the group
 * item, then the group's rows and an optional summary row. The rows go into a one-column grid
 * whose row definitions come from the group. The summary cells take their column and row
 * definitions from the nearest enclosing SPDataGridForm, so their columns follow the form's own
 * layout. The header font size comes from that form's Scrollable value, passed through a converter
 * looked up first in this view's resources and then in the application's.
 */
namespace WelsaNia.Controls
{
    using Xamarin.Forms;

    public partial class SPDataGridForm : ContentView
    {
        /// <summary>
        /// Evaluated on every access. The view's own resources win; if they lack the key, the
        /// application indexer is used, and that throws when the key is missing there as well.
        /// </summary>
        private IValueConverter DataGridConverter =>
            (IValueConverter)(Resources.TryGetValue("SPDataGridConverter", out var converter)
                ? converter
                : Application.Current.Resources["SPDataGridConverter"]);

        private DataTemplate CreateGroupTemplate()
        {
            // The lambda runs once for each group item, so each group gets its own element tree,
            // and every binding without an explicit source resolves against that group item.
            return new DataTemplate(() =>
            {
                var groupLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0)
                };

                var groupContent = new SPContent();
                groupContent.SetBinding(SPContent.HeaderTextProperty, "Text");
                // Auto-expansion and header visibility both follow the same IsGroupVisible flag.
                groupContent.SetBinding(SPContent.HeaderAutoExpandProperty, "IsGroupVisible");
                groupContent.SetBinding(SPContent.IsHeaderVisibleProperty, "IsGroupVisible");
                groupContent.SetBinding(SPContent.ExpandedProperty, "IsGroupExpanded");
                groupContent.SetValue(SPContent.ExpandableIconRotationEnabledProperty, true);
                groupContent.SetValue(SPContent.HeaderContentPaddingProperty, new Thickness(0, 10));
                groupContent.SetDynamicResource(SPContent.HeaderTextColorProperty, "TextColorDark");
                groupContent.SetDynamicResource(SPContent.HeaderBackgroundColorProperty, "LightColor");
                // FindAncestor walks up the visual tree to the enclosing SPDataGridForm, and
                // "FontSize" tells the shared converter which value to derive from Scrollable.
                groupContent.SetBinding(SPContent.HeaderTextSizeProperty, new Binding(
                    "Scrollable",
                    converter: DataGridConverter,
                    converterParameter: "FontSize",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPDataGridForm))));
                groupContent.SetValue(SPContent.HeaderSeparatorIsVisibleProperty, true);
                groupContent.SetValue(SPContent.ExpandAnimationDurationProperty, 400d);

                var bodyLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    Spacing = 0
                };

                var rowsGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // Row count and row items both come from the group, while the single star column
                // gives each row template the full width.
                rowsGrid.SetBinding(Grid.RowDefinitionsProperty, "RowDefinitions");
                rowsGrid.SetBinding(BindableLayout.ItemsSourceProperty, "Rows");
                rowsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The method group is passed as the factory, so CreateRowTemplate runs once per
                // row item.
                BindableLayout.SetItemTemplate(rowsGrid, new DataTemplate(CreateRowTemplate));
                bodyLayout.Children.Add(rowsGrid);

                var resultLayout = new StackLayout
                {
                    Padding = new Thickness(0)
                };
                resultLayout.SetBinding(VisualElement.IsVisibleProperty, "ResultRow.Visible");

                var resultGrid = new Grid
                {
                    BackgroundColor = Color.DarkGray,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    ColumnSpacing = 2,
                    RowSpacing = 0
                };
                // Column definitions come from the form, not the group, so summary cells use the
                // same column layout as the form.
                resultGrid.SetBinding(Grid.ColumnDefinitionsProperty, new Binding(
                    "GridColumnDefinitions",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPDataGridForm))));
                resultGrid.SetBinding(Grid.RowDefinitionsProperty, new Binding(
                    "GridRowDefinitions",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPDataGridForm))));
                resultGrid.SetBinding(BindableLayout.ItemsSourceProperty, "ResultRow.Fields");
                // The cell template is built once per group instance and shared by every field of
                // its summary row.
                BindableLayout.SetItemTemplate(resultGrid, CreateNumberCellTemplate());
                resultLayout.Children.Add(resultGrid);

                bodyLayout.Children.Add(resultLayout);
                // The whole body becomes the content that expands and collapses with the header.
                groupContent.SetValue(SPContent.ContentProperty, bodyLayout);
                groupLayout.Children.Add(groupContent);
                return groupLayout;
            });
        }
    }
}
