/*
 * Serves as the base for the view models: it raises PropertyChanged by name and keeps two busy
 * flags plus their combined value.
 */
using System.ComponentModel;

namespace WelsaNia.ViewModel
{
    public class CustomViewModelBase : INotifyPropertyChanged
    {
        private bool isBusy = false, isRefreshing = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached, and can be overridden in a derived class.
        /// </summary>
        public virtual void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Has no backing field, so each flag setter below raises this name too; without that,
        /// bindings to it would not update.
        /// </summary>
        public bool IsBusyOrRefreshing
        {
            get
            {
                return IsBusy || IsRefreshing;
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            { 
                isBusy = value;
                OnPropertyChanged("IsBusy");
                OnPropertyChanged("IsBusyOrRefreshing");
            }
        }

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            { 
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
                OnPropertyChanged("IsBusyOrRefreshing");
            }
        }
    }
}
