/*
 * Shows the message thread of the selected subject, bound to the shared messages view model from
 * the locator. Reply sets a flag on that view model. An attachment button downloads the file's
 * content and opens it behind a loading dialog. Each new item source scrolls the list to its last
 * message, or hides the list when there is none.
 */
using System;
using NorbeRio;
using Xamarin.Forms;
using NorbeRio.MessageExchange;
using NorbeRio.StorageFile;
using WelsaNia.ViewModel;
using WelsaNia.Tools;
using WelsaNia.Web;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;
using Acr.UserDialogs;
using WelsaNia.Locales;
using WelsaNia.Controls;

namespace WelsaNia.Views.Main.MessageExchange
{
    public partial class MessageExchangeDetailView : ContentView
    {
      
        public MessagesContentViewModel ViewModel { get { return ViewModelLocator.Current.MessagesContent; } }

        public MessageExchangeDetailView()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }     


        private void Reply_Click(object sender, EventArgs e)
        {
            ViewModel.AddMessageExchange = true;
        }

        private async void File_Clicked(object sender, EventArgs e)
        {
            // The attachment comes from the button's binding context; any other sender or context
            // leaves it null and the tap does nothing.
            var storageFile = (sender as SPButton)?.BindingContext as StorageFileDisplay;


            if (storageFile != null)
            {
                try
                {
                    UserDialogs.Instance.ShowLoading(StringLocator.Current.T("Andere.Mobile.Dialog.Warten"), MaskType.Black);
                    var file = await WebClient.Current.StorageFileService.GetStorageFileContent(storageFile.Id);

                    if (file != null)
                    {
                        await Tools.FileManager.OpenFile(file.Contents, file.FileName, false);
                    }
                }
                catch (Exception ex)
                {
                    await App.Current.HandleException(ex);
                }
                finally
                {
                    // This runs after success, a null result or a handled error, so the loading
                    // dialog does not stay open.
                    UserDialogs.Instance.HideLoading();
                }
            }
        }

        private async void ListView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ItemsSource")
            {
                var lastMessageGrouping = ViewModel.SelectedSubjectMessageGroups?.LastOrDefault();
                var lastMessage = lastMessageGrouping?.LastOrDefault();

                if (lastMessage != null)
                {
                    // The short delay lets the list lay out the new items before scrolling;
                    // opacity becomes 1 only after the jump to the end.
                    await Task.Delay(50);

                    DetailListView.ScrollTo(lastMessage, ScrollToPosition.Start, false);
                    DetailListView.Opacity = 1;
                }
                else
                {
                    // A missing or empty group list hides the list view.
                    DetailListView.Opacity = 0;
                }
            }
        }
    }
}
