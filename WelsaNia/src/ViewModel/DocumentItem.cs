/*
 * Holds one row of the documents list, which is either a group header with GroupLabel set or a
 * storage-file entry with its texts, icon and children. Only IsBusy raises PropertyChanged. The
 * other properties are filled when the row is built and give no notice when changed later.
 */
using NorbeRio.StorageFile;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace WelsaNia.ViewModel
{
    public class DocumentItem : INotifyPropertyChanged
    {
        public string GroupLabel { get; set; }
        public int StorageFileId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Description2 { get; set; }
        public string Path { get; set; }
        public bool IsRoot { get; set; }
        public bool IsNew { get; set; }
        public bool IsDirectory { get; set; }
        public List<StorageFileDisplay> Children { get; set; }
        public ImageSource ImageSource { get; set; }
        
        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            { 
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
