using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using NorbeRio;
using WelsaNia.Controls;
using WelsaNia.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class SPCheckedDataGrid : StackLayout, IEditorControl
    {
        /// <summary>
        /// Template for a warning message line
        /// </summary>
        DataTemplate WarningMessageTemplate => CreateMessageTemplate("WarningColor");

        /// <summary>
        /// Template for an error message line
        /// </summary>
        DataTemplate ErrorMessageTemplate => CreateMessageTemplate("ErrorColor");

        static DataTemplate CreateMessageTemplate(string colorKey)
        {
            // The factory runs once for each message shown, so every line gets its own label, each
            // bound to the message string itself.
            return new DataTemplate(() =>
            {
                var label = new SPMLabel();
                // The "." path binds to the whole item, so each message is a plain string shown
                // after a bullet, for example "Low stock" shows as "• Low stock".
                label.SetBinding(Label.TextProperty, new Binding(".", stringFormat: "• {0}"));
                // A dynamic resource follows later changes to the colour key in the resource
                // dictionary, which a fixed colour copied out at creation would not.
                label.SetDynamicResource(Label.TextColorProperty, colorKey);
                label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                return label;
            });
        }
    }

    /// <summary>
    /// Column header details for the grid, with the same change notice style as the row and field
    /// classes.
    /// </summary>
    public class SPCheckedDataGridColumn : INotifyPropertyChanged
    {
        NorbeRio.CheckedDataGridColumn column;
        int columnIndex;
        int rowIndex;
        bool isCheckBoxColumn = false;


        
        // used to raise the PropertyChanged event on this Field
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised when no view has subscribed yet, so setting values before binding is
        /// harmless and they are read once the binding attaches.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                //Raising this event lets the control that this SPCheckedDataGridRow object is binded to know that it's properties have changed
                //We cannot access the control that this SPCheckedDataGridRow object is binded to but if it subscribed to this event by implementing method OnSPCheckedDataGridRowFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
                //it will be able to handle this event
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
               
        }

        /// <summary>
        /// Table column details.
        /// </summary>
        public NorbeRio.CheckedDataGridColumn Column
        {
            get { return this.column; }
            set
            {
                this.column = value; 
                OnPropertyChanged("Column");
            }
        }

        /// <summary>
        /// Column order number.
        /// </summary>
        public int ColumnIndex
        {
            get { return this.columnIndex; }
            set
            {
                this.columnIndex = value;
                OnPropertyChanged("ColumnIndex");
            }
        }

        /// <summary>
        /// Row index.  0 is the headings, 1 is the first row of the table
        /// </summary>
        public int RowIndex
        {
            get { return this.rowIndex; }
            set
            {
                this.rowIndex = value;
                OnPropertyChanged("RowIndex");
            }
        }

        /// <summary>
        /// Is this a checkbox column
        /// </summary>
        public bool IsCheckBoxColumn
        {
            get { return this.isCheckBoxColumn; }
            set
            {
                this.isCheckBoxColumn = value;
                OnPropertyChanged("IsCheckBoxColumn");
            }
        }
    }

    /// <summary>
    /// This class raises PropertyChanged and declares INotifyPropertyChanged, so
    /// Xamarin.Forms bindings pick these events up on their own.
    /// </summary>
    public class SPCheckedDataGridRow : INotifyPropertyChanged
    {
        NorbeRio.CheckedDataGrid grid;
        NorbeRio.CheckedDataGridRow row;
        /// <summary>
        /// Rows start ticked and visible until the model or a search says otherwise.
        /// </summary>
        bool isChecked = true;
        bool visible = true;
        int rowIndex;
        ObservableCollection<SPCheckedDataGridRowField> fields;

        // used to raise the PropertyChanged event on this Field
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                //Raising this event lets the control that this SPCheckedDataGridRow object is binded to know that it's properties have changed
                //We cannot access the control that this SPCheckedDataGridRow object is binded to but if it subscribed to this event by implementing method OnSPCheckedDataGridRowFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
                //it will be able to handle this event
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }

        }

        /// <summary>
        /// The overall grid this row belongs to
        /// </summary>
        public NorbeRio.CheckedDataGrid Grid
        {
            get { return this.grid; }
            set
            {
                this.grid = value;
                OnPropertyChanged("Grid");
                // RowColor has no setter and is worked out from Grid, Row and RowIndex, so every
                // setter that changes one of those must also raise RowColor or the bound
                // background keeps its old colour.
                OnPropertyChanged("RowColor");
            }
        }

        /// <summary>
        /// The row from the grid / data model
        /// </summary>
        public NorbeRio.CheckedDataGridRow Row
        {
            get { return this.row; }
            set
            {
                this.row = value;
                OnPropertyChanged("Row");
                OnPropertyChanged("RowColor");
            }
        }

        /// <summary>
        /// Index in the Grid.Rows array of unsorted items
        /// </summary>
        public int DefaultRowIndex { get; set; }
        /// <summary>
        /// Current display index of this row
        /// </summary>
        public int RowIndex
        {
            get { return this.rowIndex; }
            set
            {
                this.rowIndex = value;
                OnPropertyChanged("RowIndex");
                OnPropertyChanged("RowColor");
            }
        }

        /// <summary>
        /// Is this row checked
        /// </summary>
        public bool IsChecked
        {
            get { return this.isChecked; }
            set
            {
                
                this.isChecked = value;
                OnPropertyChanged("IsChecked");

                // Resend the first column fields so the checkbox image updates
                Fields.Where(x => { return (x.ColumnIndex == 0 && x.RowIndex == 0); })
                    .ForEach(x => { x.OnPropertyChanged("Row"); });
            }
        }

        /// <summary>
        /// Is this row visible - used for Model.AllowSearch items
        /// </summary>
        public bool Visible
        {
            get { return this.visible; }
            set
            {
                this.visible = value;
                // Search hides a row by setting this to false rather than removing it, so RowIndex
                // and DefaultRowIndex stay valid.
                OnPropertyChanged("Visible");
            }
        }

        /// <summary>
        /// Fields for the display
        /// </summary>
        public ObservableCollection<SPCheckedDataGridRowField> Fields
        {
            get { return this.fields; }
            set
            {
                this.fields = value;
                OnPropertyChanged("Fields");
            }
        }

        /// <summary>
        /// Color of the row - view property
        /// </summary>
        public Color RowColor
        {
            get
            {
                // Colour strings go through Color.FromHex, so they are expected in hex form such
                // as "#ffffff"; a null or empty string on the row or grid falls through to the
                // next choice rather than being parsed.
                if (!string.IsNullOrEmpty(this.Row?.BackgroundColor))
                {
                    return Color.FromHex(this.Row.BackgroundColor);
                }
                // Rows at even display indexes take the first alternating colour and odd ones the
                // second, so index 0 gets colour 1, index 1 gets colour 2 and index 2 gets colour
                // 1 again; a per-row BackgroundColor set on the model row always wins over both.
                if (this.RowIndex % 2 == 0)
                {
                    if (!string.IsNullOrEmpty(this.Grid?.RowBackgroundColor1))
                    {
                        return Color.FromHex(this.Grid.RowBackgroundColor1);
                    }
                    return Color.FromHex(Constants.Current.LightColor);
                }

                if (!string.IsNullOrEmpty(this.Grid?.RowBackgroundColor2))
                {
                    return Color.FromHex(this.Grid.RowBackgroundColor2);
                }
                return Color.FromHex("#ffffff");
            }
        }


    }

    /// <summary>
    /// One cell of the grid; the template selector uses ColumnIndex, RowIndex and
    /// IsCheckBoxColumnVisible to pick how it is drawn.
    /// </summary>
    public class SPCheckedDataGridRowField : INotifyPropertyChanged
    {
        SPCheckedDataGridRow row;
        string displayValue;
        int columnIndex;
        int rowIndex;
        /// <summary>
        /// A span of 1 covers only the cell itself; the first checkbox of a row may span as many
        /// rows as the table has columns.
        /// </summary>
        int checkBoxRowSpan = 1;
        bool isCheckBoxVisible = false;

        // used to raise the PropertyChanged event on this Field
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                //Raising this event lets the control that this SPCheckedDataGridRowField object is binded to know that it's properties have changed
                //We cannot access the control that this SPCheckedDataGridRowField object is binded to but if it subscribed to this event by implementing method OnSPCheckedDataGridRowFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
                //it will be able to handle this event
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }

        }

        /// <summary>
        /// The displayable value of the field (cell)
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// The displayable value of the field (cell)
        /// </summary>
        public string DisplayValue
        {
            get { return this.displayValue; }
            set
            {
                this.displayValue = value;
                OnPropertyChanged("DisplayValue");
            }
        }

        /// <summary>
        /// Column number - NOTE: Column number is overall number not just a display number.  Column 0 is always the checkbox column
        /// </summary>
        public int ColumnIndex
        {
            get { return this.columnIndex; }
            set
            {
                this.columnIndex = value;
                OnPropertyChanged("ColumnIndex");
            }
        }


        /// <summary>
        /// Row number - 0 is always the headings row
        /// </summary>
        public int RowIndex
        {
            get { return this.rowIndex; }
            set
            {
                this.rowIndex = value;
                OnPropertyChanged("RowIndex");
            }
        }

        /// <summary>
        /// Is the checkbox column supposed to be visisble
        /// </summary>
        public bool IsCheckBoxColumnVisible
        {
            get { return this.isCheckBoxVisible; }
            set
            {
                this.isCheckBoxVisible = value;
                OnPropertyChanged("IsCheckBoxColumnVisible");
            }
        }

        /// <summary>
        /// The checkbox rowspan, will be the number of columns if this is the first checkbox of every row,
        /// IE: The quan/scrapped checkbox
        /// </summary>
        public int CheckBoxRowSpan
        {
            get { return this.checkBoxRowSpan; }
            set
            {
                this.checkBoxRowSpan = value;
                OnPropertyChanged("CheckBoxRowSpan");
            }
        }

        /// <summary>
        /// Column and row
        /// </summary>
        public SPCheckedDataGridRow Row
        {
            get { return this.row; }
            set {
                this.row = value;
                OnPropertyChanged("Row");
            }
        }
    }

    public class SPCheckedDataGridRowFieldTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LabelTemplate { get; set; }
        public DataTemplate CheckBoxTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast gives null for any item that is not a SPCheckedDataGridRowField, and the
            // next line then throws, so the items bound to this selector must all be row fields.
            SPCheckedDataGridRowField field = item as SPCheckedDataGridRowField;
            // When the checkbox column is shown, only the field at column 0 and row 0 gets the
            // checkbox template and every other cell gets a label; when it is hidden every cell is
            // a label.
            if (field.IsCheckBoxColumnVisible)
            {
                if (field.ColumnIndex == 0 && field.RowIndex == 0)
                {
                    return CheckBoxTemplate;
                }
                else if (field.ColumnIndex != 0 || field.RowIndex > 0)
                {
                    return LabelTemplate;
                }
                // This return is reached only when column is 0 and row is below 0, which the row
                // numbering starting at 0 never produces.
                return null;
            }

            return LabelTemplate;
        }
    }
}
