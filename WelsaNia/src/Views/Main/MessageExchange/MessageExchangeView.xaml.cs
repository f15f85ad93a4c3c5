/*
 * Shows message exchanges and drives the shared view model's state from its event handlers. The
 * constructor makes the locator's MessagesContent model the binding context, and the list refresh,
 * back, new, reply and item-tap handlers all change that model. Back leaves compose mode first,
 * then clears the selected subject. Tapping an attachment fetches its content from the web storage
 * service behind a loading dialog, then opens it.
 */
using Acr.UserDialogs;
using NorbeRio.MessageExchange;
using NorbeRio.StorageFile;
using WelsaNia.Controls;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.ViewModel;
using WelsaNia.Web;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace WelsaNia.Views.Main.MessageExchange
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageExchangeView : ContentView
    {
        /// <summary>
        /// Defaults to true and binds one way; with no change callback, setting it only updates the
        /// stored value that bindings read.
        /// </summary>
        public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create("ShowHeader", typeof(bool), typeof(MessageExchangeView), true, propertyChanged: null, defaultBindingMode: BindingMode.OneWay);
        public bool ShowHeader
        {
            get
            {
                return (bool)GetValue(ShowHeaderProperty);
            }
            set
            {
                SetValue(ShowHeaderProperty, value);
            }
        }

        /// <summary>
        /// Every read goes through ViewModelLocator.Current, so the handlers always act on the
        /// locator's current MessagesContent.
        /// </summary>
        public MessagesContentViewModel ViewModel => ViewModelLocator.Current.MessagesContent;

        public MessageExchangeView()
        {
            InitializeComponent();
            // Set after InitializeComponent so the loaded layout's bindings resolve against the
            // view model.
            BindingContext = ViewModel;
        }

        private async void ListView_Refreshing(object sender, EventArgs e)
        {
            ListView listView = sender as ListView;
            if (listView != null)
            {
                listView.IsRefreshing = true;
                try
                {
                    // Errors go to HandleException, then the spinner is turned off.
                    await ViewModel.RefreshData();
                }
                catch (Exception ex)
                {
                    await App.Current.HandleException(ex);
                }
                listView.IsRefreshing = false;
            }
        }

        private void Back_Clicked(object sender, EventArgs eventArgs)
        {
            // When composing, Back only leaves compose mode, so getting from a reply back to the
            // subject list takes two presses.
            if (ViewModel.AddMessageExchange)
            {
                ViewModel.AddMessageExchange = false;
            }
            else
            {
                ViewModel.SelectedSubject = null;
            }
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListView listView = sender as ListView;
            if (listView != null)
            {
                // Clearing the selection at once lets the same row be picked again and leaves no
                // row highlighted.
                listView.SelectedItem = null;
            }
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListView listView = sender as ListView;
            if (listView != null)
            {
                listView.SelectedItem = null;
            }
        }

        private void NewMessage_Click(object sender, EventArgs e)
        {
            ViewModel.AddMessageExchange = true;
        }

        private void Reply_Click(object sender, EventArgs e)
        {
            // Reply sets the same flag as New Message and passes nothing else.
            ViewModel.AddMessageExchange = true;
        }

        private async void File_Clicked(object sender, EventArgs e)
        {
            // A direct cast, unlike the checked casts elsewhere, so a sender that is not an
            // SPButton throws here.
            SPButton button = (SPButton)sender;
            StorageFileDisplay file = button.BindingContext as StorageFileDisplay;
            if (file != null)
            {
                try
                {
                    UserDialogs.Instance.ShowLoading(StringLocator.Current.T("Andere.Mobile.Dialog.Warten"), MaskType.Black);
                    var fileContent = await WebClient.Current.StorageFileService.GetStorageFileContent(file.Id);
                    // Missing content is skipped without a message; the finally block hides the
                    // loading dialog on every path.
                    if (fileContent != null)
                    {
                        await FileManager.OpenFile(fileContent.Contents, fileContent.FileName, false);
                    }
                }
                catch (Exception ex)
                {
                    await App.Current.HandleException(ex);
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
        }

        private async void Item_Clicked(object sender, EventArgs e)
        {
            SPButton button = sender as SPButton;
            if (button != null)
            {
                MessageExchangeDisplay item = button.BindingContext as MessageExchangeDisplay;
                if (item != null)
                {
                    this.ViewModel.IsBusy = true;
                    // SelectedSubject is assigned on a thread-pool thread, and IsBusy stays true
                    // until that assignment has finished.
                    await Task.Run(() =>
                    {
                        this.ViewModel.SelectedSubject = item;
                    });
                    this.ViewModel.IsBusy = false;
                }
            }
        }
    }
}
