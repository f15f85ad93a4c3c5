/*
 * Holds the display state of one data grid column: the column it shows, its column and row index,
 * its sort mode and its text alignment. Each setter stores the value and then raises
 * PropertyChanged with the property name, so bound views refresh. The two alignment properties are
 * computed on each read from TextAlignment and store nothing. Changing TextAlignment raises a
 * notification only for "TextAlignment", not for Alignment or AlignmentNormal.
 */
using NorbeRio;
using System.ComponentModel;
using Xamarin.Forms;

namespace WelsaNia.Controls
{
    public class SPDataGridColumn : INotifyPropertyChanged
    {
        /// <summary>
        /// Numbering starts at 1, so none of the members equals 0; a new column starts in Default.
        /// </summary>
        public enum SortMode
        {
            Default = 1,
            Asc = 2,
            Desc = 3
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check lets setters run when nothing has subscribed yet. Setters call this even
        /// when the new value equals the old one.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private DataGridDisplayColumn column;
        public DataGridDisplayColumn Column
        {
            get
            {
                return column;
            }
            set
            {
                column = value;
                OnPropertyChanged("Column");
            }
        }
        private int columnIndex;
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
        private int rowIndex;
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
        /// <summary>
        /// Starts as Default, so a column is unsorted until Sort is set.
        /// </summary>
        private SortMode sort = SortMode.Default;
        public SortMode Sort
        {
            get
            {
                return sort;
            }
            set
            {
                sort = value;
                OnPropertyChanged("Sort");
            }
        }

        private TextAlignment textAlignment;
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
        /// Maps the alignment to the expanding LayoutOptions, so the element also takes up spare
        /// space in its layout. For example, End gives EndAndExpand; any value outside the three
        /// handled cases falls back to StartAndExpand.
        /// </summary>
        public LayoutOptions Alignment
        {
            get
            {
                switch (TextAlignment)
                {
                    case TextAlignment.Start:
                        return LayoutOptions.StartAndExpand;
                    case TextAlignment.Center:
                        return LayoutOptions.CenterAndExpand;
                    case TextAlignment.End:
                        return LayoutOptions.EndAndExpand;
                    default:
                        return LayoutOptions.StartAndExpand;
                }
            }
        }
        /// <summary>
        /// Same mapping as Alignment but without expansion, for layouts where the element should
        /// keep its own size.
        /// </summary>
        public LayoutOptions AlignmentNormal
        {
            get
            {
                switch (TextAlignment)
                {
                    case TextAlignment.Start:
                        return LayoutOptions.Start;
                    case TextAlignment.Center:
                        return LayoutOptions.Center;
                    case TextAlignment.End:
                        return LayoutOptions.End;
                    default:
                        return LayoutOptions.Start;
                }
            }
        }
    }
}
