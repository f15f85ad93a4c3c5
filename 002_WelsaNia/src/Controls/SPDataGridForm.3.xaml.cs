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
        /// Two-way binding; every new grid runs DataGrid_PropertyChanged.
        /// </summary>
        public static readonly BindableProperty DataGridProperty =
          BindableProperty.Create("DataGrid", typeof(DataGridDisplay), typeof(SPDataGridForm), null, BindingMode.TwoWay, null, DataGrid_PropertyChanged);

        public static readonly BindableProperty ColumnCountProperty =
            BindableProperty.Create("ColumnCount", typeof(int), typeof(SPDataGridForm), 4, BindingMode.TwoWay, null, ColumnCount_PropertyChanged);

        /// <summary>
        /// This default collection is created once and shared by every form that never sets its own
        /// value.
        /// </summary>
        public static readonly BindableProperty GridColumnDefinitionsProperty =
            BindableProperty.Create("GridColumnDefinitions", typeof(ColumnDefinitionCollection), typeof(SPDataGridForm), new ColumnDefinitionCollection(), BindingMode.OneWay, null);

        public static readonly BindableProperty GridRowDefinitionsProperty =
            BindableProperty.Create("GridRowDefinitions", typeof(RowDefinitionCollection), typeof(SPDataGridForm), new RowDefinitionCollection(), BindingMode.OneWay, null);

        public static readonly BindableProperty DataGridColumnsProperty =
            BindableProperty.Create("DataGridColumns", typeof(ObservableCollection<SPDataGridColumn>), typeof(SPDataGridForm), null, BindingMode.OneWay, null);

        public static readonly BindableProperty DataGridRowGroupsProperty =
            BindableProperty.Create("DataGridRowGroups", typeof(ObservableCollection<SPDataGridRowGroup>), typeof(SPDataGridForm), null, BindingMode.OneWay, null);

        public static readonly BindableProperty ScrollableProperty =
            BindableProperty.Create("Scrollable", typeof(bool), typeof(SPDataGridForm), true, BindingMode.OneWay, null, Scrollable_PropertyChanged);

        public static readonly BindableProperty IsViewChangeableProperty =
            BindableProperty.Create("IsViewChangeable", typeof(bool), typeof(SPDataGridForm), false, BindingMode.OneWay, null);

        #endregion

        #region Events

        /// <summary>
        /// Async void because property-changed callbacks must return void; an exception thrown here
        /// cannot be awaited by the caller.
        /// </summary>
        private async static void Scrollable_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var form = bindable as SPDataGridForm;
            // The change is ignored when no grid is bound yet or the value is unchanged, so
            // setting the same value never triggers a rebuild.
            if (form == null || form.DataGrid == null || oldValue.Equals(newValue))
                return;

            form.IsBusy = true;
            form.OnPropertyChanged(nameof(form.ScrollableText));
            // The pause lets the busy state and the new ScrollableText reach the screen before the
            // rebuild, which blocks the UI thread, starts.
            await Task.Delay(120);

            form.UpdateDataGrid();
            // A second pause keeps the busy state visible until the rebuilt layout has had a
            // chance to render.
            await Task.Delay(120);
            
            form.IsBusy = false;
        }

        #endregion
    }
}
