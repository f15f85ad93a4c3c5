/*
 * Code-behind for a storage file browser whose list events are handled through a shared documents
 * view model. Pull-to-refresh reloads the view model's data. Selecting a row does one of three
 * things: a group label row goes back, a directory opens by id, and a file is downloaded and
 * opened. When an opened file is new, its notification is marked read and the data is refreshed.
 * Exceptions in these async void handlers are caught and passed to the app's exception handler.
 */
using System;
using Acr.UserDialogs;
using NorbeRio;
using static NorbeRio.Notification;
using WelsaNia.ViewModel;
using WelsaNia.Tools;
using WelsaNia.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.StorageFile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StorageFileView : ContentView
    {
        /// <summary>
        /// Read from the locator on every access, so the view always works with whatever instance
        /// the locator currently returns.
        /// </summary>
        public DocumentsContentViewModel ViewModel => ViewModelLocator.Current.DocumentsContent;

        public StorageFileView()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }
        
        private async void DocumentListView_Refreshing(object sender, System.EventArgs e)
        {
            var listView = sender as ListView;
            
            try
            {
                await ViewModel.RefreshData();
            }
            catch (Exception exc)
            {
                await App.Current.HandleException(exc);
            }

            // The spinner is cleared after both success and failure, because the catch above does
            // not rethrow.
            if (listView != null)
                listView.IsRefreshing = false;
        }
        
        private void DocumentListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private async void DocumentListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = sender as ListView;

            if (listView != null && e.SelectedItem != null)
            {
                var selectedItem = e.SelectedItem;
                var item = selectedItem as DocumentItem;

                if (item != null)
                {
                    // Clearing the selection lets the same row be tapped again. It also raises
                    // ItemSelected with a null item, which the null check above ignores.
                    listView.SelectedItem = null;

                    if (!string.IsNullOrEmpty(item.GroupLabel))
                    {
                        await ViewModel.NavigateBack();
                    }
                    else if (item.StorageFileId > 0)
                    {
                        // Reached only for items with a positive id; items with an id of zero or
                        // less and no group label do nothing.
                        if (item.IsDirectory)
                        {
                            await ViewModel.Navigate(item.StorageFileId);
                        }
                        else
                        {
                            UserDialogs.Instance.ShowLoading(Locales.StringLocator.Current.T("Andere.Mobile.Dialog.Warten"), MaskType.Black);

                            try
                            {
                                var fileContent = await WebClient.Current.StorageFileService.GetStorageFileContent(item.StorageFileId);
                                await FileManager.OpenFile(fileContent.Contents, fileContent.FileName, false);

                                // For new items, the notification is marked read before the app
                                // notifications and this list are refreshed, so the refreshed data
                                // reflects the read state.
                                if (item.IsNew)
                                {
                                    await WebClient.Current.NotificationService.MarkNotificationAsRead(NotificationReferenceType.StorageFile, item.StorageFileId);
                                    await App.Current.RefreshNotifications();
                                    await ViewModel.RefreshData();
                                }
                            }
                            catch (Exception exc)
                            {
                                await App.Current.HandleException(exc);
                            }
                            finally
                            {
                                // Also runs when the download or open fails, so the loading mask
                                // is hidden on errors as well.
                                UserDialogs.Instance.HideLoading();
                            }
                        }
                    }
                }
            }
        }

        private async void Back_Clicked(object sender, EventArgs eventArgs)
        {
            await ViewModel.NavigateBack();
        }
    }
}
