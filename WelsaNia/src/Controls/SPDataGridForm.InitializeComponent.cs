/*
 * Builds the data grid form in code and runs its text search. The layout stacks four parts: a
 * search box, a scroll area, a busy indicator and a tappable label. The scroll area holds a column
 * header grid and a stack of row groups, both filled from item templates. Every binding resolves
 * against the BindingContext of the nearest enclosing SPDataGridForm. Typing in the box runs
 * SearchEntry, which sets ContainsSearchString on each row in DataGrid.RowGroups. Tapping the
 * label turns search on, or turns it off through SearchBackButton, which clears the text and
 * resets the search columns.
 */
using WelsaNia.Converter;
using WelsaNia.Extensions;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Views.Controls.EditorControls;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using static WelsaNia.Fonts.MaterialFontCode;
using static WelsaNia.Views.Controls.NavigationFunction.NavIconButton;

namespace WelsaNia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPDataGridForm : ContentView
    {
        #region Fields

        /// <summary>
        /// The search entry above the grid.
        /// </summary>
        private TextBox txtSearch;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SPDataGridForm" /> class.
        /// Used for binding.
        /// </summary>
        public SPDataGridForm()
        {
            // This must run before any search method, because txtSearch is only assigned while the
            // layout is built and the search methods dereference it.
            this.InitializeComponent();
        }

        #endregion

        #region Layout

        /// <summary>
        /// Builds the layout of the form.
        /// </summary>
        private void InitializeComponent()
        {
            var localesConverter = new LocalesConverter();
            var dataGridConverter = new SPDataGridConverter();
            var inverseBooleanConverter = new InverseBooleanConverter();
            var allTrueConverter = new AllTrueConverter();

            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.FillAndExpand;
            this.Resources.Add("LocalesConverter", localesConverter);
            this.Resources.Add("SPDataGridConverter", dataGridConverter);
            this.Resources.Add("InverseBooleanConverter", inverseBooleanConverter);
            this.Resources.Add("AllTrueConverter", allTrueConverter);

            var rootStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0d,
                Padding = new Thickness(0d)
            };

            // Search bar
            var searchGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0d, 0d, 0d, 5d),
                ColumnSpacing = 5d
            };
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            this.txtSearch = new TextBox();
            this.txtSearch.SetBinding(VisualElement.IsVisibleProperty, CreateFormBinding("DataGrid.Searchable"));
            this.txtSearch.SetValue(Grid.ColumnProperty, 0);
            this.txtSearch.SetValue(Grid.RowProperty, 0);
            this.txtSearch.TextChanged += this.Search_TextChanged;
            this.txtSearch.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            this.txtSearch.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            this.txtSearch.SetValue(Layout.PaddingProperty, new Thickness(0d));
            this.txtSearch.SetValue(TextBox.IconProperty, WelsaNia.Fonts.IconFontCode.Search);
            this.txtSearch.SetBinding(TextBox.PlaceholderProperty, new Binding("Locales", BindingMode.Default, localesConverter, "Andere.DataGrid.Suchbegriff_eingeben", null, StringLocator.Current));
            this.txtSearch.SetValue(TextBox.BorderColorProperty, Color.LightGray);
            searchGrid.Children.Add(this.txtSearch);
            rootStack.Children.Add(searchGrid);

            // Grid content
            var scrollView = new ScrollView
            {
                Padding = new Thickness(0d),
                Orientation = ScrollOrientation.Vertical,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Always
            };
            scrollView.SetBinding(VisualElement.IsVisibleProperty, CreateFormBinding("IsBusy", BindingMode.Default, inverseBooleanConverter));

            var scrollableTrigger = new DataTrigger(typeof(ScrollView))
            {
                Binding = CreateFormBinding("Scrollable"),
                Value = true
            };
            scrollableTrigger.Setters.Add(new Setter { Property = ScrollView.OrientationProperty, Value = ScrollOrientation.Horizontal });
            scrollableTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = true });
            scrollView.Triggers.Add(scrollableTrigger);

            var notScrollableTrigger = new DataTrigger(typeof(ScrollView))
            {
                Binding = CreateFormBinding("Scrollable"),
                Value = false
            };
            notScrollableTrigger.Setters.Add(new Setter { Property = ScrollView.OrientationProperty, Value = ScrollOrientation.Vertical });
            notScrollableTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = Device.RuntimePlatform != Device.Android });
            scrollView.Triggers.Add(notScrollableTrigger);

            var contentStack = new StackLayout
            {
                Padding = new Thickness(0d, 0d, 0d, 5d)
            };

            var columnGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0d),
                RowSpacing = 0d
            };
            columnGrid.SetBinding(Grid.ColumnSpacingProperty, CreateFormBinding("Scrollable", BindingMode.Default, dataGridConverter, "ColumnSpacing"));
            columnGrid.SetBinding(Grid.ColumnDefinitionsProperty, CreateFormBinding("GridColumnDefinitions", BindingMode.OneWay));
            columnGrid.SetBinding(Grid.RowDefinitionsProperty, CreateFormBinding("GridRowDefinitions", BindingMode.OneWay));
            columnGrid.SetBinding(BindableLayout.ItemsSourceProperty, CreateFormBinding("DataGridColumns", BindingMode.TwoWay));
            var columnTemplateLoader = new et { root = this };
            var columnTemplate = new DataTemplate(columnTemplateLoader.LoadDataTemplate);
            columnTemplateLoader.parentValues = new object[] { columnTemplate, columnGrid, contentStack, scrollView, rootStack, this };
            BindableLayout.SetItemTemplate(columnGrid, columnTemplate);
            contentStack.Children.Add(columnGrid);

            var separator = new Line
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 0.5
            };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightSeparatorColor");
            contentStack.Children.Add(separator);

            var rowGroupStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0d),
                Spacing = 0d
            };
            rowGroupStack.SetBinding(BindableLayout.ItemsSourceProperty, CreateFormBinding("DataGridRowGroups"));
            var rowGroupTemplateLoader = new eu { root = this };
            var rowGroupTemplate = new DataTemplate(rowGroupTemplateLoader.LoadDataTemplate);
            rowGroupTemplateLoader.parentValues = new object[] { rowGroupTemplate, rowGroupStack, contentStack, scrollView, rootStack, this };
            BindableLayout.SetItemTemplate(rowGroupStack, rowGroupTemplate);
            contentStack.Children.Add(rowGroupStack);

            scrollView.Content = contentStack;
            rootStack.Children.Add(scrollView);

            // Busy indicator
            var busyIndicator = new ActivityIndicator
            {
                IsEnabled = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 30d,
                WidthRequest = 30d
            };
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, CreateFormBinding("IsBusy"));
            busyIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "PrimaryColor");
            rootStack.Children.Add(busyIndicator);

            // Scrollable toggle
            var scrollableLabel = new SPMLabel();
            scrollableLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Small", source: Constants.Current));
            scrollableLabel.SetValue(Label.PaddingProperty, new Thickness(0d, 6d, 0d, 4d));
            scrollableLabel.SetBinding(SPMLabel.TextProperty, CreateFormBinding("ScrollableText"));
            scrollableLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            scrollableLabel.SetValue(Label.TextDecorationsProperty, TextDecorations.Underline);
            var scrollableVisibility = new MultiBinding { Converter = allTrueConverter };
            scrollableVisibility.Bindings.Add(CreateFormBinding("IsViewChangeable"));
            scrollableVisibility.Bindings.Add(CreateFormBinding("IsBusy", BindingMode.Default, inverseBooleanConverter));
            scrollableLabel.SetBinding(VisualElement.IsVisibleProperty, scrollableVisibility);
            var scrollableTap = new TapGestureRecognizer();
            scrollableTap.Tapped += this.Scrollable_Tappeed;
            scrollableLabel.GestureRecognizers.Add(scrollableTap);
            rootStack.Children.Add(scrollableLabel);

            this.Content = rootStack;
        }

        /// <summary>
        /// Creates a binding to the binding context of the enclosing form.
        /// </summary>
        /// <param name="path">The binding path.</param>
        /// <param name="mode">The binding mode.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="converterParameter">The converter parameter.</param>
        /// <returns>The binding.</returns>
        private static Binding CreateFormBinding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null)
        {
            // FindAncestorBindingContext lets elements inside item templates, whose own
            // BindingContext is a column or row item, still reach form-level paths such as IsBusy
            // or DataGrid.Searchable.
            return new Binding(path, mode, converter, converterParameter, null, new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SPDataGridForm)));
        }

        #endregion

        #region Messure

        /// <summary>
        /// Called when [re measure].
        /// </summary>
        public void OnReMeasureForm()
        {
            // This only marks the form's size as stale, so the layout measures it again on its
            // next pass.
            this.InvalidateMeasure();
        }

        #endregion

        #region Searchbar

        /// <summary>
        /// Handles the Clicked event of the Back control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void Back_Clicked(object sender, EventArgs e)
        {
            this.SearchBackButton();
        }

        /// <summary>
        /// The logic when the back button was clicked.
        /// </summary>
        public void SearchBackButton()
        {
            // When search is already off nothing happens, so a second call leaves the box and
            // columns as they are.
            if (this.DataGrid.Searchable == true)
            {
                this.txtSearch.Focus();
                // The box uses the tiny font while it is empty, and SearchEntry switches it back
                // to the small font once text is typed.
                this.txtSearch.FontSize = Constants.Current.FontSize_Tiny;
                this.txtSearch.Text = string.Empty;

                // Searchable is turned off only after the text has been cleared. Clearing the text
                // raises TextChanged, and SearchEntry marks every row as matching when the text is empty.
                this.DataGrid.Searchable = false;
                this.DataGrid.ResetSearchColumns();
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the Search control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void Search_TextChanged(object sender, EventArgs e)
        {
            // Each change to the text scans every row of every group again.
            this.SearchEntry();
        }

        /// <summary>
        /// The SearchEntryFunction.
        /// </summary>
        public void SearchEntry()
        {
            // An empty search text marks every row as matching again, so clearing the box
            // shows all rows.
            if (!string.IsNullOrEmpty(this.txtSearch.Text) && this.DataGrid.Searchable)
            {
                this.txtSearch.FontSize = Constants.Current.FontSize_Small;
                this.txtSearch.TextColor = Constants.Current.PrimaryColor;
                // Matching ignores case and looks for a substring in each cell's ToString text.
                // For example, the text "ab" matches a row holding "Cabin", and "10" matches the
                // number 2010.
                foreach (DataGridRowGroup item in this.DataGrid.RowGroups)
                {
                    foreach (DataGridRow item2 in item.Rows)
                    {
                        // Null cells are ignored when matching, because Value.ToString() would
                        // throw on them.
                        if (item2.DataGridCells.Any(s => s.Value != null && s.Value.ToString().ToLower().Contains(this.txtSearch.Text.ToLower())))
                        {
                            item2.ContainsSearchString = true;
                        }
                        else
                        {
                            // The flag is reset explicitly, so a row that matched an earlier,
                            // shorter text is hidden once it no longer matches.
                            item2.ContainsSearchString = false;
                        }
                    }
                }
            }
            else if (string.IsNullOrEmpty(this.txtSearch.Text))
            {
                // This branch does not check Searchable. When the text is not empty but search is
                // off, neither branch runs and the rows keep their previous flags.
                foreach (DataGridRowGroup item in this.DataGrid.RowGroups)
                {
                    foreach (DataGridRow item2 in item.Rows)
                    {
                        item2.ContainsSearchString = true;
                    }
                }
            }
        }

        #endregion

        #region ScrollableLabelTapped

        /// <summary>
        /// Handles the Tappeed event of the Scrollable control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void Scrollable_Tappeed(object sender, EventArgs e)
        {
            if (this.DataGrid.Searchable == false)
            {
                // Turning search on only flips the flag; the box becomes visible through its
                // binding to DataGrid.Searchable.
                this.DataGrid.Searchable = true;
            }
            else
            {
                // Turning search off goes through SearchBackButton, so the text is cleared and the
                // search columns are reset, not just hidden.
                this.SearchBackButton();
            }
        }

        #endregion
    }
}
