/*
 * Code-behind for a page that composes a message-exchange entry and binds its content to the
 * shared NewMessageViewModel from the locator. Attachments come from a popup that offers a file,
 * an image or a camera photo, and each accepted pick is stored in the view model under a name that
 * is unique there. Sending validates first with only a short byte probe of each file and then
 * sends the full content. It posts either as a new subject or into the subject selected in
 * MessagesContent. On success the list is refreshed, the add mode is closed and the form is
 * cleared, while a field-keyed bad request is spread over per-field error lists.
 */
using NorbeRio;
using NorbeRio.MessageExchange;
using WelsaNia.Controls;
using WelsaNia.CustomExceptions;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using WelsaNia.Tools;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;
using WelsaNia.Views.Controls;

namespace WelsaNia.Views.Main.MessageExchange
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddMessageExchangeView
    {
        /// <summary>
        /// Read through the locator on every access, so this page works on the same NewMessage
        /// instance as any other code that uses it.
        /// </summary>
        public NewMessageViewModel ViewModel => ViewModelLocator.Current.NewMessage;

        public AddMessageExchangeView()
        {
            InitializeComponent();

            // The binding context is set on Content, not on the page itself, so the bindings
            // inside the content resolve against the view model.
            Content.BindingContext = ViewModel;
        }

        private async void AddFile_Click(object sender, EventArgs eventArgs)
        {
            try
            {
                var storageReadPermission = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                // Permission is requested only when it is not already granted; if it is still not
                // granted afterwards, the handler does nothing further and shows no message.
                if (storageReadPermission != PermissionStatus.Granted)
                {
                    //https://github.com/dotnet/maui/issues/1082
                    //Bug: Permission Denied is sent only when Request onetime
                    storageReadPermission = await Permissions.RequestAsync<Permissions.StorageRead>();
                }

                if (storageReadPermission == PermissionStatus.Granted)
                {
                    // Captured by the three popup callbacks and by CreateFile; each callback
                    // assigns its pick here and then calls CreateFile, which reads it.
                    Tuple<string, byte[]> file = null;

                    ObservableCollection<ActionPopupItem> actionItems = new ObservableCollection<ActionPopupItem>
                    {
                        new ActionPopupItem(
                            StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.File"), 
                            async () => {
                                file = await FileManager.PickFile();
                                // Perform action after file was chosen
                                CreateFile();
                            }
                        ),
                        new ActionPopupItem(
                            StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.Image"), 
                            async () => {
                                file = await FileManager.PickImage(true);
                                CreateFile();
                            }
                        ),
                        new ActionPopupItem(
                            StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.Camera"), 
                            async () => {
                                file = await FileManager.TakePhoto(true);
                                CreateFile();
                            }
                        )
                    };

                    // Picking happens inside the callback of the chosen item, not in the code that
                    // follows this call.
                    Tools.Popup.ShowAction(StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.Titel"), items: actionItems);

                    void CreateFile()
                    {
                        // Rejects a missing result, an empty name or empty content, for example
                        // when a pick is cancelled or returns zero bytes.
                        if (file != null && !string.IsNullOrEmpty(file.Item1) && file.Item2 != null && file.Item2.Length > 0)
                        {
                            var filenameWithoutExtension = Path.GetFileNameWithoutExtension(file.Item1);
                            var extension = Path.GetExtension(file.Item1);

                            var filename = $"{filenameWithoutExtension}{extension}";

                            //filename überprüfen, falls ein File gleich benannt ist + Zähler
                            int count = 1;
                            // The counter is appended until the name is free: if "report.pdf" and
                            // "report (1).pdf" already exist, the file is stored as "report
                            // (2).pdf".
                            while (ViewModel.ContainsFile(filename))
                            {
                                filename = $"{filenameWithoutExtension} ({count}){extension}";
                                count++;
                            }

                            var newFile = new DataFieldFile()
                            {
                                Content = file.Item2,
                                Length = file.Item2.Length,
                                Name = filename
                            };

                            // The unique filename is the dictionary key that the remove and open
                            // handlers later read back from the binding context.
                            ViewModel.AddFile(filename, newFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async void Send_Click(object sender, EventArgs eventArgs)
        {
            SPButton btn = sender as SPButton;
            // Only a sender of type SPButton triggers a send; any other sender is ignored.
            if (btn != null)
            {
                btn.IsBusy = true;

                try
                {
                    // With no selected subject a new conversation is created; Subject stays null
                    // unless a subject type was chosen, and the typed SubjectText is sent
                    // alongside it.
                    if (ViewModelLocator.Current.MessagesContent.SelectedSubject == null)
                    {
                        var request = new SendMessageExchange()
                        {
                            Subject = this.ViewModel.SelectedSubjectTypeValue != null ? MessageExchangeSubject.Anst(ViewModel.SelectedSubjectTypeValue.AnstID) : null,
                            SubjectText = ViewModel.SubjectText,
                            Message = GetSendMessageDetail(true)
                        };

                        // Validation runs on the probe payload, so field and file errors come back
                        // without uploading full file contents; a failure throws before
                        // SendMessage is reached.
                        await Web.WebClient.Current.MessageExchangeService.ValidateSendMessage(request);

                        request.Message = GetSendMessageDetail(false);

                        await Web.WebClient.Current.MessageExchangeService.SendMessage(request);
                    }
                    else
                    {
                        var request = GetSendMessageDetail(true);

                        await Web.WebClient.Current.MessageExchangeService.ValidateSendMessage(ViewModelLocator.Current.MessagesContent.SelectedSubject.SubjectId, request);

                        request = GetSendMessageDetail(false);

                        await Web.WebClient.Current.MessageExchangeService.SendMessage(ViewModelLocator.Current.MessagesContent.SelectedSubject.SubjectId, request);
                    }

                    // The refresh comes before leaving add mode, and Clear runs only after a
                    // successful send, so a failed send keeps the user's input on screen.
                    await ViewModelLocator.Current.MessagesContent.RefreshData();
                    ViewModelLocator.Current.MessagesContent.AddMessageExchange = false;

                    this.Clear();
                }
                catch (BadRequestException badRequest)
                {
                    //BadRquest in Model umwandeln
                    var errordict = badRequest.BadRequest?.GetValue<Dictionary<string, string[]>>();

                    // Only a non-empty field dictionary becomes inline errors; an unreadable or
                    // empty bad request falls back to the app-wide handler.
                    if (errordict != null && errordict.Count > 0)
                    {
                        SetErrorMessages(errordict);
                    }
                    else { await App.Current.HandleException(badRequest); }
                }
                catch (Exception ex)
                {
                    await App.Current.HandleException(ex);
                }

                // Reached after a success or after either catch block has finished.
                btn.IsBusy = false;
            }
        }

        void Clear()
        {
            // Resets every input and attachment so the next message starts empty; the error lists
            // are left unchanged.
            ViewModel.SelectedSubjectTypeValue = null;
            ViewModel.SubjectText = null;
            ViewModel.MessageText = null;
            ViewModel.RemoveAllFiles();
        }

        void SetErrorMessages(Dictionary<string, string[]> errorDict)
        {
            //Fehler löschen um die Textboxen wieder vergrössern zu können
            ViewModel.SubjectErrors = null;
            ViewModel.SubjectTextErrors = null;
            ViewModel.MessageTextErrors = null;
            ViewModel.FileErrors = null;

            // A key that is missing yields an empty list rather than null, so every field is
            // explicitly reset to having no errors.
            ViewModel.SubjectErrors = errorDict.ContainsKey("Subject") ? errorDict["Subject"].ToList() : new List<string>();
            ViewModel.SubjectTextErrors = errorDict.ContainsKey("SubjectText") ? errorDict["SubjectText"].ToList() : new List<string>();
            ViewModel.MessageTextErrors = errorDict.ContainsKey("MessageText") ? errorDict["MessageText"].ToList() : new List<string>();

            var sbFileErrors = new List<string>();
            // File errors arrive under keys prefixed "Files:"; a key "Files:a.pdf" with the error
            // "too large" becomes the entry "a.pdf: too large".
            foreach (var fileErrors in errorDict.Where(x => x.Key.StartsWith("Files:")))
            {
                foreach (var error in fileErrors.Value)
                {
                    sbFileErrors.Add(fileErrors.Key.Replace("Files:", "") + ": " + error);
                }
            }

            ViewModel.FileErrors = sbFileErrors;
        }

        void RemoveFile_Click(WelsaNia.Views.Controls.EditorControls.FilePicker filePicker, DataFieldFile file)
        {
            // The picker is bound to a dictionary entry of the view model's files, and its key is
            // the unique filename used for removal.
            if (filePicker.BindingContext is KeyValuePair<string, DataFieldFile> keyValuePair)
            {
                ViewModel.RemoveFile(keyValuePair.Key);
            }
        }

        async void OpenFile_Click(object sender, EventArgs e)
        {
            if (sender is SPButton button && button.BindingContext is KeyValuePair<string, DataFieldFile>)
            {
                // The dictionary key is passed as the name, so a renamed duplicate opens under its
                // "(n)" name.
                KeyValuePair<string, DataFieldFile> keyValuePair = (KeyValuePair<string, DataFieldFile>)((SPButton)sender).BindingContext;

                var dataFieldFile = keyValuePair.Value;

                await FileManager.OpenFile(dataFieldFile.Content, keyValuePair.Key);
            }
        }

        /// <summary>
        /// With onlyContentProbe set, Contents holds only the first Math.Min(8, length) bytes while
        /// Length still reports the full size: a 1000-byte file sends 8 bytes with Length 1000, and
        /// a 5-byte file sends all 5.
        /// </summary>
        private SendMessageExchangeDetail GetSendMessageDetail(bool onlyContentProbe = false)
        {
            var messageRequestValue = new SendMessageExchangeDetail
            {
                MessageText = this.ViewModel.MessageText,
                Files = this.ViewModel.Files.Select(x => new MessageExchangeFile()
                {
                    Name = x.Value.Name,
                    Length = x.Value.Length,
                    Contents = onlyContentProbe ? new MemoryStream(x.Value.Content, 0, Math.Min(8, x.Value.Content.Length)).ToArray() : x.Value.Content,
                }).ToList()
            };

            return messageRequestValue;
        }
    }
}
