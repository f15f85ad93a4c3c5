/*
 * Builds, in code, a data-grid editor control: a tappable caption with a help icon, a header grid
 * of column cells, a separator and a grid of rows, followed by a shimmer busy bar and lists of
 * validation warnings and errors. Almost every value binds back to the control's own properties
 * through FromControl. BindableLayout turns DataGridColumns and DataGridRows into views, and each
 * item is placed in its grid cell by its RowIndex and ColumnIndex. Row views come from
 * RowTemplate, which keeps a reference to the control. Through it, RowTemplate finds the
 * converters and the template selector registered at the start of InitializeComponent and sends
 * row taps to Row_Clicked.
 */
using WelsaNia.Controls;
using WelsaNia.Converter;
using WelsaNia.Fonts;
using WelsaNia.Resources;
using Syncfusion.XForms.Shimmer;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class SPCheckedDataGrid
        : StackLayout, IEditorControl
    {
        /// <summary>
        /// Builds the layout in code: converters and templates are registered in Resources first,
        /// then caption, grid, shimmer, warnings and errors are added in that order.
        /// </summary>
        private void InitializeComponent()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            var stringIsNullBooleanConverter = new StringIsNullBooleanConverter();

            Resources.Add("LocalesConverter", new LocalesConverter());
            Resources.Add("SPCheckedDataGridConverter", new SPCheckedDataGridConverter());
            Resources.Add("InverseBooleanConverter", new InverseBooleanConverter());
            Resources.Add("StringIsNullBooleanConverter", stringIsNullBooleanConverter);
            Resources.Add("IsZeroConverter", new IsZeroConverter());
            Resources.Add("AllTrueConverter", new AllTrueConverter());
            Resources.Add("AnyTrueConverter", new AnyTrueConverter());
            Resources.Add("AnyFalseConverter", new AnyFalseConverter());

            var labelTemplate = new DataTemplate(CreateLabelTemplateContent);
            Resources.Add("labelTemplate", labelTemplate);

            var checkBoxTemplate = new DataTemplate(CreateCheckBoxTemplateContent);
            Resources.Add("checkBoxTemplate", checkBoxTemplate);

            Resources.Add("spCheckedDataGridRowFieldTemplateSelector", new SPCheckedDataGridRowFieldTemplateSelector
            {
                LabelTemplate = labelTemplate,
                CheckBoxTemplate = checkBoxTemplate
            });

            // Caption with help icon
            var captionLabel = new SPMLabel
            {
                Padding = new Thickness(1, 2, 0, 2)
            };
            captionLabel.SetBinding(SPMLabel.TextProperty, FromControl("Caption"));
            captionLabel.SetBinding(Label.TextColorProperty, FromControl("CaptionColor"));
            captionLabel.SetBinding(Label.FontSizeProperty, FromControl("CaptionFontSize"));
            captionLabel.SetBinding(Label.FontAttributesProperty, FromControl("CaptionFontAttributes"));

            var helpLabel = new SPMLabel
            {
                Padding = new Thickness(1, 0)
            };
            helpLabel.SetValue(SPMLabel.IconProperty, IconFontCode.Help);
            helpLabel.SetBinding(Label.FontSizeProperty, FromControl("CaptionFontSize"));
            helpLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");
            helpLabel.SetBinding(VisualElement.IsVisibleProperty, FromControl("HelpText", converter: stringIsNullBooleanConverter));

            var captionTap = new TapGestureRecognizer();
            captionTap.Tapped += Info_Click;

            var captionLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                Orientation = StackOrientation.Horizontal
            };
            captionLayout.SetBinding(View.HorizontalOptionsProperty, FromControl("CaptionHorizontalOption"));
            captionLayout.SetBinding(VisualElement.IsVisibleProperty, FromControl("Caption", converter: stringIsNullBooleanConverter));
            captionLayout.GestureRecognizers.Add(captionTap);
            captionLayout.Children.Add(captionLabel);
            captionLayout.Children.Add(helpLabel);

            // Column headers
            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                ColumnSpacing = 2,
                RowSpacing = 0
            };
            headerGrid.SetBinding(Grid.ColumnDefinitionsProperty, FromControl("GridColumnDefinitions", BindingMode.OneWay));
            headerGrid.SetBinding(Grid.RowDefinitionsProperty, FromControl("GridRowDefinitions", BindingMode.OneWay));
            headerGrid.SetBinding(BindableLayout.ItemsSourceProperty, FromControl("DataGridColumns", BindingMode.TwoWay));
            BindableLayout.SetItemTemplate(headerGrid, new DataTemplate(CreateColumnTemplateContent));

            var separator = new Line
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 0.5
            };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightSeparatorColor");

            // Rows
            var rowsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            rowsGrid.SetBinding(Grid.RowDefinitionsProperty, FromControl("GridRowDefinitions"));
            rowsGrid.SetBinding(BindableLayout.ItemsSourceProperty, FromControl("DataGridRows"));
            rowsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            BindableLayout.SetItemTemplate(rowsGrid, new DataTemplate(CreateRowTemplateContent));

            var gridLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0)
            };
            gridLayout.Children.Add(headerGrid);
            gridLayout.Children.Add(separator);
            gridLayout.Children.Add(rowsGrid);

            var contentLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };
            contentLayout.SetBinding(VisualElement.BackgroundColorProperty, FromControl("ControlColor"));
            contentLayout.Children.Add(captionLayout);
            contentLayout.Children.Add(gridLayout);

            Children.Add(contentLayout);

            // Busy indicator
            var shimmerView = new ShimmerView
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1
            };
            Grid.SetColumn(shimmerView, 0);
            Grid.SetRow(shimmerView, 0);

            var shimmerContent = new Grid
            {
                Padding = new Thickness(0)
            };
            shimmerContent.Children.Add(shimmerView);

            var shimmer = new SfShimmer
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                AnimationDuration = 1200,
                Type = ShimmerTypes.Article,
                CustomView = shimmerContent
            };
            shimmer.SetBinding(SfShimmer.IsActiveProperty, FromControl("IsBusy"));
            shimmer.SetBinding(VisualElement.IsVisibleProperty, FromControl("IsBusy"));
            shimmer.SetDynamicResource(SfShimmer.ColorProperty, "LightColor");
            shimmer.SetDynamicResource(SfShimmer.WaveColorProperty, "PrimaryColor");

            var busyLayout = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1
            };
            busyLayout.Children.Add(shimmer);

            Children.Add(busyLayout);

            // Validation messages
            var warningsLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 2
            };
            warningsLayout.SetBinding(BindableLayout.ItemsSourceProperty, FromControl("ValidationWarnings"));
            BindableLayout.SetItemTemplate(warningsLayout, new DataTemplate(CreateValidationWarningTemplateContent));

            Children.Add(warningsLayout);

            var errorsLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 2
            };
            errorsLayout.SetBinding(BindableLayout.ItemsSourceProperty, FromControl("ValidationErrors"));
            BindableLayout.SetItemTemplate(errorsLayout, new DataTemplate(CreateValidationErrorTemplateContent));

            Children.Add(errorsLayout);
        }

        /// <summary>
        /// Bindings resolve against the nearest ancestor SPCheckedDataGrid rather than the
        /// BindingContext, so templates and children read the control's own properties whatever
        /// data context they inherit.
        /// </summary>
        private static Binding FromControl(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null)
        {
            // The default mode lets each target property use its own default binding mode, and a
            // null converter passes values through unchanged. Until the target is attached under
            // an SPCheckedDataGrid, the binding has no source.
            return new Binding(path, mode, converter,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPCheckedDataGrid)));
        }

        // Builders of the items that InitializeComponent uses as templates: cell label, row
        // check box, column header, row and the warning and error lines
        private object CreateLabelTemplateContent() => CellTemplate.CreateContent();
        /// <summary>
        /// Each call creates a new CheckBoxTemplate and hands it this control, so every check-box
        /// cell gets its own builder.
        /// </summary>
        private object CreateCheckBoxTemplateContent() => new CheckBoxTemplate { parentValues = new object[] { this } }.LoadDataTemplate();
        /// <summary>
        /// A new column DataTemplate is created for every header item, because
        /// CreateColumnInfoTemplate builds one on each call.
        /// </summary>
        private object CreateColumnTemplateContent() => CreateColumnInfoTemplate().CreateContent();
        /// <summary>
        /// root is set in the initializer, before LoadDataTemplate runs, because LoadDataTemplate
        /// reads root for resource lookup and for the tap handler.
        /// </summary>
        private object CreateRowTemplateContent() => new RowTemplate { root = this }.LoadDataTemplate();
        private object CreateValidationWarningTemplateContent() => WarningMessageTemplate.CreateContent();
        private object CreateValidationErrorTemplateContent() => ErrorMessageTemplate.CreateContent();

        #region Templates

        /// <summary>
        /// One shared template builds a fresh label per cell; each label reads its text, grid row
        /// and column from the bound cell's DisplayValue, RowIndex and ColumnIndex.
        /// </summary>
        private static readonly DataTemplate CellTemplate = new DataTemplate(() =>
        {
            // The template is static, so every SPCheckedDataGrid instance shares it, and it uses
            // no instance state.
            var label = new SPMLabel
            {
                Padding = new Thickness(0, 2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            // ColumnIndex places the label in the row's inner grid, whose columns come from
            // GridColumnDefinitions; a cell with ColumnIndex 2 lands in the third column.
            label.SetBinding(Grid.ColumnProperty, "ColumnIndex");
            label.SetBinding(Grid.RowProperty, "RowIndex");
            label.SetBinding(SPMLabel.TextProperty, "DisplayValue");
            // Dynamic resource, so the colour follows later changes to TextColorDark.
            label.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            // Font size binds to Constants.Current rather than the cell, so it ignores the cell's
            // binding context.
            label.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));
            return label;
        });

        #endregion

        /// <summary>
        /// This is an instance method rather than a static field because it reads this control's
        /// Resources and hooks InfoColumn_Click.
        /// </summary>
        DataTemplate CreateColumnInfoTemplate()
        {
            return new DataTemplate(() =>
            {
                // The bound header item exposes a Column object whose Label and HelpText fill this
                // cell.
                var labelText = new SPMLabel
                {
                    VerticalOptions = LayoutOptions.Start,
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                labelText.SetBinding(SPMLabel.TextProperty, "Column.Label");
                labelText.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
                // Like the body cells, the header text size binds to FontSize_Micro on
                // Constants.Current instead of the item.
                labelText.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: WelsaNia.Resources.Constants.Current));

                // The icon's size is fixed once, from the Micro named size, when the template
                // runs; unlike the label text, it is not bound.
                var helpIcon = new SPMLabel
                {
                    Padding = new Thickness(1, 0),
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(SPMLabel))
                };
                helpIcon.SetValue(SPMLabel.IconProperty, IconFontCode.Help);
                helpIcon.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");

                // The converter is looked up first in this control's resources, then in the
                // application's; if neither has it, the binding gets no converter.
                object converter = null;
                // InitializeComponent registers this key on the control before any template runs,
                // so the application-level lookup is only a fallback.
                if(!Resources.TryGetValue("StringIsNullBooleanConverter", out converter))
                    Application.Current?.Resources.TryGetValue("StringIsNullBooleanConverter", out converter);

                // With the converter, the help icon's visibility follows whether the column has
                // help text.
                helpIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("Column.HelpText", converter: converter as IValueConverter));

                // Text and icon sit side by side, so the help icon follows the column label.
                var labelStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(labelStack, 0);
                Grid.SetRow(labelStack, 0);
                labelStack.Children.Add(labelText);
                labelStack.Children.Add(helpIcon);

                // The inner grid and its children ignore input, so a tap anywhere in the cell
                // reaches the cell's own gesture recognizer.
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    InputTransparent = true,
                    CascadeInputTransparent = true,
                    Padding = new Thickness(0),
                    ColumnSpacing = 2
                };
                // A single star column with an auto row lets the label stack fill the cell's
                // width, while the height follows the wrapped text.
                grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.Children.Add(labelStack);

                var cell = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0, 2)
                };
                // Position in the parent grid comes from the bound item's ColumnIndex and
                // RowIndex.
                cell.SetBinding(Grid.ColumnProperty, "ColumnIndex");
                cell.SetBinding(Grid.RowProperty, "RowIndex");

                var tap = new TapGestureRecognizer();
                // Every header cell shares InfoColumn_Click; the tapped cell StackLayout arrives
                // as the sender.
                tap.Tapped += InfoColumn_Click;
                cell.GestureRecognizers.Add(tap);

                cell.Children.Add(grid);

                return cell;
            });
        }

        private sealed partial class RowTemplate
        {
            /// <summary>
            /// Builds the per-item row view: a separator line above a grid of field cells, bound to
            /// the item's RowIndex, Visible and RowColor.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // No padding or spacing, so the separator line sits flush against the field grid.
                var stackLayout = new StackLayout
                {
                    Padding = new Thickness(0.0),
                    Spacing = 0.0
                };
                // The rows grid has a single star column, so each row always takes column 0 and
                // spans the full width.
                Grid.SetColumn(stackLayout, 0);
                // RowIndex selects the row in the rows grid, whose RowDefinitions bind to the
                // control's GridRowDefinitions.
                stackLayout.SetBinding(Grid.RowProperty, "RowIndex");
                stackLayout.SetBinding(VisualElement.IsVisibleProperty, "Visible");
                stackLayout.SetBinding(VisualElement.BackgroundColorProperty, "RowColor");

                // Any of the two inputs being true greys the row, so Enabled is inverted first to
                // make "disabled" count as true.
                var multiBinding = new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindResource("AnyTrueConverter")
                };
                // Enabled and ReadOnly are read from the ancestor control rather than from the row
                // item, so every row greys out together.
                multiBinding.Bindings.Add(new Binding("Enabled",
                    converter: (IValueConverter)FindResource("InverseBooleanConverter"),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPCheckedDataGrid))));
                // No converter is applied here, because ReadOnly being true already means the row
                // should grey out.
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
                // This grey background applies only while the trigger's condition holds.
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

                // Each row begins with a 0.5-high line that uses the same colour resource as the
                // separator under the header.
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
                // Row heights inside a row come from GridHeaderRowDefinitions, while the outer
                // rows grid uses GridRowDefinitions.
                grid.SetBinding(Grid.RowDefinitionsProperty, new Binding("GridHeaderRowDefinitions",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPCheckedDataGrid))));
                // Each entry of the row's Fields becomes one cell, positioned by its own
                // ColumnIndex and RowIndex.
                grid.SetBinding(BindableLayout.ItemsSourceProperty, "Fields");
                // The selector registered in InitializeComponent picks LabelTemplate or
                // CheckBoxTemplate for each field.
                BindableLayout.SetItemTemplateSelector(grid, (DataTemplateSelector)FindResource("spCheckedDataGridRowFieldTemplateSelector"));
                stackLayout.Children.Add(grid);

                return stackLayout;
            }

            /// <summary>
            /// Lookup starts at root, so root must be set first; with a null root, only application
            /// resources are searched.
            /// </summary>
            private object FindResource(string key)
            {
                // Resources are searched from root upward through parents, so the nearest
                // definition of a key wins over outer ones and the application level.
                for (Element element = root; element != null; element = element.Parent)
                {
                    // Only VisualElements are checked along the parent chain, so non-visual
                    // parents are passed over.
                    if (element is VisualElement visualElement && visualElement.Resources != null
                        && visualElement.Resources.TryGetValue(key, out object value))
                        return value;
                }

                // Application is not reached through the parent loop, so its resources are checked
                // separately here.
                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;

                // Returns null when no key is found; the casts at the call sites then yield null
                // converters or selectors rather than failing here.
                return null;
            }
        }

        private sealed partial class RowTemplate
        {
            /// <summary>
            /// Set by CreateRowTemplateContent; it is both the starting point for FindResource and
            /// the owner of the Row_Clicked handler that every row uses.
            /// </summary>
            internal SPCheckedDataGrid root;
        }
    }
}
