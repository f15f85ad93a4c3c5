using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class SPCheckedDataGrid : StackLayout, IEditorControl
	{
        private sealed partial class pc
        {
            /// <summary>
            /// Builds the per-item row view: a separator line above a grid of field cells, bound to
            /// the item's RowIndex, Visible and RowColor.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var stackLayout = new StackLayout
                {
                    Padding = new Thickness(0.0),
                    Spacing = 0.0
                };
                Grid.SetColumn(stackLayout, 0);
                stackLayout.SetBinding(Grid.RowProperty, "RowIndex");
                stackLayout.SetBinding(VisualElement.IsVisibleProperty, "Visible");
                stackLayout.SetBinding(VisualElement.BackgroundColorProperty, "RowColor");

                // Any of the two inputs being true greys the row, so Enabled is inverted first to
                // make "disabled" count as true.
                var multiBinding = new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindResource("AnyTrueConverter")
                };
                multiBinding.Bindings.Add(new Binding("Enabled",
                    converter: (IValueConverter)FindResource("InverseBooleanConverter"),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPCheckedDataGrid))));
                multiBinding.Bindings.Add(new Binding("ReadOnly",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPCheckedDataGrid))));

                // The trigger compares against the string "True", relying on the binding
                // converting the AnyTrueConverter result to match; the grey background applies
                // while either the grid is disabled or read-only.
                var dataTrigger = new DataTrigger(typeof(StackLayout))
                {
                    Binding = multiBinding,
                    Value = "True"
                };
                dataTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.FromHex("#f4f4f4")
                });
                stackLayout.Triggers.Add(dataTrigger);

                var tapGestureRecognizer = new TapGestureRecognizer();
                // Every row shares the root's Row_Clicked handler; the tapped row is identified by
                // the sender.
                tapGestureRecognizer.Tapped += root.Row_Clicked;
                stackLayout.GestureRecognizers.Add(tapGestureRecognizer);

                var line = new Line
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 0.5
                };
                line.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightSeparatorColor");
                stackLayout.Children.Add(line);

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0.0),
                    ColumnSpacing = 2.0,
                    RowSpacing = 0.0
                };
                // Column and row definitions come from the ancestor SPCheckedDataGrid, so every
                // row shares the same column layout as the header.
                grid.SetBinding(Grid.ColumnDefinitionsProperty, new Binding("GridColumnDefinitions",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPCheckedDataGrid))));
                grid.SetBinding(Grid.RowDefinitionsProperty, new Binding("GridHeaderRowDefinitions",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPCheckedDataGrid))));
                grid.SetBinding(BindableLayout.ItemsSourceProperty, "Fields");
                BindableLayout.SetItemTemplateSelector(grid, (DataTemplateSelector)FindResource("spCheckedDataGridRowFieldTemplateSelector"));
                stackLayout.Children.Add(grid);

                return stackLayout;
            }

            private object FindResource(string key)
            {
                // Resources are searched from root upward through parents, so the nearest
                // definition of a key wins over outer ones and the application level.
                for (Element element = root; element != null; element = element.Parent)
                {
                    if (element is VisualElement visualElement && visualElement.Resources != null
                        && visualElement.Resources.TryGetValue(key, out object value))
                        return value;
                }

                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;

                // Returns null when no key is found; the casts at the call sites then yield null
                // converters or selectors rather than failing here.
                return null;
            }
        }
    }
}
