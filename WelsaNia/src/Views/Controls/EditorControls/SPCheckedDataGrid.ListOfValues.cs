/*
 * Shows a column's list of values as a checkbox list whose checked state is mirrored in a popup
 * window. SetBindableFields sizes the control from the column definition and turns the checkboxes
 * and clear button on or off by the editable flag. It then passes the popup the binding source
 * used to fill its list. ClearText unchecks entries in both the local list and the popup, and
 * GetPossibleValuesLov turns the popup's checked entries into typed values. Taps on the
 * column-info cell built by CreateColumnInfoTemplate raise IconContainerDeleteClick.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using WelsaNia.Controls;
using WelsaNia.Fonts;
using SPMobile.Models;
using SPMobile.Utility;
using SPMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPCheckedDataGrid : StackLayout, IEditorControl
    {
        public SPMResource ParentResource { get; set; }

        /// <summary>
        /// Public drop-down search helper; nothing in this part of the class assigns or reads it.
        /// </summary>
        public SearchSPMDropDownList _searchDropDown;
        public bool AllowMultipleTextArea { get; set; } = false;
        string _viewValue;

        public event IEditorControl.ValueSelectBack ValueChangedAction;
        public event IEditorControl.LovReturn LovChangedAction;
        public event IEditorControl.LovClear LovClearRequest;
        public event IEditorControl.IconContainerDeleteClick IconContainerDeleteClick;

        public bool DisableEditButton => true;

        /// <summary>
        /// The getter is private, so callers can only set it. It defaults to false, so
        /// SetBindableFields takes the read-only branch unless IsEditable is set first.
        /// </summary>
        public bool IsEditable
        {
            set;
            private get;
        }

        public bool IsDisplayTextVisible { set; get; } = true;

        public string IsEditableKey { get; set; }

        public object ReportInfoObjectReportColumns { get; set; }

        public string DisplayText
        {
            get { return _viewValue; }
            // Raising OnPropertyChanged lets bindings on the display text refresh whenever it is
            // set, including when it is cleared to null.
            set { _viewValue = value; OnPropertyChanged(); }
        }

        public string RawValue { get; set; } = "";

        private int _textLength;

        public EditorDescriptor.ControlType ControlType => EditorDescriptor.ControlType.CheckboxList;


        /// <summary>
        /// Only this constructor marks the popup editable; the (value, column) overload leaves that
        /// flag untouched and assigns Value and Column instead.
        /// </summary>
        public SPCheckedDataGrid()
        {
            InitializeComponent();
            PopupWindow.IsEditable = true;
        }

        public SPCheckedDataGrid(string value, DataColumn dataColumn)
        {
            InitializeComponent();

            Value = value;
            Column = dataColumn;
        }

        public void SetBindableFields(BindableObject source, DataColumn dataColumn)
        {
            // The popup is editable only when no binding source is supplied.
            PopupWindow.IsEditable = source == null;

            if(dataColumn?.ColumnDefinition != null)
            {
                var columnDefinition = dataColumn.ColumnDefinition;

                // FixedWidth wins when it is not negative; otherwise DisplayWidth is scaled by 15,
                // so a DisplayWidth of 10 gives a width of 150. Negative values leave the size
                // unchanged.
                if(columnDefinition.FixedWidth >= 0)
                    WidthRequest = columnDefinition.FixedWidth;
                else if(columnDefinition.DisplayWidth >= 0)
                    WidthRequest = columnDefinition.DisplayWidth * 15;

                if(columnDefinition.DisplayHeight >= 0)
                    HeightRequest = columnDefinition.DisplayHeight * 15;
            }

            // Stays null in read-only mode, so the popup fills its list without a source there.
            BindableObject whereRequestSource = null;

            if(!IsEditable)
            {
                // Read-only mode resets the checked counter and hides every checkbox, but it does
                // not clear IsChecked on the items.
                RawChecked = 0;

                if(ListOfValues.Any())
                {
                    foreach(var lovItem in ListOfValues)
                    {
                        lovItem.IsCheckBoxVisible = false;
                    }
                }

                SPMImageButton.IsVisible = false;
            }
            else
            {
                whereRequestSource = source;

                if(ListOfValues.Any())
                {
                    foreach(var lovItem in ListOfValues)
                    {
                        lovItem.IsCheckBoxVisible = true;
                    }
                }

                // The clear button follows the global mobile editor setting rather than always
                // showing.
                SPMImageButton.IsVisible = ViewModels.Constants.Current.MobileEditorSettings.ShowInputClearButton;

                FillLOVListFromWhereRequest();
            }

            IsDisplayTextVisible = true;
            // Only the first checked entry's Value is shown. With entries A and B both checked the
            // text is A, and with none checked it is null.
            DisplayText = ListOfValues.FirstOrDefault(p => p.IsChecked == 1)?.Value;

            // Runs in both modes and receives the source only when the control is editable.
            PopupWindow.FillMultiLOVList(whereRequestSource);
        }

        public void SetInnerAccessoryView(object obj)
        {
        }

        public void SetInnerLeftImageSource(object obj)
        {
        }

        public List<object> GetPossibleValuesLov()
        {
            var possibleValues = new List<object>();

            // Returns an empty list unless the column asks for its possible values as an IN
            // clause.
            if(Column.PossibleValuesLovInClause)
            {
                var d = PopupWindow.RawChecked;
                // Each checked popup entry's Value string is converted with the column's SQL type,
                // keeping the order of RawChecked.
                possibleValues = new List<object>(d.Select((b, i) => Serialization.DeserializeBySqlType(Column.SqlDataType, d[i].Value)));
            }

            return possibleValues;
        }

        public void AddError(Dictionary<DataColumn, string> errors)
        {
        }

        public void ClearError()
        {
        }

        public void ClearText()
        {
            if(ListOfValues.Any())
            {
                foreach(var lovItem in ListOfValues)
                {
                    if(lovItem.IsChecked == 1)
                    {
                        lovItem.IsChecked = 0;

                        // The popup entry is matched by equal Value, and only the first match is
                        // changed. Clearing both IsChecked and IsSelected keeps the popup from
                        // still showing it as picked.
                        if(PopupWindow.Lov.Any())
                        {
                            var lo = PopupWindow.Lov.FirstOrDefault(p => p.Value == lovItem.Value);
                            if(lo != null)
                            {
                                lo.IsChecked = 0;
                                lo.IsSelected = false;
                            }
                        }
                    }
                }

                // The counter is reset only when the list has entries; DisplayText below is
                // cleared either way.
                RawChecked = 0;
            }

            DisplayText = null;

            ClearReadonlyText();
        }

        public void SetPlaceholder(string placeholder)
        {
        }

        #region Iconlar
        /// <summary>
        /// The event receives this control, not the tapped view passed as sender.
        /// </summary>
        void InfoColumn_Click(object sender, System.EventArgs e)
        {
            IconContainerDeleteClick?.Invoke(this);
        }

        public void SetIsBusy(bool isBusy)
        {
        }
        #endregion

        DataTemplate CreateColumnInfoTemplate()
        {
            return new DataTemplate(() =>
            {
                var labelText = new SPMLabel
                {
                    VerticalOptions = LayoutOptions.Start,
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                labelText.SetBinding(SPMLabel.TextProperty, "Column.Label");
                labelText.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
                labelText.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: WelsaNia.Resources.Constants.Current));

                var helpIcon = new SPMLabel
                {
                    Padding = new Thickness(1, 0),
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(SPMLabel))
                };
                helpIcon.SetValue(SPMLabel.IconProperty, IconFontCode.Help);
                helpIcon.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");

                object converter = null;
                // The converter is looked up first in this control's resources and then in the
                // application's. If neither has it, the binding gets no converter.
                if(!Resources.TryGetValue("StringIsNullBooleanConverter", out converter))
                    Application.Current?.Resources.TryGetValue("StringIsNullBooleanConverter", out converter);

                helpIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("Column.HelpText", converter: converter as IValueConverter));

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

                // The grid and its children ignore input, so a tap anywhere on the label reaches
                // the cell's tap recognizer.
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    InputTransparent = true,
                    CascadeInputTransparent = true,
                    Padding = new Thickness(0),
                    ColumnSpacing = 2
                };
                grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.Children.Add(labelStack);

                var cell = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0, 2)
                };
                // Each cell is placed by the bound item's ColumnIndex and RowIndex.
                cell.SetBinding(Grid.ColumnProperty, "ColumnIndex");
                cell.SetBinding(Grid.RowProperty, "RowIndex");

                var tap = new TapGestureRecognizer();
                tap.Tapped += InfoColumn_Click;
                cell.GestureRecognizers.Add(tap);

                cell.Children.Add(grid);

                return cell;
            });
        }

        public void RefreshLov()
        {
            // Reloading is handed to the popup, which owns the Lov list that ClearText also
            // updates.
            PopupWindow.RefreshLov();
        }
    }
}
