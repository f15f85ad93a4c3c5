/*
 * Code-behind for a Xamarin.Forms view that lists the dashboard's document transfers, filters
 * them, and handles the detail and send actions. The list is recomputed by LoadDocumentTransfers
 * whenever the search text changes, the set of hidden status texts changes, or the view model
 * raises a change for Dashboard. Selecting an item stores it in the view model. The buttons fetch
 * and open a transfer's original or signed file, or delete it. Sending builds a request from the
 * view model's form, validates it on the server, then sends it, and turns a field-keyed
 * bad-request reply into per-field error lists on the form.
 */
using Acr.UserDialogs;
using NorbeRio;
using NorbeRio.DocumentTransfer;
using WelsaNia.CustomExceptions;
using WelsaNia.Locales;
using WelsaNia.Tools;
using WelsaNia.Views.Controls.EditorControls;
using WelsaNia.Views.Popup;
using WelsaNia.Web;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.DocumentTransfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentTransferView : ContentView
    {
        /// <summary>
        /// Backing value for Filter; assigning through the property, not this field, is what
        /// triggers a reload.
        /// </summary>
        private string filter;

        /// <summary>
        /// Holds the result of a LINQ Where, which is deferred, so every enumeration (including the
        /// Count in DocumentTransferTitle) reruns the filter against the dashboard list.
        /// </summary>
        private IEnumerable<DocumentTransferDisplay> documentTransfers;

        /// <summary>
        /// Resolved from the locator on each access rather than cached, and also used as the
        /// BindingContext.
        /// </summary>
        public WelsaNia.ViewModel.DocumentTransferContentViewModel ViewModel
        {
            get => WelsaNia.ViewModel.ViewModelLocator.Current.DocumentTransferContent;
        }

        /// <summary>
        /// Every assignment reloads the list, even when the new text equals the old one.
        /// </summary>
        public string Filter
        {
            get => filter;
            set
            {
                filter = value;
                LoadDocumentTransfers();
            }
        }

        /// <summary>
        /// Status texts whose transfers are hidden from the list; SetFilterStates replaces the list
        /// instance instead of editing it, and the property returns whichever instance is current.
        /// </summary>
        public List<string> hiddenFilterStates = new List<string>();

        public List<string> HiddenFilterStates
        {
            get => hiddenFilterStates;
        }

        /// <summary>
        /// The count is 0 when no list is loaded; with three visible transfers the title reads "3 "
        /// followed by the localized text.
        /// </summary>
        public string DocumentTransferTitle
        {
            get
            {
                int anzahl = DocumentTransfers == null ? 0 : DocumentTransfers.Count();
                return string.Format("{0} {1}", anzahl, StringLocator.Current.T("Andere.DocumentTransfer.Dokumente"));
            }
        }

        /// <summary>
        /// Raises both notifications so the bound title follows every list change.
        /// </summary>
        public IEnumerable<DocumentTransferDisplay> DocumentTransfers
        {
            get => documentTransfers;
            set
            {
                documentTransfers = value;
                OnPropertyChanged(nameof(DocumentTransfers));
                OnPropertyChanged(nameof(DocumentTransferTitle));
            }
        }

        /// <summary>
        /// After binding to the view model, the handler reloads the list each time the view model
        /// reports a new Dashboard.
        /// </summary>
        public DocumentTransferView()
        {
            InitializeComponent();
            BindingContext = ViewModel;

            ViewModel.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(ViewModel.Dashboard))
                {
                    LoadDocumentTransfers();
                }
            };
        }

        /// <summary>
        /// Called from the status popup with the full set of unselected statuses, then rebuilds the
        /// visible list.
        /// </summary>
        private void SetFilterStates(List<string> hiddenStates)
        {
            hiddenFilterStates = hiddenStates;
            LoadDocumentTransfers();
        }

        /// <summary>
        /// Leaves DocumentTransfers null when no dashboard or transfer list exists. Otherwise, with
        /// search text, an item matches when its lowercased subject text or name contains the
        /// lowercased filter and its status is not hidden. For example, filter "Abc" matches a name
        /// "Report ABC".
        /// </summary>
        private void LoadDocumentTransfers()
        {
            if (ViewModel.Dashboard?.DocumentTransfers != null)
            {
                if (!string.IsNullOrEmpty(Filter))
                {
                    // Local copy shadows the field so the filter is lowercased once, not once per
                    // item.
                    var filter = Filter.ToLower();
                    DocumentTransfers = ViewModel.Dashboard.DocumentTransfers.Where(x =>
                    {
                        return (x.SubjectText.ToLower().Contains(filter)
                                || x.Name.ToLower().Contains(filter))
                               && !HiddenFilterStates.Contains(x.StatusText);
                    });
                }
                else
                {
                    // Without search text only the status filter applies.
                    DocumentTransfers = ViewModel.Dashboard.DocumentTransfers.Where(x => !HiddenFilterStates.Contains(x.StatusText));
                }
            }
            else
            {
                DocumentTransfers = null;
            }
        }

        /// <summary>
        /// Builds one toggle per distinct StatusText, switched on when that status is not currently
        /// hidden. The popup's minimum width is 300 or the screen width minus 50, whichever is
        /// smaller; a 320-wide screen gives 270.
        /// </summary>
        private void Filter_Clicked(object sender, EventArgs e)
        {
            if (ViewModel.Dashboard?.DocumentTransfers == null)
            {
                return;
            }

            ObservableCollection<TogglePopupItem> groups = new ObservableCollection<TogglePopupItem>();
            foreach (var grp in ViewModel.Dashboard.DocumentTransfers.GroupBy(x => x.StatusText).Select(g => g.Key))
            {
                groups.Add(new TogglePopupItem { Text = grp, Value = grp, IsToggled = !HiddenFilterStates.Contains(grp) });
            }

            TogglePopup popup = new TogglePopup(StringLocator.Current.T("Andere.DocumentTransfer.Status"), null, groups)
            {
                MinimumWidthRequest = Math.Min((double)300, DeviceDisplayInfo.Current.Width - 50),
            };

            // Each toggle replaces the hidden list with the values of every unselected item, so
            // the hidden set always mirrors the popup's current switches.
            popup.ItemToggled += (TogglePopupItem item, ObservableCollection<TogglePopupItem> selecteditems, ObservableCollection<TogglePopupItem> unselecteditems) =>
                SetFilterStates(unselecteditems.Select(x => $"{x.Value}").ToList());
            WelsaNia.Tools.Popup.ShowPopup(popup, WelsaNia.Tools.Popup.PopupMode.Center);
        }

        private void DocumentTransferListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        /// <summary>
        /// Selection is cleared right away so tapping the same row again still raises the event.
        /// The change to null fires this handler again with no item, which the null check then
        /// ignores.
        /// </summary>
        private void DocumentTransferListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListView listView = sender as ListView;
            DocumentTransferDisplay documentTransfer = e.SelectedItem as DocumentTransferDisplay;

            listView.SelectedItem = null;

            if (listView != null && documentTransfer != null)
            {
                // Setting the selected transfer is what the view model observes to show the
                // details.
                ViewModel.SelectedDocumentTransfer = documentTransfer;
            }
        }

        /// <summary>
        /// The spinner is turned off only after the view model's data refresh finishes.
        /// </summary>
        private async void DocumentTransferListView_Refreshing(object sender, EventArgs e)
        {
            if (sender is ListView listView)
            {
                await ViewModel.RefreshData();
                listView.IsRefreshing = false;
            }
        }

        /// <summary>
        /// Starts a fresh send form. When exactly one sign quality option exists, it is
        /// preselected; otherwise none is.
        /// </summary>
        private void SendDocumentTransfer_Click(object sender, EventArgs e)
        {
            ViewModel.SendDocumentTransfer = new ViewModel.SendDocumentTransferSimple()
            {
                SignQualityItem = ViewModel.SignQualityDataSource != null && ViewModel.SignQualityDataSource.Count == 1 ? ViewModel.SignQualityDataSource[0] : null,
            };
        }

        /// <summary>
        /// Fetching takes two calls: first the file description for the selected transfer, then its
        /// bytes by the file's Id. The file is opened only when some bytes came back. The loading
        /// indicator is hidden after the try/catch, so it also goes away after an error has been
        /// handled.
        /// </summary>
        private async void DocumentTransfer_OriginalDocument_Click(object sender, EventArgs e)
        {
            if (ViewModel.SelectedDocumentTransfer != null)
            {
                UserDialogs.Instance.ShowLoading(StringLocator.Current.T("Andere.Mobile.Dialog.Warten"), MaskType.None);
                try
                {
                    FileContent file = await WebClient.Current.DocumentTransferService.GetOriginalDocument(ViewModel.SelectedDocumentTransfer.DocumentTransferId);
                    if (file != null)
                    {
                        file.Contents = await WebClient.Current.ResourceService.GetResourceFile(file.Id);
                    }

                    if (file?.Contents != null && file.Contents.Length > 0)
                    {
                        await FileManager.OpenFile(file.Contents, file.FileName, false);
                    }
                }
                catch (Exception ex)
                {
                    await App.Current.HandleException(ex);
                }

                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Same flow as the original-document handler, but requests the signed document.
        /// </summary>
        private async void DocumentTransfer_SignedDocument_Click(object sender, EventArgs e)
        {
            if (ViewModel.SelectedDocumentTransfer != null)
            {
                UserDialogs.Instance.ShowLoading(StringLocator.Current.T("Andere.Mobile.Dialog.Warten"), MaskType.None);
                try
                {
                    FileContent file = await WebClient.Current.DocumentTransferService.GetSignedDocument(ViewModel.SelectedDocumentTransfer.DocumentTransferId);
                    if (file != null)
                    {
                        file.Contents = await WebClient.Current.ResourceService.GetResourceFile(file.Id);
                    }

                    if (file?.Contents != null && file.Contents.Length > 0)
                    {
                        await FileManager.OpenFile(file.Contents, file.FileName, false);
                    }
                }
                catch (Exception ex)
                {
                    await App.Current.HandleException(ex);
                }

                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// The server delete comes first. Only when it succeeds does the view navigate back and
        /// reload, so a failed delete leaves the detail shown.
        /// </summary>
        private async void DocumentTransfer_Delete_Click(object sender, EventArgs e)
        {
            try
            {
                await WebClient.Current.DocumentTransferService.DeleteDocumentTransfer(ViewModel.SelectedDocumentTransfer.DocumentTransferId);
                await ViewModel.GoBack();
                await ViewModel.RefreshData();
            }
            catch (Exception ex)
            {
                await App.Current.HandleException(ex);
            }
        }

        /// <summary>
        /// Validation runs first on a probe request; the full request is sent only if validation
        /// does not throw. After a successful send the view goes back and refreshes. IsBusy is
        /// reset in finally on every path.
        /// </summary>
        private async void SendDocumentTransferSend_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.IsBusy = true;
                await WebClient.Current.DocumentTransferService.ValidateSend(GetSendDocumentTransfer(true));
                await WebClient.Current.DocumentTransferService.Send(GetSendDocumentTransfer());

                await ViewModel.GoBack();
                await ViewModel.RefreshData();
            }
            catch (BadRequestException bre)
            {
                // A bad request carrying a non-empty dictionary of field paths to messages is
                // shown on the form fields. Any other bad request goes to the general handler.
                Dictionary<string, string[]> errorDict = bre.BadRequest?.GetValue<Dictionary<string, string[]>>();
                if (errorDict != null && errorDict.Count > 0)
                {
                    SetErrorMessages(errorDict);
                }
                else
                {
                    await App.Current.HandleException(bre);
                }
            }
            catch (Exception ex)
            {
                await App.Current.HandleException(ex);
            }
            finally
            {
                ViewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Maps the send form onto the request. A subject carries only its AnstID, and a missing
        /// subject becomes an empty DocumentTransferSubject. With fileProbe the contents are just
        /// the first 8 bytes, copied through a MemoryStream, while Length still reports the full
        /// file length. The content type comes from the file name's extension. WhoSigns and Quality
        /// are cast from the selected items' values and stay null when nothing is selected.
        /// </summary>
        private SendDocumentTransfer GetSendDocumentTransfer(bool fileProbe = false)
        {
            return new SendDocumentTransfer()
            {
                Subject = ViewModel.SendDocumentTransfer.Subject != null ? new DocumentTransferSubject(ViewModel.SendDocumentTransfer.Subject.AnstID) : new DocumentTransferSubject(),
                SubjectText = ViewModel.SendDocumentTransfer.SubjectText,
                File = new DocumentTransferFile()
                {
                    Contents = ViewModel.SendDocumentTransfer.File != null ? (fileProbe ? new MemoryStream(ViewModel.SendDocumentTransfer.File.Content, 0, 8).ToArray() : ViewModel.SendDocumentTransfer.File.Content) : null,
                    ContentType = ViewModel.SendDocumentTransfer.File != null ? MimeTypeMapper.GetMimeType(Path.GetExtension(ViewModel.SendDocumentTransfer.File.Name)) : null,
                    Length = ViewModel.SendDocumentTransfer.File != null ? ViewModel.SendDocumentTransfer.File.Content.LongLength : 0,
                    Name = ViewModel.SendDocumentTransfer.File != null ? ViewModel.SendDocumentTransfer.File.Name : null,
                },
                Sign = new DocumentTransferSign()
                {
                    Sign = ViewModel.SendDocumentTransfer.Sign,
                    WhoSigns = (DocumentTransferSignWhoSigns?)ViewModel.SendDocumentTransfer.WhoSignsItem?.Value,
                    PartnerEmail = ViewModel.SendDocumentTransfer.PartnerEmail,
                    Quality = (DocumentTransferSignQuality?)ViewModel.SendDocumentTransfer.SignQualityItem?.Value,
                },
            };
        }

        /// <summary>
        /// All seven error lists are first set to null and then reassigned. A field with no key in
        /// the reply gets an empty list, so messages from an earlier attempt do not remain.
        /// </summary>
        private void SetErrorMessages(Dictionary<string, string[]> errorDict)
        {
            ViewModel.SendDocumentTransfer.SubjectErrors = null;
            ViewModel.SendDocumentTransfer.SubjectTextErrors = null;
            ViewModel.SendDocumentTransfer.FileErrors = null;
            ViewModel.SendDocumentTransfer.SignErrors = null;
            ViewModel.SendDocumentTransfer.WhoSignsErrors = null;
            ViewModel.SendDocumentTransfer.PartnerEmailErrors = null;
            ViewModel.SendDocumentTransfer.SignQualityErrors = null;

            ViewModel.SendDocumentTransfer.SubjectErrors = errorDict.ContainsKey(nameof(SendDocumentTransfer.Subject)) ? errorDict[nameof(SendDocumentTransfer.Subject)].ToList() : new List<string>();
            ViewModel.SendDocumentTransfer.SubjectTextErrors = errorDict.ContainsKey(nameof(SendDocumentTransfer.SubjectText)) ? errorDict[nameof(SendDocumentTransfer.SubjectText)].ToList() : new List<string>();
            ViewModel.SendDocumentTransfer.FileErrors = errorDict.ContainsKey(nameof(SendDocumentTransfer.File)) ? errorDict[nameof(SendDocumentTransfer.File)].ToList() : new List<string>();
            ViewModel.SendDocumentTransfer.SignErrors = errorDict.ContainsKey(nameof(SendDocumentTransfer.Sign)) ? errorDict[nameof(SendDocumentTransfer.Sign)].ToList() : new List<string>();
            // Nested sign fields are keyed by dotted paths such as "Sign.WhoSigns", built from
            // nameof, so renaming those properties changes the keys that are matched.
            string key = nameof(SendDocumentTransfer.Sign) + "." + nameof(DocumentTransferSign.WhoSigns);
            ViewModel.SendDocumentTransfer.WhoSignsErrors = errorDict.ContainsKey(key) ? errorDict[key].ToList() : new List<string>();
            string key1 = nameof(SendDocumentTransfer.Sign) + "." + nameof(DocumentTransferSign.PartnerEmail);
            ViewModel.SendDocumentTransfer.PartnerEmailErrors = errorDict.ContainsKey(key1) ? errorDict[key1].ToList() : new List<string>();
            string key2 = nameof(SendDocumentTransfer.Sign) + "." + nameof(DocumentTransferSign.Quality);
            ViewModel.SendDocumentTransfer.SignQualityErrors = errorDict.ContainsKey(key2) ? errorDict[key2].ToList() : new List<string>();

            // A single notification for the whole form makes bindings re-read every error list at
            // once.
            ViewModel.OnPropertyChanged(nameof(ViewModel.SendDocumentTransfer));
        }
    }
}
