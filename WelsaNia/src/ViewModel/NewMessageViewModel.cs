/*
 * Holds the state of a message being composed: a chosen subject type, subject text, message text
 * and attached files keyed by file name. Each of these has an error list that the view binds to.
 * Changing a field's value clears that field's errors by setting its list to null, so shown errors
 * stay tied to the input they were raised for. Files live in a private dictionary and are exposed
 * as a fresh collection, so every change to them is followed by a Files notification. CleanUp
 * resets all of it for the next message.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorbeRio;
using NorbeRio.MessageExchange;
using NorbeRio.VBScript;

namespace WelsaNia.ViewModel
{
    public class NewMessageViewModel : CustomViewModelBase, IViewModel
    {
        // Fields
        private List<string> subjectErrors = new List<string>();
        private MessageExchangeSubjectDisplay selectedSubjectTypeValue;

        private string subjectText;
        private List<string> subjectTextErrors = new List<string>();

        private string messageText;
        private List<string> messageTextErrors = new List<string>();

        private Dictionary<string, DataFieldFile> files = new Dictionary<string, DataFieldFile>();
        private List<string> fileErrors = new List<string>();
        public List<string> SubjectErrors
        {
            get => subjectErrors;
            set
            {
                subjectErrors = value;
                OnPropertyChanged(nameof(SubjectErrors));
            }
        }

        /// <summary>
        /// Read from the messages content's post box on each access; it is null when there is no
        /// post box or when its values are not a List of this type, because of the as cast.
        /// </summary>
        public IEnumerable<MessageExchangeSubjectDisplay> SubjectTypeValues => ViewModelLocator.Current.MessagesContent.PostBox?.SubjectTypeValues as List<MessageExchangeSubjectDisplay>;
        public MessageExchangeSubjectDisplay SelectedSubjectTypeValue
        {
            get => selectedSubjectTypeValue;
            set
            {
                selectedSubjectTypeValue = value;
                // A new subject type makes earlier subject-type errors stale, so they are dropped.
                SubjectErrors = null;
                OnPropertyChanged("SelectedSubjectTypeValue");
            }
        }

        public string SubjectText
        {
            get => subjectText;
            set
            {
                subjectText = value;
                SubjectTextErrors = null;
                OnPropertyChanged(nameof(SubjectText));
            }
        }

        public List<string> SubjectTextErrors
        { 
            get => subjectTextErrors; 
            set
            {
                subjectTextErrors = value;
                OnPropertyChanged(nameof(SubjectTextErrors));
            }
        }

        public string MessageText
        {
            get => messageText;
            set
            {
                messageText = value;
                MessageTextErrors = null;
                OnPropertyChanged(nameof(MessageText));
            }
        }

        public List<string> MessageTextErrors
        {
            get => messageTextErrors;
            set
            {
                messageTextErrors = value;
                OnPropertyChanged(nameof(MessageTextErrors));
            }
        }

        /// <summary>
        /// Builds a new collection from the dictionary on every read, so bound views see changes
        /// only after a Files notification, and edits to the returned collection do not reach the
        /// dictionary.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, DataFieldFile>> Files => new ObservableCollection<KeyValuePair<string, DataFieldFile>>(files);
        public List<string> FileErrors
        {
            get => fileErrors;
            set
            {
                fileErrors = value;
                OnPropertyChanged(nameof(FileErrors));
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a name already present; ContainsFile lets a caller check first.
        /// </summary>
        public void AddFile(string fileName, DataFieldFile file)
        {
            files.Add(fileName, file);
            OnPropertyChanged(nameof(Files));
        }

        public void RemoveFile(string fileName)
        {
            if (files.ContainsKey(fileName))
            {
                files.Remove(fileName);
                // Errors are matched to a file by text prefix: removing "a.pdf" drops every error
                // whose text starts with "a.pdf". An unknown name changes nothing.
                FileErrors = FileErrors.Where(x => !x.StartsWith(fileName)).ToList();
                OnPropertyChanged(nameof(Files));
            }
        }

        public void RemoveAllFiles()
        {
            files.Clear();
            FileErrors = new List<string>();
            OnPropertyChanged(nameof(Files));
        }

        public bool ContainsFile(string fileName)
        {
            return files.ContainsKey(fileName);
        }

        /// <summary>
        /// The SubjectText and MessageText setters already null their error lists; FileErrors
        /// becomes an empty list rather than null.
        /// </summary>
        public void CleanUp()
        {
            SelectedSubjectTypeValue = null;
            SubjectText = null;
            SubjectTextErrors = null;
            MessageText = null;
            MessageTextErrors = null;
            files.Clear();
            OnPropertyChanged(nameof(Files));
            FileErrors = new List<string>();
        }
    }
}
