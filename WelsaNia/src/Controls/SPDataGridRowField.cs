/*
 * Models a single cell of a grid row for data binding. It keeps the raw Value beside the string
 * shown to the user, along with the cell's column and row position and its text alignment. Every
 * setter except Value stores the new value and raises PropertyChanged with the property name.
 * Alignment derives layout options from TextAlignment each time it is read.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace WelsaNia.Controls
{
    public class SPDataGridRowField : INotifyPropertyChanged
    {
        #region Dependency

        #endregion
        #region Event

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies subscribers with the given property name; with no subscribers the
        /// null-conditional call does nothing.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
        #region Field

        private string displayValue;

        private int columnIndex;
        private int rowIndex;

        private TextAlignment textAlignment;

        #endregion
        #region Property

        public object Value { get; set; }

        public string DisplayValue
        {
            get
            {
                return displayValue;
            }
            set
            {
                displayValue = value;
                OnPropertyChanged("DisplayValue");
            }
        }

        public int ColumnIndex
        {
            get
            {
                return columnIndex;
            }
            set
            {
                columnIndex = value;
                OnPropertyChanged("ColumnIndex");
            }
        }
        public int RowIndex
        {
            get
            {
                return rowIndex;
            }
            set
            {
                rowIndex = value;
                OnPropertyChanged("RowIndex");
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return textAlignment;
            }
            set
            {
                textAlignment = value;
                OnPropertyChanged("TextAlignment");
            }
        }

        /// <summary>
        /// Maps TextAlignment to the matching expanding LayoutOptions, so End gives EndAndExpand
        /// and Center gives CenterAndExpand; any value other than Start, Center or End falls back
        /// to StartAndExpand.
        /// </summary>
        public LayoutOptions Alignment
        {
            get
            {
                switch (TextAlignment)
                {
                    case TextAlignment.Start: return LayoutOptions.StartAndExpand;
                    case TextAlignment.Center: return LayoutOptions.CenterAndExpand;
                    case TextAlignment.End: return LayoutOptions.EndAndExpand;
                    default: return LayoutOptions.StartAndExpand;
                }
            }
        }

        #endregion
    }
}
