/*
 * Holds one grid row as a bindable model made of a row index, a visibility flag and a collection
 * of field cells. Each property setter raises PropertyChanged through OnPropertyChanged, so bound
 * views can refresh. RowIndex and Fields start at zero and null until a caller sets them.
 */
using System.ComponentModel;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using WelsaNia.Controls;

namespace WelsaNia.Controls
{
    public class SPDataGridRow : INotifyPropertyChanged
    {
        #region Dependency

        #endregion
        #region Event

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name; the null-conditional call does
        /// nothing when no listener has subscribed.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Rows start visible, so a newly built row shows until Visible is set to false.
        /// </summary>
        private bool visible = true;

        public SPDataGridRow()
        {
        }
        #endregion
        #region Field

        private int rowIndex;
        private ObservableCollection<SPDataGridRowField> fields;

        #endregion
        #region Property

        public int DefaultRowIndex { get; set; }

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

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                OnPropertyChanged("Visible");
            }
        }

        public ObservableCollection<SPDataGridRowField> Fields
        {
            get
            {
                return fields;
            }
            set
            {
                fields = value;
                OnPropertyChanged("Fields");
            }
        }

        #endregion
    }
}
