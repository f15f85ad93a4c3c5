/*
 * Shows a content screen that holds no post box of its own and instead reads the one held by the
 * messages content view model through ViewModelLocator. Both screens therefore show the same
 * object. LoadData starts that model's load only while its post box is still null, and then raises
 * PostBox. Refresh, back and clean-up do nothing.
 */
using NorbeRio.MessageExchange;
using WelsaNia.Resources;
using System.Threading.Tasks;

namespace WelsaNia.ViewModel
{
    public class ContactContentViewModel : CustomViewModelBase, IViewModel, IContentViewModelBase
    {
        public string Title
        {
            get
            {
                return Constants.Current.AppNameText;
            }
        }
        public MessageExchangePostBox PostBox
        {
            get
            {
                return ViewModelLocator.Current.MessagesContent.PostBox;
            }
        }
        public bool NavigationBackButton
        {
            get
            {
                return false;
            }
        }

        public async Task LoadData()
        {
            if (ViewModelLocator.Current.MessagesContent.PostBox == null)
            {
                IsBusy = true;

                await ViewModelLocator.Current.MessagesContent.LoadData();
                
                // Raised after the await, so the binding reads the post box the shared load has
                // just set.
                OnPropertyChanged("PostBox");

                IsBusy = false;
            }
            else
            {
                OnPropertyChanged("PostBox");
            }
        }

        public async Task RefreshData()
        {
            await Task.CompletedTask;
        }

        public async Task GoBack()
        {
            await Task.CompletedTask;
        }

        public void CleanUp()
        {
            
        }
    }
}
