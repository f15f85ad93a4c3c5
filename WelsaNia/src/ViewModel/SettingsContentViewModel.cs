/*
 * Builds the list of settings entries shown to the user and runs the server-side multi-step wizard
 * behind each one. RefreshData fetches the server's editors and merges them into the existing
 * collection. It then adds local entries for biometric login and language at the front and, on
 * newer servers, account removal at the end. StartWizard handles those local entries with popups
 * and opens entries with a redirect URI in a modal web page. Any other entry starts a wizard whose
 * current step is held in Editor. Assigning Editor builds the editable form for that step, and
 * GetNextWizardStep and GetPreviousWizardStep move through steps until the server reports the
 * wizard finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using NorbeRio;
using NorbeRio.Internal.Wizard;
using NorbeRio.Identity.Settings;
using NorbeRio.VBScript;
using WelsaNia.Controls.Form;
using WelsaNia.CustomExceptions;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.Web;
using Xamarin.Forms;

namespace WelsaNia.ViewModel
{
    public class SettingsContentViewModel : CustomViewModelBase, IViewModel, IContentViewModelBase
    {
        /// <summary>
        /// Raised by GetNextWizardStep after a wizard finishes and the list has been refreshed,
        /// while Editor still holds the final step.
        /// </summary>
        public delegate void EditorFinished_EventHandler();
        public event EditorFinished_EventHandler EditorFinished;

        public async Task GoBack()
        {
            await GoBack(false);
        }

        /// <summary>
        /// Closing the wizard is done by clearing Editor, whose setter also clears
        /// CurrentSettingsEditor and the step form.
        /// </summary>
        public async Task GoBack(bool refresh)
        {
            IsBusy = true;
            await Task.Delay(100);
            Editor = null;
            IsBusy = false;
        }

        /// <summary>
        /// Fetches only when no list exists yet, so later visits reuse the loaded entries until
        /// CleanUp clears them.
        /// </summary>
        public async Task LoadData()
        {
            IsBusy = true;
            if (Editors == null)
            {
                await RefreshData(false);
            }
            IsBusy = false;
        }

        /// <summary>
        /// After this, the next LoadData fetches again and RefreshData builds the list from scratch
        /// instead of merging.
        /// </summary>
        public void CleanUp()
        {
            Editor = null;
            Editors = null;
        }

        public async Task RefreshData()
        {
            await RefreshData(false);
        }

        public async Task RefreshData(bool isRefreshing)
        {
            IsRefreshing = isRefreshing;
            IEnumerable<SettingsEditor> editors = null;
            try
            {
                editors = await WebClient.Current.SettingsService.GetSettingsEditors();
            }
            catch (Exception e)
            {
                // On a failed fetch the exception goes to the app's handler and the method returns
                // early, so the local entries are not added or updated on this pass.
                IsRefreshing = false;
                await App.Current.HandleException(e);
                return;
            }
            if (editors != null)
            {
                // With an existing list, entries are merged by Type: a known type gets the fetched
                // CurrentValues in place, keeping its position and its bound row; entries the
                // server no longer returns stay in the list.
                if (Editors != null && Editors.Count > 0)
                {
                    var index = 0;
                    foreach (var editor in editors)
                    {
                        var currentEditor = Editors.FirstOrDefault(x => x.Type == editor.Type);
                        if (currentEditor != null)
                        {
                            Editors[Editors.IndexOf(currentEditor)].CurrentValues = editor.CurrentValues;
                            OnPropertyChanged("CurrentValues");
                        }
                        else
                        {
                            // A new type is inserted at its place among the fetched editors,
                            // shifted past the local language and biometric entries at the front.
                            // Example: with both present, a new editor that is third in the
                            // fetched list (index 2) goes to position 4.
                            var languageEditor = Editors.FirstOrDefault(x => x.Type == "Mobile.Sprache");
                            var bioEditor = Editors.FirstOrDefault(x => x.Type == "Mobile.BiometricAllowed");
                            int indexer = 0;

                            if (languageEditor != null)
                            {
                                indexer++;
                            }

                            if (bioEditor != null)
                            {
                                indexer++;
                            }

                            Editors.Insert(index + indexer, MobileSettingsEditor.ToMobileSettingsEditor(editor));
                        }
                        // index counts every fetched editor, matched or not, so it follows the
                        // server's order.
                        index++;
                    }
                }
                else
                {
                    // First load: the fetched editors are converted in server order, and the local
                    // entries are added around them below.
                    Editors = new ObservableCollection<MobileSettingsEditor>(editors.Select(x => MobileSettingsEditor.ToMobileSettingsEditor(x)));
                }
            }

            // Also reached when the fetch returned null, so the local entries below always have a
            // collection to go into.
            if (Editors == null)
            {
                Editors = new ObservableCollection<MobileSettingsEditor>();
            }
            // Both calls insert at position 0 when their entry is new, so the biometric entry goes
            // first and the language entry then lands above it; this front block is what the merge
            // offset above accounts for.
            await AddBimoetricAllowedEditor();
            AddLanguageEditor();

            // The account-removal entry is offered only when the server's version is newer than
            // the named SP6 version.
            if (await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14192))
            {
                AddRemoveAccountEditor();
            }

            IsRefreshing = false;
        }

        /// <summary>
        /// Adds the entry only if it is missing, appending it after all other entries; it has no
        /// fields, and selecting it is handled by RemoveAccount.
        /// </summary>
        private void AddRemoveAccountEditor()
        {
            const string type = "Mobile.RemoveAccount";

            var removeAccountEditor = Editors.FirstOrDefault(x => x.Type == type);
            if (removeAccountEditor == null)
            {
                removeAccountEditor = new MobileSettingsEditor()
                {
                    Title = StringLocator.Current.T("Andere.Mobile.Settings.Account.Titel"),
                    Description = StringLocator.Current.T("Andere.Mobile.Settings.Account.Text"),
                    ButtonText = StringLocator.Current.T("Andere.Mobile.Settings.Account.Button"),
                    Type = type,
                    CurrentValues = new DataForm
                    {
                        GruppeForm = Guid.NewGuid().ToString(),
                        Fields = new List<DataField>()
                    }
                };
                Editors.Insert(Editors.Count, removeAccountEditor);
            }
        }

        private void AddLanguageEditor()
        {
            // With a single supported language there is nothing to choose, so no entry is added.
            if (Constants.Current.SupportedLanguages.Length > 1)
            {
                var languageEditor = Editors.FirstOrDefault(x => x.Type == "Mobile.Sprache");

                if (languageEditor == null)
                {
                    languageEditor = new MobileSettingsEditor
                    {
                        Title = StringLocator.Current.T("Andere.Mobile.Settings.Sprache.Titel"),
                        Description = StringLocator.Current.T("Andere.Mobile.Settings.Sprache.Text"),
                        Type = "Mobile.Sprache",
                        CurrentValues = getCurrentValues()
                    };

                    Editors.Insert(0, languageEditor);
                }
                else
                {
                    // An existing entry gets a fresh form so it shows the language now in effect,
                    // for example after SetLanguage.
                    languageEditor.CurrentValues = getCurrentValues();
                }
            }

            //Local function
            DataForm getCurrentValues()
            {
                // Each call builds a new form with a new random group id and one text field named
                // Sprache holding the long name of the current language.
                return new DataForm
                {
                    GruppeForm = Guid.NewGuid().ToString(),
                    Fields = new List<DataField>
                {
                    new DataField
                    {
                        Name = "Sprache",
                        Value = Constants.Current.LanguageTextLong,
                        DataType = DataField.ValueType.Text,
                        Visible = true,
                        Alignment = DataField.FieldAlignment.Left,
                        Width = 1,
                        Height = 1,
                        Col = 0,
                        Row = 0,
                        Pos = 0,
                        Style = DataField.CaptionStyle.NormalDark,
                        Type = DataField.FieldType.str,
                        Size = DataField.FieldSize.Black1
                    }
                }
                };
            }
        }

        private async Task AddBimoetricAllowedEditor()
        {
            // Nothing is added when biometric authentication is not available; an entry added
            // earlier is then left as it is.
            if (await BiometricAuthenticator.IsAvailable())
            {
                var biometricAllowed = await SecureStorage.GetAsync<bool>("BiometricAllowed", true);
                var biometricValues = getBiometricValues();

                // The key is part of the resource names for the title and text, so the wording
                // follows what the authenticator reports.
                var availableKey = await BiometricAuthenticator.GetAvailableKey(false);
                var bioKeyEditor = Editors.FirstOrDefault(x => x.Type == "Mobile.BiometricAllowed");

                if (bioKeyEditor == null)
                {
                    bioKeyEditor = new MobileSettingsEditor
                    {
                        Title = StringLocator.Current.T($"Andere.Mobile.Settings.Biometric.{availableKey}.Titel"),
                        Description = StringLocator.Current.T($"Andere.Mobile.Settings.Biometric.{availableKey}.Text"),
                        Type = "Mobile.BiometricAllowed",
                        CurrentValues = biometricValues
                    };

                    Editors.Insert(0, bioKeyEditor);
                }
                else
                {
                    // Replacing the form with one built from the stored flag is how the entry
                    // shows a choice made in SetBiometricAllowed.
                    bioKeyEditor.CurrentValues = biometricValues;
                    OnPropertyChanged("CurrentValues");
                }

                //Local
                DataForm getBiometricValues()
                {
                    // The single field holds the localized Ja or Nein text for the stored flag
                    // read above.
                    return new DataForm
                    {
                        GruppeForm = Guid.NewGuid().ToString(),
                        Fields = new List<DataField>
                    {
                        new DataField
                        {
                            Name = "Biometric",
                            Value = StringLocator.Current.T("Andere.Button." + (biometricAllowed ? "Ja" : "Nein")),
                            DataType = DataField.ValueType.Text,
                            Visible = true,
                            Alignment = DataField.FieldAlignment.Left,
                            Width = 1,
                            Height = 1,
                            Col = 0,
                            Row = 0,
                            Pos = 0,
                            Style = DataField.CaptionStyle.NormalDark,
                            Type = DataField.FieldType.str,
                            Size = DataField.FieldSize.Black1
                        }
                    }
                    };
                }
            }
        }

        public async Task StartWizard(MobileSettingsEditor settingsEditor)
        {
            // Local entries are recognised by Type and handled in the app without a server wizard.
            if (settingsEditor.Type == "Mobile.RemoveAccount")
            {
                RemoveAccount();
                return;
            }
            else if (settingsEditor.Type == "Mobile.Sprache")
            {
                SetLanguage();
                return;
            }
            else if (settingsEditor.Type == "Mobile.BiometricAllowed")
            {
                await SetBiometricAllowed();
                return;
            }
            else if (!string.IsNullOrEmpty(settingsEditor.RedirectUri))
            {
                // Entries with a redirect URI are edited in a modal web page; when it closes, the
                // list is cleared and fetched again from scratch.
                var viewer = new WelsaNia.Views.Main.Profile.ProfileSettingsWebViewPage(settingsEditor.RedirectUri);
                viewer.Disappearing += async (o, e) =>
                {
                    CleanUp();

                    IsBusy = true;
                    await RefreshData();
                    IsBusy = false;
                };
                await App.Current.PushModal(viewer, false);
                return;
            }

            // Must be set before Editor: the Editor setter reads its Type to configure the form,
            // and the step requests send it to the server.
            CurrentSettingsEditor = settingsEditor;
            IsBusy = true;

            try
            {
                var result = await WebClient.Current.SettingsService.StartWizard(CurrentSettingsEditor.Type);
                EditorCurrentForm = null;
                Editor = result;
            }
            catch
            {
                // A failure to start the wizard is swallowed; clearing Editor also clears
                // CurrentSettingsEditor, which returns the view to the list.
                Editor = null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void RemoveAccount()
        {
            var titel = StringLocator.Current.T("Andere.Mobile.Settings.Account.Dialog.Titel");
            var text = StringLocator.Current.T("Andere.Mobile.Settings.Account.Dialog.Text");
            var buttonNo = new ActionPopupItem(StringLocator.Current.T("Andere.Button.Nein"));
            // Only the Ja button carries an action; Nein just closes the alert.
            var buttonYes = new ActionPopupItem(StringLocator.Current.T("Andere.Button.Ja"), () =>
            {
                // Confirming logs out as the profile view's remove-account does.
                App.Current.Logout(forget: false, silent: true);
            });

            Popup.ShowAlert(titel, text, buttonYes, buttonNo, staysOpen: false);
        }

        public void SetLanguage()
        {
            var popupItems = new ObservableCollection<ActionPopupItem>();
            foreach (var lang in Constants.Current.SupportedLanguages)
            {
                // The active language is listed without an action, so choosing it changes nothing.
                if (lang == Constants.Current.Language)
                {
                    popupItems.Add(new ActionPopupItem(Constants.Current.LanguageTexts[lang]));
                    continue;
                }

                popupItems.Add(new ActionPopupItem(Constants.Current.LanguageTexts[lang], async () =>
                {
                    IsBusy = true;

                    // Order: the language is set locally, constants and view models are reset, the
                    // server is told, strings are reloaded, and only then is the settings list
                    // fetched again.
                    StringLocator.Sprache = lang;
                    Constants.Current.Initialized = false;
                    ViewModelLocator.Cleanup();
                    await WebClient.Current.LayoutService.ChangeLanguage(lang);
                    await StringLocator.Current.Initialize();

                    await RefreshData();

                    IsBusy = false;
                }));
            }

            Popup.ShowAction(StringLocator.Current.T("Andere.Mobile.Settings.Sprache.Titel"), null, true, popupItems);
        }

        public async Task SetBiometricAllowed()
        {
            var availableKey = await BiometricAuthenticator.GetAvailableKey(false);

            var titel = StringLocator.Current.T($"Andere.Mobile.Settings.Biometric.{availableKey}.Titel");
            var text = StringLocator.Current.T($"Andere.Mobile.Settings.Biometric.{availableKey}.Text");
            // Each choice stores the flag and then updates the entry so its Ja/Nein value matches.
            var buttonY = new ActionPopupItem(StringLocator.Current.T("Andere.Button.Ja"), async () =>
            {
                await SecureStorage.SetAsync("BiometricAllowed", true);
                await AddBimoetricAllowedEditor();
            });
            var buttonN = new ActionPopupItem(StringLocator.Current.T("Andere.Button.Nein"), async () =>
            {
                await SecureStorage.SetAsync("BiometricAllowed", false);
                await AddBimoetricAllowedEditor();
            });

            Popup.ShowAlert(titel, text, buttonY, buttonN, new ActionPopupItem(null));
        }

        public async Task GetNextWizardStep()
        {
            try
            {
                IsBusy = true;
                // The step's values come from the editable form, which the Editor setter creates
                // for every open step.
                var editorCurrentForm = EditorCurrentForm.CurrentDataForm;
                await Task.Delay(50);

                var result = await WebClient.Current.SettingsService.GetNextWizardStep(CurrentSettingsEditor.Type, Editor.Id, editorCurrentForm);
                if (result.IsFinished)
                {
                    // Read before LoadUserInfo reloads user data, so the check below uses whether
                    // a password change was required while the wizard ran.
                    var mustChangePassword = App.Current.UserInfo.MustChangePassword;
                    await App.Current.LoadUserInfo();
                    // Finishing a required password change leaves settings by replacing the main
                    // page instead of returning to the list.
                    if (CurrentSettingsEditor.Type == "Andere.Einstellungen.Kennwort" && mustChangePassword)
                    {
                        Editor = null;
                        await App.Current.SetMainPage();
                    }
                    else
                    {
                        // The list is refreshed before EditorFinished is raised and before Editor
                        // is cleared, so handlers see updated values while the finished editor is
                        // still set.
                        await RefreshData();

                        EditorFinished?.Invoke();

                        Editor = null;
                    }
                }
                else
                {
                    // Not finished: the response is the next step, and the Editor setter builds
                    // its form.
                    Editor = result;
                }
            }
            catch (Exception e)
            {
                // A bad request may carry a script on-change result for the current form; when it
                // has a data form result the form is updated in place and the user stays on the
                // step, otherwise the error goes to the app's handler.
                if (e is BadRequestException)
                {
                    try
                    {
                        var value = ((BadRequestException)e).BadRequest.GetValue<OnChangeResult>();

                        if(EditorCurrentForm != null && value != null && value.onChangedResult != null && value.onChangedResult.DataFormResult != null)
                        {
                            EditorCurrentForm.SetViewOnChange(value.onChangedResult);
                        }
                        else
                        {
                            await App.Current.HandleException(e);
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        // Reading the bad-request body can itself fail; that error is handled in
                        // place of the original one.
                        await App.Current.HandleException(ex);
                        return;
                    }
                }
                else
                {
                    await App.Current.HandleException(e);
                }
            }
            finally
            {
                // Runs on every path, including the return above, so the busy state is always
                // cleared.
                await Task.Delay(50);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Shape used to read the bad-request body; only onChangedResult is read from it.
        /// </summary>
        class OnChangeResult
        {
            public VBScriptOnChangedResult onChangedResult { get; set; }
        }

        public async Task GetPreviousWizardStep()
        {
            try
            {
                IsBusy = true;

                // On failure the current step stays as it is and no error is shown.
                var result = await WebClient.Current.SettingsService.GetPreviousWizardStep(CurrentSettingsEditor.Type, Editor.Id);
                Editor = result;
            }
            catch
            {
                // ignored
            }
            finally
            {
                IsBusy = false;
            }
        }

        // Properties

        private bool editorIsBusy;
        public bool EditorIsBusy
        {
            get => editorIsBusy;
            set
            {
                editorIsBusy = value;
                OnPropertyChanged(nameof(EditorIsBusy));
            }
        }

        private MobileSettingsEditor currentSettingsEditor;
        /// <summary>
        /// Title, the back button and the web view source are derived from this value, so their
        /// bindings are notified here too.
        /// </summary>
        public MobileSettingsEditor CurrentSettingsEditor
        {
            get => currentSettingsEditor;
            set
            {
                currentSettingsEditor = value;
                OnPropertyChanged(nameof(CurrentSettingsEditor));
                OnPropertyChanged(nameof(CurrentSettingsEditorWebViewSource));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(NavigationBackButton));
            }
        }

        public bool NavigationBackButton => CurrentSettingsEditor != null;
        /// <summary>
        /// Shows the profile menu title while an entry is open, otherwise the app name.
        /// </summary>
        public string Title
        {
            get
            {
                if (CurrentSettingsEditor != null)
                {
                    return StringLocator.Current.T("Andere.Mobile.Menu.Profile");
                }
                return Constants.Current.AppNameText;
            }
        }

        public string UserDisplayName
        {
            get
            {
                // Null unless the dashboard's employment data has profile info with a "titel" key.
                if (ViewModelLocator.Current.DashboardView.Anstellung != null && ViewModelLocator.Current.DashboardView.Anstellung.ProfileInfo != null && ViewModelLocator.Current.DashboardView.Anstellung.ProfileInfo.ContainsKey("titel"))
                {
                    return ViewModelLocator.Current.DashboardView.Anstellung.ProfileInfo["titel"].ToString();
                }
                return null;
            }
        }

        /// <summary>
        /// Null when no entry is open or the entry has no redirect URI.
        /// </summary>
        public WebViewSource CurrentSettingsEditorWebViewSource
        {
            get
            {
                if (!string.IsNullOrEmpty(CurrentSettingsEditor?.RedirectUri))
                {
                    return new UrlWebViewSource { Url = CurrentSettingsEditor.RedirectUri };
                }

                return null;
            }
        }

        private ObservableCollection<MobileSettingsEditor> _editors;
        public ObservableCollection<MobileSettingsEditor> Editors
        {
            get => _editors;
            set
            {
                _editors = value;
                OnPropertyChanged(nameof(Editors));
            }
        }

        private WizardEditorBase _editor;
        /// <summary>
        /// Every wizard step passes through here: null closes the wizard and clears the entry and
        /// form, while a step gets a new SPMFormEdit over its CurrentStepForm, switched to edit
        /// mode. The last constructor argument is true only for the notification settings entry.
        /// </summary>
        public WizardEditorBase Editor
        {
            get => _editor;
            set
            {
                _editor = value;
                if (_editor == null)
                {
                    CurrentSettingsEditor = null;
                    EditorCurrentForm = null;
                }
                else
                {
                    var dataform = _editor.CurrentStepForm;
                    var form = new SPMFormEdit(dataform, null, null, "Editor.CurrentStepForm", CurrentSettingsEditor?.Type == "Andere.Einstellungen.Benachrichtigung");
                    form.ToEdit();
                    EditorCurrentForm = form;
                }
                // The step strip and both buttons depend on Editor, so they are notified with it.
                OnPropertyChanged(nameof(Editors));
                OnPropertyChanged(nameof(EditorSteps));
                OnPropertyChanged(nameof(Editor));
                OnPropertyChanged(nameof(EditorCancelButton));
                OnPropertyChanged(nameof(EditorBackButton));
            }
        }

        /// <summary>
        /// Null when no wizard is open or it has one step. With more than three steps, only a
        /// window of three around the current 1-based step is shown: with five steps, step 1 shows
        /// 1–3, step 3 shows 2–4 and step 5 shows 3–5.
        /// </summary>
        public ObservableCollection<EditorStepTitle> EditorSteps
        {
            get
            {
                if (Editor != null && Editor.StepTitles.Count > 1)
                {
                    var list = new ObservableCollection<EditorStepTitle>();
                    var startIndex = 0;
                    var endIndex = Editor.StepTitles.Count;

                    if(Editor.StepTitles.Count > 3)
                    {
                        if(Editor.CurrentStep == 1)
                        {
                            endIndex = Editor.CurrentStep + 2;
                        }
                        else if(Editor.CurrentStep == Editor.StepTitles.Count)
                        {
                            startIndex = Editor.CurrentStep - 3;
                            endIndex = Editor.CurrentStep;
                        }
                        else
                        {
                            startIndex = Editor.CurrentStep - 2;
                            endIndex = Editor.CurrentStep + 1;
                        }
                    }

                    for (var i = startIndex; i < endIndex; i++)
                    {
                        // The current step is bold on the primary color and the others use the
                        // dark color; GridColumn is the position inside the window, from 0 to 2.
                        list.Add(new EditorStepTitle
                        {
                            Title = Editor.StepTitles[i],
                            Step = i + 1,
                            FontAttributes = Editor.CurrentStep == i + 1 ? FontAttributes.Bold : FontAttributes.None,
                            BackgroundColor = Editor.CurrentStep == i + 1 ? Color.FromHex(Constants.Current.PrimaryColor) : Color.FromHex(Constants.Current.DarkColor),
                            GridColumn = i - startIndex
                        });
                    }

                    return list;
                }
                else
                {
                    return null;
                }
            }
        }

        private SPMFormEdit _editorCurrentForm;
        public SPMFormEdit EditorCurrentForm
        {
            get => _editorCurrentForm;
            set
            {
                _editorCurrentForm = value;
                OnPropertyChanged(nameof(EditorCurrentForm));
            }
        }

        /// <summary>
        /// Cancel is hidden only while the password entry is open for a user who must change the
        /// password, so that wizard has to be completed.
        /// </summary>
        public bool EditorCancelButton => !(CurrentSettingsEditor?.Type == "Andere.Einstellungen.Kennwort" && App.Current.UserInfo.MustChangePassword);
        /// <summary>
        /// Back is offered from the second step on.
        /// </summary>
        public bool EditorBackButton => !(Editor == null || Editor.CurrentStep == 1);
    }

    public class EditorStepTitle
    {
        public string Title { get; set; }
        public Color BackgroundColor { get; set; }
        public int Step { get; set; }
        /// <summary>
        /// Picks an SVG named after the step number capped at 9, with a BW suffix for steps that
        /// are not current: step 2 not current gives Zahl2BW.svg, a current step 12 gives
        /// Zahl9.svg, and step 0 or less gives no image.
        /// </summary>
        public FFImageLoading.Svg.Forms.SvgImageSource StepImage => Step > 0 ? ImageSourceManager.Current.FromResource($"Zahl{Math.Min(Step, 9)}{(FontAttributes == FontAttributes.None ? "BW" : "")}.svg") : null;
        public FontAttributes FontAttributes { get; set; }
        public int GridColumn { get; set; }
    }

    /// <summary>
    /// One settings entry in the list, built from a server editor or created locally; only
    /// CurrentValues raises change notifications, which is what lets RefreshData update a row in
    /// place.
    /// </summary>
    public class MobileSettingsEditor : System.ComponentModel.INotifyPropertyChanged
    {
        public static MobileSettingsEditor ToMobileSettingsEditor(SettingsEditor settingsEditor)
        {
            // The object initializer runs after ButtonText's default, so the server's ButtonText
            // replaces the localized default on every converted editor.
            return new MobileSettingsEditor
            {
                Type = settingsEditor.Type,
                Title = settingsEditor.Title,
                Description = settingsEditor.Description,
                CurrentValues = settingsEditor.CurrentValues,
                RedirectUri = settingsEditor.RedirectUri,
                ButtonText = settingsEditor.ButtonText
            };
        }

        public string Type { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string RedirectUri { get; set; }
        private DataForm currentValues;
        public DataForm CurrentValues
        {
            get => currentValues;
            set
            {
                currentValues = value;
                OnPropertyChanged(nameof(CurrentValues));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        public string ButtonText { get; set; } = StringLocator.Current.T("Andere.Button.Ändern");
    }
}
