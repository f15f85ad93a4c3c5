/*
 * Models a group of grid rows for binding: a heading text, the rows it contains, a separate result
 * row, and flags for whether the group is visible and expanded. Each setter stores its value and
 * raises PropertyChanged through OnPropertyChanged. RowDefinitions builds grid row sizing from the
 * current Rows each time it is read.
 */
using System.ComponentModel;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using WelsaNia.Controls;

namespace WelsaNia.Controls
{
    public class SPDataGridRowGroup : INotifyPropertyChanged
    {
        #region Dependency

        #endregion
        #region Event

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Groups start both visible and expanded, so their rows show until a caller clears either
        /// flag.
        /// </summary>
        private bool isGroupVisible = true;
        private bool isGroupExpanded = true;

        public SPDataGridRowGroup()
        {
        }

        #endregion
        #region Field

        private string text;
        private ObservableCollection<SPDataGridRow> rows;
        private SPDataGridRow resultRow;

        #endregion
        #region Property

        public bool IsGroupVisible
        {
            get
            {
                return isGroupVisible;
            }
            set
            {
                isGroupVisible = value;
                OnPropertyChanged("IsGroupVisible");
            }
        }
        public bool IsGroupExpanded
        {
            get
            {
                return isGroupExpanded;
            }
            set
            {
                isGroupExpanded = value;
                OnPropertyChanged("IsGroupExpanded");
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        public ObservableCollection<SPDataGridRow> Rows
        {
            get
            {
                return rows;
            }
            set
            {
                rows = value;
                OnPropertyChanged("Rows");
            }
        }

        /// <summary>
        /// ResultRow is held apart from Rows and is not counted when RowDefinitions builds its
        /// layout.
        /// </summary>
        public SPDataGridRow ResultRow
        {
            get
            {
                return resultRow;
            }
            set
            {
                resultRow = value;
                OnPropertyChanged("ResultRow");
            }
        }

        /// <summary>
        /// Builds a new collection on each read with one star-height row per entry in Rows, so
        /// three rows each get a third of the height. Rows must be set before this is read, because
        /// its Count is used.
        /// </summary>
        public RowDefinitionCollection RowDefinitions
        {
            get
            {
                RowDefinitionCollection rows = new RowDefinitionCollection();

                for (int i = 0; i < this.Rows.Count; i++)
                {
                    rows.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                }
                return rows;
            }
        }

        #endregion
    }
}
