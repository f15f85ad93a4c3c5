/*
 * Holds the state of the document-transfer screen: the dashboard loaded from the server, and
 * either an opened transfer or a draft for sending one. Selecting and sending exclude each other,
 * and either one switches the title and back button to the detail state. Opening a transfer also
 * starts marking its notification as read, which reloads the dashboard in the background. LoadData
 * fetches only when no dashboard is held, while RefreshData always refetches and re-resolves the
 * open transfer by id. The dropdown sources for who signs and for sign quality are built on first
 * read and then cached.
 */
namespace WelsaNia.ViewModel
{
    using NorbeRio;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using WelsaNia.Web;
    using System.Threading.Tasks;
    using NorbeRio.DocumentTransfer;
    using WelsaNia.Locales;

    public class DocumentTransferContentViewModel : CustomViewModelBase, IViewModel, IContentViewModelBase
    {
        #region Public Properties

        public string Title => NavigationBackButton ? StringLocator.Current.T("Andere.Mobile.Menu.DocumentTransfer") : Resources.Constants.Current.AppNameText;

        /// <summary>
        /// True while either detail state is active, which is what GoBack clears.
        /// </summary>
        public bool NavigationBackButton => SelectedDocumentTransfer != null || SendDocumentTransfer != null;

        private DocumentTransferDashboard dashboard;
        public DocumentTransferDashboard Dashboard
        {
            get { return dashboard; }
            set
            {
                dashboard = value;
                OnPropertyChanged(nameof(Dashboard));
            }
        }

        private DocumentTransferDisplay selectedDocumentTransfer;
        public DocumentTransferDisplay SelectedDocumentTransfer
        {
            get { return selectedDocumentTransfer; }
            set
            {
                // A non-null selection closes any send draft by writing the field directly, so the
                // draft setter and its own notifications are bypassed.
                if(value != null)
                {
                    sendDocumentTransfer = null;

                    // Preselects the subject only when the dashboard offers exactly one subject
                    // type, so the user has nothing to choose.
                    if (value.Subject == null)
                    {
                        if (Dashboard.SubjectTypeValues?.Count == 1)
                        {
                            value.Subject = Dashboard.SubjectTypeValues[0];
                        }
                    }
                }
                selectedDocumentTransfer = value;
                OnPropertyChanged(nameof(SelectedDocumentTransfer));
                OnPropertyChanged(nameof(SendDocumentTransfer));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(NavigationBackButton));
                // Runs on every assignment, null included, but only acts when a transfer is
                // selected.
                MarkSelectedDocumentTransferAsRead();
            }
        }

        private SendDocumentTransferSimple sendDocumentTransfer;
        public SendDocumentTransferSimple SendDocumentTransfer
        {
            get { return sendDocumentTransfer; }
            set
            {
                // Opening a draft clears the selection, but an empty draft leaves any selection in
                // place.
                if(value != null)
                {
                    selectedDocumentTransfer = null;
                }
                sendDocumentTransfer = value;
                OnPropertyChanged(nameof(SendDocumentTransfer));
                OnPropertyChanged(nameof(SelectedDocumentTransfer));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(NavigationBackButton));
            }
        }

        private ObservableCollection<DataSourceItem> whoSignsDataSource;
        /// <summary>
        /// Built on first read with two fixed choices, which never change afterwards.
        /// </summary>
        public ObservableCollection<DataSourceItem> WhoSignsDataSource
        {
            get
            {
                if(whoSignsDataSource == null)
                {
                    whoSignsDataSource = new ObservableCollection<DataSourceItem>() {
                        new DataSourceItem() { Value = DocumentTransferSignWhoSigns.Me, DisplayText = StringLocator.Current.T("Andere.DocumentTransfer.Nur_ich") },
                        new DataSourceItem(){ Value = DocumentTransferSignWhoSigns.MeAndMyPartner, DisplayText = StringLocator.Current.T("Andere.DocumentTransfer.Ich_und_mein_Partner") },
                    };
                }
                return whoSignsDataSource;
            }
        }

        private List<DataSourceItem> signQualityDataSource;
        /// <summary>
        /// Cached only once the accepted qualities resolve to a non-null list. Until then it
        /// returns null and retries on each read, and later setting changes are not picked up. The
        /// localization key adds the enum name, so a quality named X reads
        /// Andere.DocumentTransfer.Beweiskraft_X.
        /// </summary>
        public List<DataSourceItem> SignQualityDataSource
        {
            get
            {
                if(signQualityDataSource == null && DocumentTransferSignQualities != null)
                {
                    signQualityDataSource = new List<DataSourceItem>();
                    foreach(var sq in DocumentTransferSignQualities)
                    {
                        signQualityDataSource.Add(new DataSourceItem() { Value = sq, DisplayText = StringLocator.Current.T($"Andere.DocumentTransfer.Beweiskraft_{sq}") });
                    }
                }
                return signQualityDataSource;
            }
        }

        /// <summary>
        /// Parses the semicolon-separated setting on every read and skips entries that
        /// Enum.TryParse rejects. For example, "Q1;bogus" yields only Q1 if Q1 is a member. An
        /// empty setting, or one where nothing parses, gives null rather than an empty list.
        /// </summary>
        public List<DocumentTransferSignQuality> DocumentTransferSignQualities
        {
            get
            {
                if (!string.IsNullOrEmpty(Resources.Constants.Current.DocumentTransferAcceptedSignQualities))
                {
                    List<DocumentTransferSignQuality> result = new List<DocumentTransferSignQuality>();
                    var split = Resources.Constants.Current.DocumentTransferAcceptedSignQualities.Split(';');
                    foreach (string a in split)
                    {
                        if (System.Enum.TryParse(a, out DocumentTransferSignQuality outVal))
                        {
                            result.Add(outVal);
                        }
                    }

                    if (result.Count > 0)
                    {
                        return result;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The backing store is a private auto-property, so the public property adds only change
        /// notification.
        /// </summary>
        private bool documentTransferIsNavigating { get; set; }
        public bool DocumentTransferIsNavigating
        {
            get { return documentTransferIsNavigating; }
            set
            {
                documentTransferIsNavigating = value;
                OnPropertyChanged(nameof(DocumentTransferIsNavigating));
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Because this is async void, callers return before the delay ends. Selection changes
        /// raise the navigating flag for 250 ms around the notification, so views can react to the
        /// transition. Both detail setters raise both names, which starts two overlapping windows,
        /// and the first to finish clears the flag.
        /// </summary>
        public override async void OnPropertyChanged(string name)
        {
            switch (name)
            {
                case nameof(SelectedDocumentTransfer):
                case nameof(SendDocumentTransfer):
                    DocumentTransferIsNavigating = true;
                    base.OnPropertyChanged(name);
                    await Task.Delay(250);
                    DocumentTransferIsNavigating = false;
                    break;
                default:
                    base.OnPropertyChanged(name);
                    break;
            }
        }

        public void CleanUp()
        {
            Dashboard = null;
            SelectedDocumentTransfer = null;
            SendDocumentTransfer = null;
        }

        /// <summary>
        /// Clears both detail states, which returns the screen to the dashboard.
        /// </summary>
        public Task GoBack()
        {
            SelectedDocumentTransfer = null;
            SendDocumentTransfer = null;
            return Task.CompletedTask;
        }

        public async Task LoadData()
        {
            // A held dashboard is only re-announced after a 50 ms pause, which makes bound views
            // redraw without another server call.
            if(Dashboard == null)
            {
                IsBusy = true;
                await RefreshData();
                IsBusy = false;
            } else
            {
                IsBusy = true;
                await Task.Delay(50);
                OnPropertyChanged(nameof(Dashboard));
                IsBusy = false;
            }
        }

        public async Task RefreshData()
        {
            // With the feature off this returns before IsRefreshing is set, so no refresh
            // indicator appears.
            if (!Resources.Constants.Current.IsDocumentTransferEnabled)
            {
                return;
            }
            IsRefreshing = true;
            var response = await WebClient.Current.DocumentTransferService.GetDashboard();
            Dashboard = response;
            if (SelectedDocumentTransfer != null)
            {
                // Swaps in the freshly loaded copy with the same id, or null if it is gone. This
                // goes through the setter, so it re-runs the read-marking.
                SelectedDocumentTransfer = Dashboard.DocumentTransfers.FirstOrDefault(x => x.DocumentTransferId == SelectedDocumentTransfer.DocumentTransferId);
            }
            IsRefreshing = false;
        }

        public void MarkSelectedDocumentTransferAsRead()
        {
            if (SelectedDocumentTransfer != null)
            {
                // Matches notifications of the document-transfer type whose integer reference
                // equals the transfer id.
                Notification notification = ViewModelLocator.Current.Notification.Notifications.FirstOrDefault(x => x.ReferenceType == Notification.NotificationReferenceType.DocumentTransfer && x.ReferenceInt == SelectedDocumentTransfer.DocumentTransferId);

                if (notification != null)
                {
                    // Starts the server call, the notification refresh and the dashboard reload
                    // without blocking the calling thread. Any failure is swallowed, so the
                    // notification may stay unread.
                    _ = ((System.Func<Task>)(async () =>
                    {
                        try
                        {
                            await WebClient.Current.NotificationService.MarkNotificationAsRead(notification.Id);
                            await App.Current.RefreshNotifications();
                            await RefreshData();
                        }
                        catch
                        {
                        }
                    }))();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// A form model for a new transfer. Each input has a matching list that holds its validation
    /// messages.
    /// </summary>
    public class SendDocumentTransferSimple
    {
        public DocumentTransferSubjectDisplay Subject { get; set; }
        public List<string> SubjectErrors { get; set; }

        public string SubjectText { get; set; }
        public List<string> SubjectTextErrors { get; set; }

        public DataFieldFile File { get; set; }
        public List<string> FileErrors { get; set; }

        public bool Sign { get; set; }
        public List<string> SignErrors { get; set; }

        public DataSourceItem WhoSignsItem { get; set; }
        public List<string> WhoSignsErrors { get; set; }

        public string PartnerEmail { get; set; }
        public List<string> PartnerEmailErrors { get; set; }

        public DataSourceItem SignQualityItem { get; set; }
        public List<string> SignQualityErrors { get; set; }
    }
}
