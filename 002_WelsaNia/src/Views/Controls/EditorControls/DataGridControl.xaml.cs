using WelsaNia.Controls;
using WelsaNia.Converter;
using WelsaNia.Fonts;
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
            return new Binding(path, mode, converter,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPCheckedDataGrid)));
        }
    }
}
