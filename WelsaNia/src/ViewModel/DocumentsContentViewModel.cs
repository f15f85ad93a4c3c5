/*
 * Builds the documents screen from the storage-file tree returned by StorageFileService.
 * StorageFiles holds the top-level entries, Folder the shown directory, and StorageFilesFlat a
 * flattening of the shown subtree. Navigation, refresh and the Filter setter all end in
 * LoadDocumentItems, which rebuilds DocumentItems as one flat list of group headers and rows.
 * Changing Folder or DocumentItems raises Title and NavigationBackButton so the toolbar follows.
 */
using NorbeRio.StorageFile;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelsaNia.ViewModel
{
    public class DocumentsContentViewModel : CustomViewModelBase, IViewModel, IContentViewModelBase
    {
        // Navigation
        private IEnumerable<StorageFileDisplay> StorageFiles, StorageFilesFlat;

        private StorageFileDisplay folder;
        /// <summary>
        /// A null value stands for the root, and each change raises the properties derived from it.
        /// </summary>
        private StorageFileDisplay Folder 
        {
            get
            {
                return folder;
            }
            set
            {
                folder = value;
                OnPropertyChanged("IsInFolder");
                OnPropertyChanged("Title");
                OnPropertyChanged("NavigationBackButton");
            }
        }
        public bool IsInFolder
        {
            get
            {
                return Folder != null;
            }
        }

        // Filter
        private string filter = string.Empty;
        /// <summary>
        /// Each assignment rebuilds the list synchronously between the two busy changes; null or
        /// empty brings back the folder view.
        /// </summary>
        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                filter = value;
                IsBusy = true;
                LoadDocumentItems();
                IsBusy = false;
            }
        }

        // List items
        private IEnumerable<DocumentItem> documentItems { get; set; }
        public IEnumerable<DocumentItem> DocumentItems
        {
            get { return documentItems; }
            set 
            { 
                documentItems = value;
                OnPropertyChanged("DocumentItems");
                OnPropertyChanged("Title");
                OnPropertyChanged("NavigationBackButton");
            }
        }

        public string Title
        {
            get
            {
                if (Folder == null)
                {
                    return Constants.Current.AppNameText;
                }
                else
                {
                    // The parent is looked up among StorageFiles entries; a ParentId of -1 or a
                    // parent not found there gives the localized storage-file title.
                    if (Folder.ParentId != -1)
                    {
                        var parentFolder = StorageFiles.FirstOrDefault(x => x.Id == Folder.ParentId && x.IsDirectory == true);
                        if (parentFolder != null)
                        {
                            return parentFolder.FileName;
                        }
                    }
                    return StringLocator.Current.T("Andere.StorageFile.Titel");
                }
            }
        }
        public bool NavigationBackButton
        {
            get
            {
                return IsInFolder;
            }
        }

        /// <summary>
        /// Fetches only while nothing is loaded, and later visits keep the cached tree until
        /// RefreshData.
        /// </summary>
        public async Task LoadData()
        {
            if (StorageFiles == null)
            {
                IsBusy = true;
                await RefreshData();
                IsBusy = false;
            }
        }

        // Data
        public async Task RefreshData()
        {
            IsRefreshing = true;
            var result = await WebClient.Current.StorageFileService.GetStorageFiles();
            
            StorageFiles = result;
            StorageFilesFlat = GetFlatStructure();
            // The tree was replaced, so the shown folder is looked up again by Id among the new
            // entries; if it is gone, Folder becomes null and the root shows.
            if (Folder != null)
            {
                Folder = StorageFilesFlat.FirstOrDefault(x => x.Id == Folder.Id && x.IsDirectory == true);
            }
            LoadDocumentItems();
            IsRefreshing = false;
        }

        // List item events
        public Task Navigate(int folderId)
        {
            // An id of -1 means the root. Other ids are searched in StorageFilesFlat, which after
            // the last build holds only the shown folder's subtree, and an id not found there
            // leaves Folder null.
            if (folderId != -1)
            {
                Folder = StorageFilesFlat.FirstOrDefault(x => x.Id == folderId && x.IsDirectory == true);
            }
            else
            {
                Folder = null;
            }
            DocumentItems = new List<DocumentItem>();
            LoadDocumentItems();
            return Task.CompletedTask;
        }
        public Task NavigateBack()
        {
            if (Folder != null)
            {
                // When the parent is not among StorageFiles entries, Folder becomes null and the
                // root list shows; at the root this only rebuilds the list.
                Folder = StorageFiles.FirstOrDefault(x => x.Id == Folder.ParentId && x.IsDirectory == true);
            }
            DocumentItems = new List<DocumentItem>();
            LoadDocumentItems();
            return Task.CompletedTask;
        }

        // Base for the toolbar back button
        public async Task GoBack()
        {
            await NavigateBack();
        }

        private void LoadDocumentItems(bool folderChanged = true, bool filterChanged = true)
        {
            List<DocumentItem> items = new List<DocumentItem>();
            // StorageFilesFlat is narrowed to the shown folder and its descendants, so the search
            // below and Navigate only see that part of the tree.
            if (Folder != null)
            {
                StorageFilesFlat = GetFlatStructure(Folder.Children);
            }
            else 
            {
                StorageFilesFlat = GetFlatStructure();
            }

            IEnumerable<StorageFileDisplay> storageFiles;

            if (!string.IsNullOrEmpty(Filter))
            {
                string filter = Filter.ToLower();
                // Keeps only files whose lower-cased name or description contains the lower-cased
                // filter, newest first; "LAB.pdf" matches "ab".
                var foundFiles = StorageFilesFlat.Where(x => x.IsDirectory == false && (x.FileName.ToLower().Contains(filter) || GetStorageFileDescription(x).ToLower().Contains(filter))).OrderByDescending(x => x.CreatedDate);
                // foundFiles is a deferred query, so it runs once for this count and again for the
                // loop.
                items.Add(new DocumentItem { GroupLabel = string.Format("{0} {1}", foundFiles.Count(), StringLocator.Current.T("Andere.StorageFile.Treffer")), IsRoot = true });
                
                // Only search rows get a Path, prefixed with this localized label.
                string rootFolder = StringLocator.Current.T("Andere.StorageFile.Gefunden_in");
                foreach (var document in foundFiles)
                {
                    items.Add(new DocumentItem {
                        StorageFileId = document.Id,
                        IsNew = document.IsNew,
                        Title = document.FileName,
                        Description = GetStorageFileDescription(document),
                        Description2 = document.Description2,
                        Path = rootFolder + " " + document.Path,
                        IsDirectory = document.IsDirectory,
                        Children = document.Children,
                        ImageSource = ImageSourceManager.Current.FromFileExtesions(document.FileName, document.IsDirectory)
                    });
                }
                DocumentItems = items;
                // Returning here keeps the new-documents group and the folder listing out of
                // search results.
                return;
            }
            else
            {
                if (Folder == null)
                {
                    // At the root, entries flagged IsNew anywhere in the tree, directories
                    // included, come first, newest first.
                    if (StorageFilesFlat.Where(x => x.IsNew == true).OrderByDescending(x => x.CreatedDate).Count() > 0)
                    {
                        items.Add(new DocumentItem { GroupLabel = StringLocator.Current.T("Andere.StorageFile.Neue_Dokumente"), IsRoot = true });
                        foreach (var document in StorageFilesFlat.Where(x => x.IsNew == true).OrderByDescending(x => x.CreatedDate))
                        {
                            items.Add(new DocumentItem {
                                StorageFileId = document.Id,
                                IsNew = document.IsNew,
                                Title = document.FileName,
                                Description = GetStorageFileDescription(document),
                                Description2 = document.Description2,
                                IsDirectory = document.IsDirectory,
                                Children = document.Children,
                                ImageSource = ImageSourceManager.Current.FromFileExtesions(document.FileName, document.IsDirectory)
                            });
                        }
                    }
                }
                // Only the direct children of Folder, or the top-level entries, follow this
                // header, so a new top-level document appears in both groups.
                items.Add(new DocumentItem { GroupLabel = Folder?.FileName ?? StringLocator.Current.T("Andere.StorageFile.Titel"), IsRoot = Folder == null });
                storageFiles = Folder?.Children ?? StorageFiles;
            }

            if (storageFiles != null && storageFiles.Count() > 0)
            {
                foreach (var storageFile in storageFiles)
                {
                    items.Add(new DocumentItem { 
                        StorageFileId = storageFile.Id,
                        IsNew = storageFile.IsNew,
                        Title = storageFile.FileName,
                        Description = GetStorageFileDescription(storageFile),
                        Description2 = storageFile.Description2,
                        IsDirectory = storageFile.IsDirectory,
                        Children = storageFile.Children,
                        ImageSource = ImageSourceManager.Current.FromFileExtesions(storageFile.FileName, storageFile.IsDirectory)
                    });
                }
            }
            DocumentItems = items;
        }
        private List<StorageFileDisplay> GetFlatStructure(List<StorageFileDisplay> children = null)
        {
            List<StorageFileDisplay> cache = new List<StorageFileDisplay>();
            FillFlatStructure(cache, children != null ? children : StorageFiles);
            return cache;
        }
        /// <summary>
        /// Adds each entry before its children: A with children B and C, and B with child D, give
        /// A, B, D, C. A null sequence adds nothing.
        /// </summary>
        private void FillFlatStructure(List<StorageFileDisplay> cache, IEnumerable<StorageFileDisplay> storageFiles)
        {
            if (storageFiles != null)
            {
                foreach (var storageFile in storageFiles)
                {
                    cache.Add(storageFile);
                    if (storageFile.Children.Count > 0)
                    {
                        FillFlatStructure(cache, storageFile.Children);
                    }
                }
            }
        }
        /// <summary>
        /// Directories return their Description unchanged, which may be null. Files return the
        /// short creation date, with " | " and the description appended when there is one.
        /// </summary>
        private string GetStorageFileDescription(StorageFileDisplay storageFile)
        {
            string date = storageFile.CreatedDate.ToShortDateString();
            if (storageFile.IsDirectory)
            {
                return storageFile.Description;
            }
            else
            {
                if (string.IsNullOrEmpty(storageFile.Description))
                {
                    return date ?? "";
                }
                else
                {
                    return date + " | " + storageFile.Description;
                }
            }
        }

        /// <summary>
        /// Setting Filter runs LoadDocumentItems with no tree loaded, so DocumentItems ends with
        /// just the root header, and StorageFiles being null makes the next LoadData fetch again.
        /// </summary>
        public void CleanUp()
        {
            StorageFiles = null;
            StorageFilesFlat = null;
            Folder = null;
            DocumentItems = null;
            Filter = null;
        }
    }
}
