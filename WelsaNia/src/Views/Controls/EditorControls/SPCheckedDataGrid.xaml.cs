/*
 * An editor control that shows a CheckedDataGrid as rows the user can tick, and carries the tick
 * state as a semicolon-separated string with one "1" or "0" per row. Assigning DataGrid rebuilds
 * everything: first the column layout, placed four slots per header row, then the Grid row and
 * column definitions, then the rows, whose field cells copy their positions from the columns. A
 * row tap toggles its IsChecked within the grid's MaxCheckCount and then runs Validate. Validate
 * refreshes the disabled styling and raises Validating unless SetValue is in progress.
 */
using WelsaNia.Controls;
using WelsaNia.Resources;
using WelsaNia.Tools;
using NorbeRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SPCheckedDataGrid : StackLayout, IEditorControl
	{
		/// <summary>
		/// Raised by Validate with the current Value, but only when invokeEvent is true and the
		/// Required check did not already fail.
		/// </summary>
		public event Validating_EventHandler Validating;
		#region Bindable Properties        
		public static readonly BindableProperty NameProperty = BindableProperty.Create("Name", typeof(string), typeof(SPCheckedDataGrid), null);
		public string Name { get => (string)GetValue(NameProperty); set => SetValue(NameProperty, value); }

		/// <summary>
		/// Changes are mirrored onto the built-in IsVisible, so Visible both hides the control and
		/// feeds the Required check in Validate.
		/// </summary>
		public static readonly BindableProperty VisibleProperty = BindableProperty.Create("Visible", typeof(bool), typeof(SPCheckedDataGrid), true, propertyChanged: Visible_Changed);
		private static void Visible_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is SPCheckedDataGrid editor)
			{
				editor.IsVisible = (bool)newValue;
			}
		}
		public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }

		/// <summary>
		/// A change refreshes DisabledStyle and every row's RowColor, since both are computed and
		/// have no change notification of their own.
		/// </summary>
		public static readonly BindableProperty EnabledProperty = BindableProperty.Create("Enabled", typeof(bool), typeof(SPCheckedDataGrid), true, propertyChanged: Enabled_PropertyChanged);
		private static void Enabled_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is SPCheckedDataGrid editor)
			{
				editor.DisabledStylePropertyChanged();
			}
		}
		public bool Enabled { get => (bool)GetValue(EnabledProperty); set => SetValue(EnabledProperty, value); }

		public static readonly BindableProperty IsBusyProperty = BindableProperty.Create("IsBusy", typeof(bool), typeof(SPCheckedDataGrid), false);
		public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }

		public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create("ReadOnly", typeof(bool), typeof(SPCheckedDataGrid), false, propertyChanged: ReadOnly_PropertyChanged);
		private static void ReadOnly_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is SPCheckedDataGrid editor)
			{
				editor.DisabledStylePropertyChanged();
			}
		}
		public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
		/// <summary>
		/// True when IsEnabled is false, ReadOnly is set, or the number of checked rows has reached
		/// DataGrid.MaxCheckCount; for example, with MaxCheckCount 2 and two rows checked it is
		/// true. DataGrid is dereferenced only when rows exist.
		/// </summary>
		public bool DisabledStyle => IsEnabled == false || ReadOnly == true || (DataGridRows != null ? DataGridRows.Where(x => x.IsChecked == true).Count() >= DataGrid.MaxCheckCount : false);
		/// <summary>
		/// Raises notifications for computed values only, so bindings on DisabledStyle and on each
		/// row's RowColor re-read them. It is called on Enabled or ReadOnly changes and at the
		/// start of every Validate.
		/// </summary>
		private void DisabledStylePropertyChanged()
		{
			OnPropertyChanged(nameof(DisabledStyle));
			if (DataGridRows != null)
			{
				foreach (SPCheckedDataGridRow row in DataGridRows)
				{
					row.OnPropertyChanged(nameof(SPCheckedDataGridRow.RowColor));
				}
			}
		}

		public static readonly BindableProperty CaptionProperty = BindableProperty.Create("Caption", typeof(string), typeof(SPCheckedDataGrid), null);
		public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }

		public static readonly BindableProperty HelpTextProperty = BindableProperty.Create("HelpText", typeof(string), typeof(SPCheckedDataGrid), null);
		public string HelpText { get => (string)GetValue(HelpTextProperty); set => SetValue(HelpTextProperty, value); }

		public static readonly BindableProperty RequiredProperty = BindableProperty.Create("Required", typeof(bool), typeof(SPCheckedDataGrid), false);
		public bool Required { get => (bool)GetValue(RequiredProperty); set => SetValue(RequiredProperty, value); }

		public static readonly BindableProperty ValidationErrorsProperty = BindableProperty.Create("ValidationErrors", typeof(IEnumerable<string>), typeof(SPCheckedDataGrid), null);
		public IEnumerable<string> ValidationErrors { get => (IEnumerable<string>)GetValue(ValidationErrorsProperty); set => SetValue(ValidationErrorsProperty, value); }

		public static readonly BindableProperty ValidationWarningsProperty = BindableProperty.Create("ValidationWarnings", typeof(IEnumerable<string>), typeof(SPCheckedDataGrid), null);
		public IEnumerable<string> ValidationWarnings { get => (IEnumerable<string>)GetValue(ValidationWarningsProperty); set => SetValue(ValidationWarningsProperty, value); }

		public static readonly BindableProperty ControlColorProperty = BindableProperty.Create("ControlColor", typeof(Color), typeof(SPCheckedDataGrid), Color.Transparent);
		public Color ControlColor { get => (Color)GetValue(ControlColorProperty); set => SetValue(ControlColorProperty, value); }

		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(SPCheckedDataGrid), Color.Transparent);
		public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }

		public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create("CaptionColor", typeof(Color), typeof(SPCheckedDataGrid), Color.Black);
		public Color CaptionColor { get => (Color)GetValue(CaptionColorProperty); set => SetValue(CaptionColorProperty, value); }

		public static readonly BindableProperty CaptionAlignmentProperty =
			BindableProperty.Create("CaptionAlignment",
				typeof(TextAlignment),
				typeof(SPCheckedDataGrid),
				TextAlignment.Start,
				propertyChanged: CaptionAlignment_PropertyChanged);
		private static void CaptionAlignment_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is SPCheckedDataGrid editor)
			{
				// CaptionHorizontalOption is derived from CaptionAlignment and has no bindable
				// property of its own, so it must be announced here.
				editor.OnPropertyChanged("CaptionHorizontalOption");
			}
		}
		public TextAlignment CaptionAlignment { get => (TextAlignment)GetValue(CaptionAlignmentProperty); set => SetValue(CaptionAlignmentProperty, value); }
		/// <summary>
		/// Start maps to Start and Center to Center; End and any other alignment map to End.
		/// </summary>
		public LayoutOptions CaptionHorizontalOption => CaptionAlignment switch
		{
			TextAlignment.Start => LayoutOptions.Start,
			TextAlignment.Center => LayoutOptions.Center,
			_ => LayoutOptions.End
		};
		public static readonly BindableProperty CaptionFontAttributesProperty = BindableProperty.Create("CaptionFontAttributes", typeof(FontAttributes), typeof(SPMLabel), Xamarin.Forms.FontAttributes.None);
		public FontAttributes CaptionFontAttributes { get => (FontAttributes)GetValue(CaptionFontAttributesProperty); set => SetValue(CaptionFontAttributesProperty, value); }

		public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create("CaptionFontSize", typeof(double), typeof(SPCheckedDataGrid), (double)0.0);
		[TypeConverter(typeof(FontSizeConverter))]
		public double CaptionFontSize { get => (double)GetValue(CaptionFontSizeProperty); set => SetValue(CaptionFontSizeProperty, value); }

		public static readonly BindableProperty DataGridProperty =
			BindableProperty.Create("DataGrid", typeof(CheckedDataGrid), typeof(SPCheckedDataGrid),
				propertyChanged: DataGrid_PropertyChanged);
		public CheckedDataGrid DataGrid { get => (CheckedDataGrid)GetValue(DataGridProperty); set => SetValue(DataGridProperty, value); }
		/// <summary>
		/// Any change of DataGrid, including to null, rebuilds columns, definitions and rows. The
		/// stored Value is reapplied to the new rows in LoadGridRows.
		/// </summary>
		private static void DataGrid_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((SPCheckedDataGrid)bindable).UpdateDataGrid();
		}

		public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(object), typeof(SPCheckedDataGrid), null, propertyChanged: Value_PropertyChanged);
		/// <summary>
		/// Only a non-empty string whose segment count equals the current row count is applied.
		/// With three rows, "1;0;1" checks the first and third rows, and any segment other than "1"
		/// unchecks its row. A count mismatch, an empty string or a non-string value leaves the
		/// rows untouched.
		/// </summary>
		private static void Value_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is SPCheckedDataGrid editor)
			{
				if (newValue is string val)
				{
					if (!string.IsNullOrEmpty(val) && editor.DataGridRows != null && val.Split(';').Length == editor.DataGridRows.Count)
					{
						string[] values = val.Split(';');
						for (int i = 0; i < editor.DataGridRows.Count; i++)
						{
							editor.DataGridRows[i].IsChecked = values[i] == "1" ? true : false;
						}
					}
				}
			}
		}
		/// <summary>
		/// The getter ignores the stored bindable value and rebuilds the string from the rows, e.g.
		/// three rows with only the second checked give "0;1;0". It returns null when there are no
		/// rows. The stored value is read only by the change handler and by LoadGridRows.
		/// </summary>
		public object Value
		{
			get
			{
				if (DataGridRows != null && DataGridRows.Count > 0)
				{
					return string.Join(";", DataGridRows.Select(x => x.IsChecked == true ? "1" : "0"));
				}
				return null;
			}
			set => SetValue(ValueProperty, value);
		}

		public static readonly BindableProperty GridColumnDefinitionsProperty = BindableProperty.Create("GridColumnDefinitions", typeof(ColumnDefinitionCollection), typeof(SPCheckedDataGrid));
		public ColumnDefinitionCollection GridColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(GridColumnDefinitionsProperty); set => SetValue(GridColumnDefinitionsProperty, value); }

		public static readonly BindableProperty GridHeaderRowDefinitionsProperty = BindableProperty.Create("GridHeaderRowDefinitions", typeof(RowDefinitionCollection), typeof(SPCheckedDataGrid));
		public RowDefinitionCollection GridHeaderRowDefinitions { get => (RowDefinitionCollection)GetValue(GridHeaderRowDefinitionsProperty); set => SetValue(GridHeaderRowDefinitionsProperty, value); }

		public static readonly BindableProperty GridRowDefinitionsProperty = BindableProperty.Create("GridRowDefinitions", typeof(RowDefinitionCollection), typeof(SPCheckedDataGrid));
		public RowDefinitionCollection GridRowDefinitions { get => (RowDefinitionCollection)GetValue(GridRowDefinitionsProperty); set => SetValue(GridRowDefinitionsProperty, value); }

		public static readonly BindableProperty DataGridColumnsProperty =
			BindableProperty.Create("DataGridColumns", typeof(ObservableCollection<SPCheckedDataGridColumn>), typeof(SPCheckedDataGrid));
		public ObservableCollection<SPCheckedDataGridColumn> DataGridColumns { get => (ObservableCollection<SPCheckedDataGridColumn>)GetValue(DataGridColumnsProperty); set => SetValue(DataGridColumnsProperty, value); }

		public static readonly BindableProperty DataGridRowsProperty =
			BindableProperty.Create("DataGridRows", typeof(ObservableCollection<SPCheckedDataGridRow>), typeof(SPCheckedDataGrid));
		public ObservableCollection<SPCheckedDataGridRow> DataGridRows { get => (ObservableCollection<SPCheckedDataGridRow>)GetValue(DataGridRowsProperty); set => SetValue(DataGridRowsProperty, value); }

		public static readonly BindableProperty IsCheckBoxColumnVisibleProperty = BindableProperty.Create("IsCheckBoxColumnVisible", typeof(bool), typeof(SPCheckedDataGrid));
		public bool IsCheckBoxColumnVisible { get => (bool)GetValue(IsCheckBoxColumnVisibleProperty); set => SetValue(IsCheckBoxColumnVisibleProperty, value); }
		#endregion
		#region Methods        
		/// <summary>
		/// True only while SetValue assigns Value, so any Validate call made during that assignment
		/// stops after clearing the messages.
		/// </summary>
		private bool suspendValidate;
		#endregion

		public SPCheckedDataGrid()
		{
			InitializeComponent();
			// The caption colour follows the "TextColorDark" resource dynamically, overriding the
			// Black default.
			this.SetDynamicResource(CaptionColorProperty, "TextColorDark");
		}
		/// <summary>
		/// The order matters: row fields read DataGridColumns and IsCheckBoxColumnVisible from the
		/// first step and GridHeaderRowDefinitions from the second.
		/// </summary>
		private void UpdateDataGrid()
		{
			LoadDataGridColumns();
			LoadGridDefinitions();
			LoadGridRows();
		}
		/// <summary>
		/// Visible columns get slots in a four-wide layout; hidden ones are skipped and use no
		/// slot. Only the first entry of DataGrid.Columns can become the checkbox column, and only
		/// if it is visible. Once it exists, slot 0 of every later header row is kept free. For
		/// five visible columns the positions are (0,0) checkbox, (1,0), (2,0), (3,0), then the
		/// wrap and (1,1).
		/// </summary>
		private void LoadDataGridColumns()
		{
			DataGridColumns = null;
			IsCheckBoxColumnVisible = false;
			if (DataGrid == null) return;
			List<SPCheckedDataGridColumn> columns = new();
			int columnIndex = 0;
			int rowIndex = 0;
			bool checkBoxColumn = true;
			foreach (var col in DataGrid.Columns)
			{
				// A hidden entry clears the flag, so a later visible column cannot become the
				// checkbox column.
				if (!col.Visible) { checkBoxColumn = false; continue; }
				if (IsCheckBoxColumnVisible && columnIndex == 0) columnIndex++;
				columns.Add(new SPCheckedDataGridColumn { Column = col, ColumnIndex = columnIndex, RowIndex = rowIndex, IsCheckBoxColumn = checkBoxColumn });
				if (checkBoxColumn) IsCheckBoxColumnVisible = true;
				columnIndex++;
				if (columnIndex == 4)
				{
					columnIndex = 0;
					rowIndex += 1;
				}
				checkBoxColumn = false;
			}
			DataGridColumns = new ObservableCollection<SPCheckedDataGridColumn>(columns);
		}
		private void LoadGridRows()
		{
			DataGridRows = null;
			if (DataGrid == null) return;
			List<SPCheckedDataGridRow> rows = new();
			// The raw stored value is read because the Value getter rebuilds from DataGridRows,
			// which was just cleared.
			string val = GetValue(ValueProperty) as string;
			// Stored ticks are applied only when their count matches DataGrid.Rows.Count;
			// otherwise every new row starts unchecked.
			string[] values = !string.IsNullOrEmpty(val) && val.Split(';').Length == DataGrid.Rows.Count ? val.Split(';') : null;
			int rowIndex = 0;
			foreach (var row in DataGrid.Rows)
			{
				// DefaultRowIndex and RowIndex both start as the row's position in DataGrid.Rows.
				SPCheckedDataGridRow spRow = new()
				{
					DefaultRowIndex = rowIndex,
					RowIndex = rowIndex,
					Grid = DataGrid,
					Row = row,
				};
				spRow.Fields = GetDataGridRowFields(row, spRow);
				spRow.IsChecked = values != null ? values[rowIndex] == "1" ? true : false : false;
				rows.Add(spRow);
				rowIndex++;
			}
			DataGridRows = new ObservableCollection<SPCheckedDataGridRow>(rows);
		}
		/// <summary>
		/// One field is built per laid-out column. Cell data is looked up by the column's position
		/// in DataGrid.Columns, not in DataGridColumns, because hidden columns are absent from the
		/// latter and the indices differ. CheckBoxRowSpan is at least 1 even when there are no
		/// header rows.
		/// </summary>
		private ObservableCollection<SPCheckedDataGridRowField> GetDataGridRowFields(CheckedDataGridRow row, SPCheckedDataGridRow spRow)
		{
			List<SPCheckedDataGridRowField> fields = new();
			foreach (var column in DataGridColumns)
			{
				fields.Add(new SPCheckedDataGridRowField
				{
					ColumnIndex = column.ColumnIndex,
					RowIndex = column.RowIndex,
					DisplayValue = row.Fields[DataGrid.Columns.IndexOf(column.Column)].DisplayValue,
					Value = row.Fields[DataGrid.Columns.IndexOf(column.Column)].Value,
					Row = spRow,
					IsCheckBoxColumnVisible = IsCheckBoxColumnVisible,
					CheckBoxRowSpan = Math.Max(GridHeaderRowDefinitions.Count, 1)
				});
			}
			return new ObservableCollection<SPCheckedDataGridRowField>(fields);
		}
		/// <summary>
		/// Builds star-width columns for at most four slots. It adds one auto-height header row per
		/// four laid-out columns, rounded up, with a minimum of one whenever the column list
		/// exists; for example, five columns give four Grid columns and two header rows. It also
		/// adds one auto-height row per data row.
		/// </summary>
		private void LoadGridDefinitions()
		{
			ColumnDefinitionCollection gridColumnDefinitions = new();
			int gridColumnCount = 0;
			// With no column list the count stays 0, so no Grid columns are defined.
			if (DataGridColumns != null) gridColumnCount = Math.Min(DataGridColumns.Count(), 4); // Maximum GridColumnCount is 4
			for (int i = 0; i < gridColumnCount; i++)
			{
				gridColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			}
			GridColumnDefinitions = gridColumnDefinitions;
			RowDefinitionCollection gridHeaderRowDefinitions = new();
			int gridHeaderRowCount = 0;
			if (DataGridColumns != null)
			{
				if (DataGridColumns.Count() > 4)
				{
					gridHeaderRowCount = Convert.ToInt32(Math.Ceiling((double)DataGridColumns.Count() / 4));
				}
				else
				{
					gridHeaderRowCount = 1;
				}
			}
			for (int i = 0; i < gridHeaderRowCount; i++)
			{
				gridHeaderRowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			}
			GridHeaderRowDefinitions = gridHeaderRowDefinitions;
			RowDefinitionCollection gridRowDefinitions = new();
			// A null DataGrid yields an empty collection rather than null.
			for (int i = 0; i < (DataGrid?.Rows.Count ?? 0); i++)
			{
				gridRowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			}
			GridRowDefinitions = gridRowDefinitions;
		}
		#region IEditorControl
		/// <summary>
		/// Assigns Value with validation suspended. The flag is reset afterwards, so later Validate
		/// calls run normally.
		/// </summary>
		public void SetValue(object value)
		{
			suspendValidate = true;
			Value = value;
			suspendValidate = false;
		}
		/// <summary>
		/// Clears earlier messages and refreshes the styling before the suspend check, so a
		/// suspended call still resets them. Value is null when there are no rows, so a visible
		/// Required grid without rows gets the localized error, and Validating is then not raised.
		/// </summary>
		public void Validate(bool invokeEvent = true)
		{
			DisabledStylePropertyChanged();
			ValidationErrors = null;
			ValidationWarnings = null;
			if (suspendValidate) return;

			if (Required && Visible && Value == null)
			{
				ValidationErrors = new List<string>() { Locales.StringLocator.Current.T("Andere.Validierung.AngabeErforderlich") };
				return;
			}
			if (invokeEvent) Validating?.Invoke(this, Value);
		}
		#endregion
		#region Controle
		/// <summary>
		/// Ignored when Enabled is false or ReadOnly is set. Unchecking is always allowed, but
		/// checking needs fewer than MaxCheckCount rows already checked; with MaxCheckCount 2 and
		/// two rows ticked, tapping an unticked row does nothing. The row comes from the tapped
		/// StackLayout's BindingContext.
		/// </summary>
		private void Row_Clicked(object sender, EventArgs e)
		{
			if (Enabled == false || ReadOnly) return;
			if ((sender as StackLayout).BindingContext is SPCheckedDataGridRow row)
			{
				if (row.IsChecked || DataGridRows.Where(x => x.IsChecked == true).Count() < DataGrid.MaxCheckCount)
				{
					row.IsChecked = !row.IsChecked;
					Validate(true);
				}
			}
		}
		/// <summary>
		/// Shows HelpText in a popup anchored to the tapped view; nothing is shown when HelpText is
		/// null or empty.
		/// </summary>
		private void Info_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(HelpText)) return;
			Tools.Popup.ShowPopup(new ContentView
			{
				Padding = 4,
				Content = new SPMLabel
				{
					Text = HelpText,
					HorizontalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center,
					FontSize = Constants.Current.FontSize_Normal,
					TextColor = Color.FromHex(Constants.Current.TextColorDark)
				}
			}, sender as View);
		}
		/// <summary>
		/// Shows the help text of the tapped column, taken from the StackLayout's BindingContext; a
		/// missing column or empty text shows nothing.
		/// </summary>
		private void InfoColumn_Click(object sender, EventArgs e)
		{
			SPCheckedDataGridColumn column = (sender as StackLayout).BindingContext as SPCheckedDataGridColumn;
			if (string.IsNullOrEmpty(column?.Column?.HelpText)) return;
			Tools.Popup.ShowPopup(new ContentView
			{
				Padding = 4,
				Content = new SPMLabel
				{
					Text = column?.Column?.HelpText,
					HorizontalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center,
					FontSize = Constants.Current.FontSize_Normal,
					TextColor = Color.FromHex(Constants.Current.TextColorDark)
				}
			}, sender as View);
		}

		#endregion
	}
}
