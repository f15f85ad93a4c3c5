/*
 * A Xamarin.Forms view that turns a DataGridDisplay into header cells, grid definitions and
 * grouped rows, and lets the user sort, filter and switch between a wrapped and a scrollable
 * layout. The change callbacks for DataGrid, ColumnCount and Scrollable all end in UpdateDataGrid,
 * which rebuilds everything from the current DataGrid. In wrapped mode visible columns fill
 * ColumnCount slots and wrap onto further header rows; in scrollable mode they sit in a single row
 * and get measured widths. Sorting and filtering do not rebuild anything: they only rewrite
 * RowIndex and Visible flags on the rows already built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using NorbeRio;
using WelsaNia.Converter;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPDataGridForm : ContentView
    {
        /// <summary>
        /// Number of pending debounced searches: each text change adds one and each delayed task
        /// removes one, so only the task that brings it back to zero runs the filter.
        /// </summary>
        int searchCount = 0;
        #region - Properties -
        /// <summary>
        /// Raised around the rebuild that follows a Scrollable change, so that bindings can show a
        /// busy state while it runs.
        /// </summary>
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        /// <summary>
        /// PropertyChanged
        /// </summary>
        private static void DataGrid_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as SPDataGridForm).UpdateDataGrid();
        }

        /// <summary>
        /// Source model; columns, row groups and the Sortable and GroupExpanded flags are all read
        /// from here on each rebuild.
        /// </summary>
        public DataGridDisplay DataGrid
        {
            get => (DataGridDisplay)GetValue(DataGridProperty);
            set => SetValue(DataGridProperty, value);
        }

        /// <summary>
        /// PropertyChanged
        /// </summary>
        private static void ColumnCount_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as SPDataGridForm).UpdateDataGrid();
        }

        /// <summary>
        /// Number of column slots per header row in wrapped mode; the display-info handler sets it
        /// to 4, 8 or 12 depending on idiom and orientation.
        /// </summary>
        public int ColumnCount
        {
            get => (int)GetValue(ColumnCountProperty);
            set => SetValue(ColumnCountProperty, value);
        }

        public ColumnDefinitionCollection GridColumnDefinitions
        {
            get => (ColumnDefinitionCollection)GetValue(GridColumnDefinitionsProperty);
            set => SetValue(GridColumnDefinitionsProperty, value);
        }

        public RowDefinitionCollection GridRowDefinitions
        {
            get => (RowDefinitionCollection)GetValue(GridRowDefinitionsProperty);
            set => SetValue(GridRowDefinitionsProperty, value);
        }

        public ObservableCollection<SPDataGridColumn> DataGridColumns
        {
            get => (ObservableCollection<SPDataGridColumn>)GetValue(DataGridColumnsProperty);
            set => SetValue(DataGridColumnsProperty, value);
        }

        public ObservableCollection<SPDataGridRowGroup> DataGridRowGroups
        {
            get => (ObservableCollection<SPDataGridRowGroup>)GetValue(DataGridRowGroupsProperty);
            set => SetValue(DataGridRowGroupsProperty, value);
        }

        /// <summary>
        /// PropertyChanged
        /// </summary>
        private async static void Scrollable_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The rebuild only runs when the value really flips and a DataGrid is present. The
            // awaits hand control back to the UI loop between raising IsBusy, rebuilding and
            // clearing it.
            var dataGrid = bindable as SPDataGridForm;

            if (dataGrid != null && dataGrid.DataGrid != null)
            {
                if (!oldValue.Equals(newValue))
                {
                    dataGrid.IsBusy = true;
                    dataGrid.OnPropertyChanged("ScrollableText");
                    await Task.Delay(120);
                    dataGrid.UpdateDataGrid();
                    await Task.Delay(120);
                    dataGrid.IsBusy = false;
                }
            }
        }

        public bool Scrollable
        {
            get => (bool)GetValue(ScrollableProperty);
            set => SetValue(ScrollableProperty, value);
        }

        /// <summary>
        /// Computed from Scrollable on every read with no stored value, so bindings see a new text
        /// only when a change notification is raised for it by name, as the Scrollable callback
        /// does.
        /// </summary>
        public string ScrollableText
        {
            get => Scrollable
                ? StringLocator.Current.T("Andere.Mobile.DataGrid.Button.Kompakt", " - ")
                : StringLocator.Current.T("Andere.Mobile.DataGrid.Button.Normal", " - ");
        }

        /// <summary>
        /// Bound in the constructor to Constants.Current.GridScrollableMode through
        /// IsEqualConverter with parameter 2.
        /// </summary>
        public bool IsViewChangeable
        {
            get => (bool)GetValue(IsViewChangeableProperty);
            set => SetValue(IsViewChangeableProperty, value);
        }
        #endregion - Properties -

        /// <summary>
        /// SPDataGridForm
        /// </summary>
        public SPDataGridForm()
        {
            InitializeComponent();
            // Header cells come from SortHeaderTemplate, with this view as root so their taps
            // reach this control.
            BindableLayout.SetItemTemplate(columnGrid, new DataTemplate(new SortHeaderTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate));
            BindableLayout.SetItemTemplate(rowGroupStack, CreateGroupTemplate());

            SetBinding(IsViewChangeableProperty, new Binding(nameof(Constants.GridScrollableMode), converter: new IsEqualConverter(), converterParameter: 2, mode: BindingMode.Default, source: Constants.Current));
            // Initial mode comes from GridScrollableMode equal to 1; if DataGrid is still null
            // here, the Scrollable callback does nothing.
            Scrollable = Constants.Current.GridScrollableMode == 1;

            // The static display event holds the handler only through a weak reference, so it does
            // not keep this view alive; once the view is collected, the handler unsubscribes
            // itself on the next event.
            var weakSelf = new WeakReference<SPDataGridForm>(this);
            EventHandler<DisplayInfoChangedEventArgs> handler = null;
            handler = (object o, DisplayInfoChangedEventArgs e) =>
            {
                if (!weakSelf.TryGetTarget(out var self))
                {
                    DeviceDisplay.MainDisplayInfoChanged -= handler;
                    return;
                }

                // Example: a phone in portrait gets 4 slots per header row and in landscape 8; any
                // other idiom gets 8 or 12. ColumnCount is not set here until the first
                // display-info change.
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    if (e.DisplayInfo.Orientation == DisplayOrientation.Portrait)
                        self.ColumnCount = 4;
                    else
                        self.ColumnCount = 8;
                }
                else
                {
                    if (e.DisplayInfo.Orientation == DisplayOrientation.Portrait)
                        self.ColumnCount = 8;
                    else
                        self.ColumnCount = 12;
                }
            };
            DeviceDisplay.MainDisplayInfoChanged += handler;
        }

        /// <summary>
        /// Builds the column headers; their taps go to root, and resources are looked up in
        /// parentValues before the application's.
        /// </summary>
        private sealed partial class SortHeaderTemplate
        {
            internal SPDataGridForm root;
            internal object[] parentValues;
        }

        #region - Methods -
        /// <summary>
        /// Order matters: row fields are built by walking DataGridColumns, and the grid definitions
        /// must exist before MeasureColumnsWidth writes into them by index.
        /// </summary>
        private void UpdateDataGrid()
        {
            LoadDataGridColumns();
            LoadGridDefinitions();
            LoadDataGridRowGroups();

            if (Scrollable && DataGridColumns != null)
                MeasureColumnsWidth();
        }

        /// <summary>
        /// Hidden columns are skipped, so ColumnIndex counts visible columns only. Example:
        /// ColumnCount 4, six visible columns, wrapped mode gives positions (0,0) (1,0) (2,0) (3,0)
        /// (0,1) (1,1); scrollable mode gives indexes 0 to 5, all in row 0.
        /// </summary>
        private void LoadDataGridColumns()
        {
            DataGridColumns = null;

            if (DataGrid == null)
                return;

            var count = 0;
            var rowIndex = 0;
            var columns = new List<SPDataGridColumn>();

            foreach (var column in DataGrid.Columns)
            {
                if (column.Visible)
                {
                    var alignment = column.Alignment == DataField.FieldAlignment.Right ? TextAlignment.End : column.Alignment == DataField.FieldAlignment.Center ? TextAlignment.Center : TextAlignment.Start;

                    // In wrapped mode, alignment from the model is kept only when
                    // GridAllowAlignment is set; otherwise every column starts left.
                    if (!Scrollable && !Constants.Current.GridAllowAlignment)
                        alignment = TextAlignment.Start;

                    columns.Add(new SPDataGridColumn
                    {
                        Column = column,
                        ColumnIndex = count,
                        RowIndex = rowIndex,
                        Sort = SPDataGridColumn.SortMode.Default,
                        TextAlignment = alignment
                    });
                    count++;

                    if (count == ColumnCount && !Scrollable)
                    {
                        count = 0;
                        rowIndex++;
                    }
                }
            }

            DataGridColumns = new ObservableCollection<SPDataGridColumn>(columns);
        }

        /// <summary>
        /// Example: six columns with ColumnCount 4 in wrapped mode gives min(6,4)=4 star columns
        /// and ceil(6/4)=2 auto-height rows; scrollable mode gives six columns and one row. With no
        /// columns, both collections stay empty.
        /// </summary>
        private void LoadGridDefinitions()
        {
            #region - Columns -
            var colCollection = new ColumnDefinitionCollection();
            var colCount = 0;

            if (DataGridColumns != null)
            {
                if (Scrollable)
                    colCount = DataGridColumns.Count();
                else
                    colCount = Math.Min(DataGridColumns.Count(), ColumnCount);
            }

            for (int i = 0; i < colCount; i++)
            {
                colCollection.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
            }

            GridColumnDefinitions = colCollection;
            #endregion - Columns -

            #region - Rows -
            var rowCollection = new RowDefinitionCollection();
            var rowCount = 0;

            if (DataGridColumns != null)
            {
                if (DataGridColumns.Count() > ColumnCount && !Scrollable)
                    rowCount = Convert.ToInt32(Math.Ceiling((double)DataGridColumns.Count() / ColumnCount));
                else
                    rowCount = 1;
            }

            for (int i = 0; i < rowCount; i++)
            {
                rowCollection.Add(new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Auto)
                });
            }

            GridRowDefinitions = rowCollection;
            #endregion - Rows -
        }

        /// <summary>
        /// Groups without a label get no header text and a hidden header. The first group is always
        /// expanded; later ones follow DataGrid.GroupExpanded. A result row, when present, is built
        /// with the same field mapping as ordinary rows, at index 0.
        /// </summary>
        private void LoadDataGridRowGroups()
        {
            DataGridRowGroups = null;

            if (DataGrid == null)
                return;

            var rowGroups = new List<SPDataGridRowGroup>();

            foreach (var rowGroup in DataGrid.RowGroups)
            {
                rowGroups.Add(new SPDataGridRowGroup
                {
                    Text = !string.IsNullOrEmpty(rowGroup.Label) ? rowGroup.Label + ": " + rowGroup.DisplayValue : null,
                    IsGroupVisible = !string.IsNullOrEmpty(rowGroup.Label),
                    IsGroupExpanded = rowGroups.Count == 0 || DataGrid.GroupExpanded,
                    Rows = GetDataGridRows(rowGroup),
                    ResultRow = rowGroup.ResultRow == null ? null : new SPDataGridRow { DefaultRowIndex = 0, RowIndex = 0, Fields = GetDataGridRowFields(rowGroup.ResultRow) }
                });
            }

            DataGridRowGroups = new ObservableCollection<SPDataGridRowGroup>(rowGroups);
        }

        /// <summary>
        /// Each column starts at a quarter of the display width. When the current page is a
        /// BaseContentPage, the longest text by character count among the header label and that
        /// column's values is measured in an offscreen label on the page, plus 10 padding and 10
        /// more when sorting is enabled.
        /// </summary>
        private void MeasureColumnsWidth()
        {
            foreach (var column in DataGridColumns)
            {
                var index = DataGridColumns.IndexOf(column);
                var colWidth = DeviceDisplayInfo.Current.Width / 4d;

                if (App.Current.CurrentPage is BaseContentPage page)
                {
                    //get longest text column
                    var longestColumnText = column.Column.Label;

                    foreach (var rowGroup in DataGridRowGroups)
                    {
                        foreach (var row in rowGroup.Rows)
                        {
                            // The position in DataGridColumns matches the field position, because
                            // GetDataGridRowFields builds fields in DataGridColumns order.
                            if (row.Fields[index].DisplayValue.Length > longestColumnText.Length)
                                longestColumnText = row.Fields[index].DisplayValue;
                        }
                    }

                    var label = new SPMLabel
                    {
                        Text = longestColumnText,
                        FontSize = Constants.Current.FontSize_Normal,
                        FontAttributes = FontAttributes.Bold
                    };

                    page.SPContentInvisible = label;

                    var size = label.Measure(page.Width, page.Height, MeasureFlags.IncludeMargins).Request;

                    colWidth = size.Width + 10 + (DataGrid.Sortable ? 10 : 0);
                }

                GridColumnDefinitions[index].Width = new GridLength(colWidth, GridUnitType.Absolute);
            }

            // Example: measured widths 80, 100 and 60 give 240 + 3*8 = 264; with a display width
            // of 400 the window width is 350, which is larger, so all columns revert to star
            // widths and the view asks for 350.
            var fullWidth = GridColumnDefinitions.Sum(x => x.Width.Value) + GridColumnDefinitions.Count * 8;
            var windowWidth = DeviceDisplayInfo.Current.Width - 50;

            if (windowWidth > fullWidth)
            {
                foreach (var item in GridColumnDefinitions)
                    item.Width = new GridLength(1, GridUnitType.Star);

                WidthRequest = windowWidth;
            }

            // Widths were changed on the same collection object, so a change notification is
            // raised by name to make the binding pick them up.
            OnPropertyChanged("GridColumnDefinitions");
        }

        private ObservableCollection<SPDataGridRow> GetDataGridRows(DataGridDisplayRowGroup rowGroup)
        {
            var rows = new List<SPDataGridRow>();
            var count = 0;

            foreach (var row in rowGroup.Rows)
            {
                rows.Add(new SPDataGridRow
                {
                    DefaultRowIndex = count,
                    RowIndex = count,
                    Fields = GetDataGridRowFields(row)
                });
                count++;
            }

            return new ObservableCollection<SPDataGridRow>(rows);
        }

        /// <summary>
        /// One field per visible column, in DataGridColumns order, carrying that column's grid
        /// position and alignment. Values are looked up by the column's index in the full
        /// DataGrid.Columns list, because source rows are indexed over all columns, hidden ones
        /// included.
        /// </summary>
        private ObservableCollection<SPDataGridRowField> GetDataGridRowFields(DataGridDisplayRow row)
        {
            var fields = new List<SPDataGridRowField>();

            foreach (var column in DataGridColumns)
            {
                fields.Add(new SPDataGridRowField
                {
                    ColumnIndex = column.ColumnIndex,
                    RowIndex = column.RowIndex,
                    DisplayValue = row.Fields[DataGrid.Columns.IndexOf(column.Column)].DisplayValue,
                    Value = row.Fields[DataGrid.Columns.IndexOf(column.Column)].Value,
                    TextAlignment = column.TextAlignment,
                });
            }

            return new ObservableCollection<SPDataGridRowField>(fields);
        }

        /// <summary>
        /// Each tap moves the column from Default to Asc to Desc and back to Default, and resets
        /// every other column to Default. Only RowIndex is rewritten; the Rows collections keep
        /// their order, so the layout has to place rows by RowIndex.
        /// </summary>
        public void SortColumn(SPDataGridColumn column)
        {
            foreach (var col in DataGridColumns)
            {
                if (col != column)
                    col.Sort = SPDataGridColumn.SortMode.Default;
            }

            switch (column.Sort)
            {
                case SPDataGridColumn.SortMode.Default:
                    column.Sort = SPDataGridColumn.SortMode.Asc;
                    break;

                case SPDataGridColumn.SortMode.Asc:
                    column.Sort = SPDataGridColumn.SortMode.Desc;
                    break;

                case SPDataGridColumn.SortMode.Desc:
                    column.Sort = SPDataGridColumn.SortMode.Default;
                    break;
            }

            foreach (var group in DataGridRowGroups)
            {
                IEnumerable<SPDataGridRow> sortGroup;

                if (column.Sort == SPDataGridColumn.SortMode.Asc)
                    sortGroup = group.Rows.OrderBy(x => x.Fields[DataGridColumns.IndexOf(column)].Value).Select(x => x);
                else if (column.Sort == SPDataGridColumn.SortMode.Desc)
                    sortGroup = group.Rows.OrderByDescending(x => x.Fields[DataGridColumns.IndexOf(column)].Value).Select(x => x);
                else
                    sortGroup = group.Rows.OrderBy(x => x.DefaultRowIndex).Select(x => x);

                var rowIndex = 0;

                foreach (var row in sortGroup.ToList())
                {
                    row.RowIndex = rowIndex;
                    rowIndex++;
                }
            }
        }

        /// <summary>
        /// An empty or null term shows every row, result row and labelled group header. Any other
        /// term hides headers and result rows and keeps a row visible when any field's DisplayValue
        /// or formatted Value contains the term, ignoring case; e.g. term "12" matches a field
        /// whose Value is the number 12.
        /// </summary>
        public void FilterRows(string term)
        {
            term = (term ?? "").ToLower();

            foreach (var group in DataGridRowGroups)
            {
                group.IsGroupVisible = !string.IsNullOrEmpty(group.Text) && string.IsNullOrEmpty(term);

                if (group.ResultRow != null)
                    group.ResultRow.Visible = string.IsNullOrEmpty(term);

                foreach (var row in group.Rows)
                {
                    if (string.IsNullOrEmpty(term))
                        row.Visible = true;
                    else
                        row.Visible = row.Fields.Any(x => (x.DisplayValue ?? "").ToLower().Contains(term) || string.Format("{0}", x.Value).ToLower().Contains(term));
                }
            }
        }
        #endregion - Methods -

        #region - Event Handlers -
        /// <summary>
        /// The tapped header is a StackLayout whose BindingContext is its SPDataGridColumn; the
        /// sort then runs on a background task.
        /// </summary>
        private void Sort_Clicked(object sender, EventArgs e)
        {
            if (sender is StackLayout layout)
            {
                if (layout.BindingContext is SPDataGridColumn column)
                {
                    Task.Factory.StartNew(() =>
                    {
                        SortColumn(column);
                    });
                }
            }
        }

        /// <summary>
        /// Debounce example: three changes within two seconds raise the count to 3; the first two
        /// tasks drop it to 2 and 1 and stop, and the last reaches 0, filters with the box's
        /// current text, then runs the box animation on the main thread.
        /// </summary>
        private void Search_TextChanged(object sender, EventArgs e)
        {
            if (sender is Views.Controls.EditorControls.TextBox txtBox)
            {
                searchCount += 1;

                Task.Factory.StartNew(async () =>
                {
                    await Task.Delay(2000);
                    searchCount -= 1;

                    if (searchCount == 0)
                    {
                        FilterRows(txtBox.Text);

                        await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
                        {
                            txtBox?.ExecuteAnimation();
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Flipping the value fires the Scrollable callback, which refreshes the button text and
        /// rebuilds the grid.
        /// </summary>
        private void Scrollable_Tappeed(object sender, EventArgs e)
        {
            Scrollable = !Scrollable;
        }
        #endregion - Event Handlers -
    }
}
