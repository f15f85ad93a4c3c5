/*
 * Declares the bindable properties of this partial form control: the grid data, the column count,
 * the row and column layout definitions, the column and row-group collections, and flags for busy,
 * scrolling and view changes. The DataGrid, ColumnCount and Scrollable properties each name a
 * callback that Xamarin.Forms runs when the value changes.
 */
using NorbeRio;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using WelsaNia.Views.Controls.EditorControls;

namespace WelsaNia.Controls
{
    public partial class SPDataGridForm : ContentView
    {

        #region Bindable Properties

        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create("IsBusy", typeof(bool), typeof(SPDataGridForm), false, BindingMode.OneWay, null);

        /// <summary>
        /// TwoWay, so a value the control writes here also flows back to the bound source.
        /// </summary>
        public static readonly BindableProperty DataGridProperty =
          BindableProperty.Create("DataGrid", typeof(DataGridDisplay), typeof(SPDataGridForm), null, BindingMode.TwoWay, null, DataGrid_PropertyChanged);

        /// <summary>
        /// Defaults to 4 columns; TwoWay lets the control push a changed count back to its binding.
        /// </summary>
        public static readonly BindableProperty ColumnCountProperty =
            BindableProperty.Create("ColumnCount", typeof(int), typeof(SPDataGridForm), 4, BindingMode.TwoWay, null, ColumnCount_PropertyChanged);

        /// <summary>
        /// This one collection, created once when the type is first used, is the default value
        /// shared by every instance that does not set its own.
        /// </summary>
        public static readonly BindableProperty GridColumnDefinitionsProperty =
            BindableProperty.Create("GridColumnDefinitions", typeof(ColumnDefinitionCollection), typeof(SPDataGridForm), new ColumnDefinitionCollection(), BindingMode.OneWay, null);

        public static readonly BindableProperty GridRowDefinitionsProperty =
            BindableProperty.Create("GridRowDefinitions", typeof(RowDefinitionCollection), typeof(SPDataGridForm), new RowDefinitionCollection(), BindingMode.OneWay, null);

        public static readonly BindableProperty DataGridColumnsProperty =
            BindableProperty.Create("DataGridColumns", typeof(ObservableCollection<SPDataGridColumn>), typeof(SPDataGridForm), null, BindingMode.OneWay, null);

        public static readonly BindableProperty DataGridRowGroupsProperty =
            BindableProperty.Create("DataGridRowGroups", typeof(ObservableCollection<SPDataGridRowGroup>), typeof(SPDataGridForm), null, BindingMode.OneWay, null);

        /// <summary>
        /// Scrolling is on by default.
        /// </summary>
        public static readonly BindableProperty ScrollableProperty =
            BindableProperty.Create("Scrollable", typeof(bool), typeof(SPDataGridForm), true, BindingMode.OneWay, null, Scrollable_PropertyChanged);

        public static readonly BindableProperty IsViewChangeableProperty =
            BindableProperty.Create("IsViewChangeable", typeof(bool), typeof(SPDataGridForm), false, BindingMode.OneWay, null);

        #endregion
    }
}
