/*
 * Hosts the message-exchange and document-transfer screens as two tabs, delegating to whichever
 * child the selected tab index maps to. Title, back button, back navigation, loading and
 * refreshing all pass through to that child. The first LoadData subscribes to both children so
 * that their title and back-button changes are re-raised here. Tab indices are fixed, whichever
 * features are enabled.
 */
namespace WelsaNia.ViewModel
{
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Syncfusion.XForms.TabView;

    public class ServicesContentViewModel : CustomViewModelBase, IViewModel, IContentViewModelBase
    {
        /// <summary>
        /// Guards the one-time subscription in LoadData, so repeated loads add no more handlers.
        /// </summary>
        private bool propertyChangedEventsAdded = false;

        #region Public Properties

        private int selectedTabIndex = 0;
        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                selectedTabIndex = value;
                OnPropertyChanged(nameof(SelectedTabIndex));
            }
        }

        /// <summary>
        /// Counts the enabled features, giving 0, 1 or 2 tab headers.
        /// </summary>
        public int VisibleHeaderCount
        {
            get
            {
                if (Resources.Constants.Current.IsMessageExchangeEnabled && Resources.Constants.Current.IsDocumentTransferEnabled)
                {
                    return 2;
                }
                else if(Resources.Constants.Current.IsMessageExchangeEnabled || Resources.Constants.Current.IsDocumentTransferEnabled)
                {
                    return 1;
                } else
                {
                    return 0;
                }
            }
        }

        public int MessageExchangeIndex => 0;
        public bool MessageExchangeVisible => Resources.Constants.Current.IsMessageExchangeEnabled;
        public int DocumentTransferIndex => 1;
        public bool DocumentTransferVisible => Resources.Constants.Current.IsDocumentTransferEnabled;

        public TabDisplayMode ServicesTabDisplayMode
        {
            get
            {
                // Tabs show images with text while the child is in a detail state.
                if (CurrentViewModel != null && CurrentViewModel.NavigationBackButton)
                {
                    return TabDisplayMode.ImageWithText;
                } else
                {
                    return TabDisplayMode.Text;
                }
            }
        }

        public IContentViewModelBase CurrentViewModel
        {
            get
            {
                // Index 0 maps to messages and 1 to document transfer. Any other index gives null,
                // which makes every delegating member fall back to its default.
                if(SelectedTabIndex == MessageExchangeIndex)
                {
                    return ViewModelLocator.Current.MessagesContent;
                } else if(SelectedTabIndex == DocumentTransferIndex)
                {
                    return ViewModelLocator.Current.DocumentTransferContent;
                } else
                {
                    return null;
                }
            }
        }

        public string Title => CurrentViewModel != null && CurrentViewModel.NavigationBackButton ? CurrentViewModel.Title : Resources.Constants.Current.AppNameText;
        public bool NavigationBackButton
        {
            get
            {
                // Each read also announces a display-mode change, which keeps the tab style in
                // step with the back button.
                OnPropertyChanged(nameof(ServicesTabDisplayMode));
                return CurrentViewModel != null && CurrentViewModel.NavigationBackButton;
            }
        }
        #endregion

        #region Public Methods

        public void CleanUp()
        {
        }

        public Task GoBack()
        {
            // Only delegates when the child has a state to leave. Otherwise nothing happens.
            if (CurrentViewModel != null && CurrentViewModel.NavigationBackButton)
            {
                return CurrentViewModel.GoBack();
            }
            else
            {
                return Task.CompletedTask;
            }
        }

        public Task LoadData()
        {
            if (!propertyChangedEventsAdded)
            {
                // The handlers are never removed, so the children keep this view model referenced.
                ViewModelLocator.Current.MessagesContent.PropertyChanged += (object o, PropertyChangedEventArgs e) =>
                {
                    PropertChanged(e.PropertyName);
                };
                ViewModelLocator.Current.DocumentTransferContent.PropertyChanged += (object o, PropertyChangedEventArgs e) =>
                {
                    PropertChanged(e.PropertyName);
                };
                propertyChangedEventsAdded = true;
            }
            // Setting SelectedTabIndex raises no title or back-button change, so they are raised
            // here before the active child loads.
            if(CurrentViewModel != null)
            {
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(NavigationBackButton));
                return CurrentViewModel.LoadData();
            } else
            {
                return Task.CompletedTask;
            }
        }

        public Task RefreshData()
        {
            if (CurrentViewModel != null)
            {
                return CurrentViewModel.RefreshData();
            }
            else
            {
                return Task.CompletedTask;
            }
        }

        private void PropertChanged(string propertyName)
        {
            // Only these two names are forwarded. Other child changes stay with the child.
            if(propertyName == nameof(Title) || propertyName == nameof(NavigationBackButton))
            {
                OnPropertyChanged(propertyName);
            }
        }
        #endregion
    }
}
