/*
 * Drives the message-exchange screen, which has three states: the post-box list, one subject's
 * message thread, and the form for a new message. The screen state comes from AddMessageExchange
 * and SelectedSubject, and CurrentView, Title and NavigationBackButton all derive from these two.
 * Selecting a subject that has a notification marks it read on the server and then silently
 * reloads the post box. The reload swaps in the fresh copy of the selected subject by id.
 * MessageGrouping gives the thread its date-keyed sections.
 */
namespace WelsaNia.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using NorbeRio.MessageExchange;
    using WelsaNia.Web;

    public class MessagesContentViewModel : CustomViewModelBase, IViewModel, IContentViewModelBase
    {
        #region Public Properties

        private MessageExchangePostBox postBox;
        public MessageExchangePostBox PostBox
        {
            get { return postBox; }
            set
            {
                postBox = value;
                OnPropertyChanged(nameof(PostBox));
                OnPropertyChanged(nameof(SubjectTypeValues));
            }
        }

        /// <summary>
        /// Null when there is no post box, or when its subject values are not a List instance,
        /// because of the as-cast.
        /// </summary>
        public List<MessageExchangeSubjectDisplay> SubjectTypeValues => PostBox?.SubjectTypeValues as List<MessageExchangeSubjectDisplay>;

        public enum MessageExchangeViews
        {
            MessageExchangeView = 1,
            MessageExchangeDetailView = 2,
            AddMessageExchangeView = 3
        }
        private MessageExchangeDisplay selectedSubject;
        public MessageExchangeDisplay SelectedSubject
        {
            get { return selectedSubject; }
            set
            {
                selectedSubject = value;

                // Marking is fire-and-forget because the method is async void, so notifications
                // are raised before the server call finishes.
                if (selectedSubject != null && selectedSubject.HasNotification)
                {
                    MarkSelectedSubjectAsRead();
                }

                OnPropertyChanged(nameof(SelectedSubjectMessageGroups));
                OnPropertyChanged(nameof(SelectedSubject));
                OnPropertyChanged(nameof(SelectedSubjectInfo));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(NavigationBackButton));
                OnPropertyChanged(nameof(CurrentView));
            }
        }

        public string SelectedSubjectInfo
        {
            get
            {
                if (SelectedSubject != null && SelectedSubject.SubjectInfo != null)
                {
                    // Both keys must exist. For example, titel "A" with subtitel "B" gives "A -
                    // B", and a missing key gives null.
                    if (SelectedSubject.SubjectInfo.ContainsKey("titel") && SelectedSubject.SubjectInfo.ContainsKey("subtitel"))
                    {
                        return $"{SelectedSubject.SubjectInfo["titel"]} - {SelectedSubject.SubjectInfo["subtitel"]}";
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// A new collection is built on every read, so bindings get a new instance each time
        /// SelectedSubject changes. Days are sorted newest first, and messages within a day oldest
        /// first. Each key is the day's short date string in the current culture.
        /// </summary>
        public ObservableCollection<MessageGrouping<string, MessageExchangeDetailDisplay>> SelectedSubjectMessageGroups
        {
            get
            {
                var result = new ObservableCollection<MessageGrouping<string, MessageExchangeDetailDisplay>>();
                var groupedMessages = SelectedSubject?.Messages?.GroupBy(x => x.CreatedDate.Date).OrderByDescending(x => x.Key);

                if (groupedMessages != null)
                {
                    foreach (IGrouping<DateTime, MessageExchangeDetailDisplay> group in groupedMessages)
                    {
                        result.Add(new MessageGrouping<string, MessageExchangeDetailDisplay>(group.Key.ToShortDateString(), group.OrderBy(x => x.CreatedDate).ToList()));
                    }
                }
                return result;
            }
        }

        private bool addMessageExchange;
        public bool AddMessageExchange
        {
            get
            {
                return addMessageExchange;
            }
            set
            {
                addMessageExchange = value;
                // Opening the form resets the shared new-message view model. It preselects the
                // subject type only when exactly one exists, and clears the texts and attachments.
                // Closing the form leaves that state untouched.
                if (value)
                {
                    if (ViewModelLocator.Current.NewMessage.SubjectTypeValues?.Count() == 1)
                    {
                        ViewModelLocator.Current.NewMessage.SelectedSubjectTypeValue = ViewModelLocator.Current.NewMessage.SubjectTypeValues.FirstOrDefault();
                    } else
                    {
                        ViewModelLocator.Current.NewMessage.SelectedSubjectTypeValue = null;
                    }
                    ViewModelLocator.Current.NewMessage.SubjectText = null;
                    ViewModelLocator.Current.NewMessage.MessageText = null;
                    ViewModelLocator.Current.NewMessage.RemoveAllFiles();
                }
                OnPropertyChanged(nameof(AddMessageExchange));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(NavigationBackButton));
                OnPropertyChanged(nameof(CurrentView));
            }
        }

        public string Title => AddMessageExchange || SelectedSubject != null ? Locales.StringLocator.Current.T("Andere.MessageExchange.Nachrichten") : Resources.Constants.Current.AppNameText;

        public bool NavigationBackButton => AddMessageExchange || SelectedSubject != null;
        #endregion

        #region Public Methods
        public async Task LoadData()
        {
            // Fetches only on first load, and later calls keep the held post box.
            if(PostBox == null)
            {
                IsBusy = true;
                await RefreshData();
                IsBusy = false;
            }
        }

        public async Task RefreshData()
        {
            IsRefreshing = true;
            await RefreshDataSilent();
            IsRefreshing = false;
        }

        /// <summary>
        /// Unlike RefreshData, this does not touch IsRefreshing, so the background reload after
        /// marking a subject read shows no refresh indicator.
        /// </summary>
        public async Task RefreshDataSilent()
        {
            MessageExchangePostBox response = await WebClient.Current.MessageExchangeService.GetPostBox();
            PostBox = response;
            if (SelectedSubject != null)
            {
                // Swaps in the reloaded subject with the same id, or null if it is gone. This goes
                // through the setter, so it may mark it read again.
                SelectedSubject = PostBox.MessageSubjects.FirstOrDefault(x => x.SubjectId == SelectedSubject.SubjectId);
            }
            OnPropertyChanged(nameof(PostBox));
        }

        public async void MarkSelectedSubjectAsRead()
        {
            if (SelectedSubject != null)
            {
                try
                {
                    await WebClient.Current.NotificationService.MarkNotificationAsRead(NorbeRio.Notification.NotificationReferenceType.MessageExchange, SelectedSubject.SubjectId);
                    await App.Current.RefreshNotifications();
                    await RefreshDataSilent();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Steps back one state at a time. An open form closes first, so with a subject also
        /// selected, two calls are needed to reach the list.
        /// </summary>
        public Task GoBack()
        {
            if (AddMessageExchange)
            {
                AddMessageExchange = false;
            }
            else
            {
                SelectedSubject = null;
            }
            return Task.CompletedTask;
        }

        public void CleanUp()
        {
            // Clears the selection and the form before the post box, so the next LoadData
            // refetches.
            SelectedSubject = null;
            AddMessageExchange = false;
            PostBox = null;
        }

        public MessageExchangeViews CurrentView
        {
            get
            {
                // The form takes priority over the thread, which takes priority over the list.
                if (AddMessageExchange)
                {
                    return MessageExchangeViews.AddMessageExchangeView;
                }
                else if (SelectedSubject != null)
                {
                    return MessageExchangeViews.MessageExchangeDetailView;
                }
                else
                {
                    return MessageExchangeViews.MessageExchangeView;
                }
            }
        }
        #endregion

    }
    /// <summary>
    /// An ObservableCollection carrying a key, used as one section of the grouped message list.
    /// </summary>
    public class MessageGrouping<K, T> : ObservableCollection<T>
    {
        public K GroupKey { get; private set; }
        public MessageGrouping(K group, System.Collections.Generic.IEnumerable<T> items) : base(items)
        {
            GroupKey = group;
        }
    }
}
