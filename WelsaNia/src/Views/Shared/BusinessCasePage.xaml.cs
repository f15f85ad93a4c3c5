/*
 * Shows one business case as a list of step views and moves it through the business case service.
 * One of the two Initialize overloads loads an existing case or starts a new one. After that, the
 * back, jump, forward, book and delete handlers each send one request and replace the held editor
 * with what the service returns. Every computed property reads that single editor, and its setter
 * raises change notifications for all of them, so each new editor refreshes steps, status,
 * documents and activities together. Before a forward or book request, the step's edit form is
 * switched to display, any pending change task is waited on, and validation decides whether the
 * request is sent.
 */
using NorbeRio;
using NorbeRio.BusinessCase;
using static NorbeRio.Notification;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.Data.Extensions;
using WelsaNia.Controls;
using WelsaNia.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Constants = WelsaNia.Resources.Constants;
using DataForm = NorbeRio.DataForm;

namespace WelsaNia.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessCasePage : BaseContentPage
    {
        public BusinessCasePage()
        {
            InitializeComponent();

            // The page is its own binding context, so the XAML binds straight to
            // BusinessCaseSteps, StatusText and the other properties declared here.
            BindingContext = this;
            // The base page's back-button event is routed to Cancel, so a back press goes through
            // the same path as the cancel button.
            NavigationBackButton_Clicked += MainPage_NavigateBack;
        }

        private bool MainPage_NavigateBack()
        {
            Cancel();
            // The true result is handed back to the base page's back-button event once Cancel has
            // been called.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Resize makes Android shrink the window when the soft keyboard opens, so lower form
            // fields and the step buttons stay reachable while this page is shown.
            App.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The setting is applied through App.Current and so holds for the whole app; it is put
            // back to Pan here so other pages keep panning behaviour.
            App.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);

            // The dashboard reload runs in the background and the page does not wait for it. Once
            // it finishes, Activities and ActivitiesCount are re-announced so bindings on the
            // dashboard read the reloaded values.
            Task.Factory.StartNew(async () =>
            {
                await OverviewModel.LoadAnstellung(-1, false);
                OverviewModel.OnPropertyChanged(nameof(OverviewModel.Activities));
                OverviewModel.OnPropertyChanged(nameof(OverviewModel.ActivitiesCount));
            });
        }

        /// <summary>
        /// Busy flag used only by GoToStep_Clicked. Back, forward and book use the page's IsBusy
        /// instead, so a jump can be shown separately from a button action.
        /// </summary>
        public bool IsStepsBusy
        {
            get => isStepsBusy;
            set
            {
                isStepsBusy = value;
                OnPropertyChanged(nameof(IsStepsBusy));
            }
        }
        private bool isStepsBusy = false;

        /// <summary>
        /// Id of the loaded case, copied from the editor after a successful load. When loading
        /// fails it keeps its previous value.
        /// </summary>
        public int GFID { get; private set; }

        /// <summary>
        /// Loads an existing case by id. The activity indicator runs for the whole call; the catch
        /// swallows errors, so the indicator is always switched off at the end.
        /// </summary>
        public async Task Initialize(int gfid)
        {
            PageActivityIndicatorIsRunning = true;

            try
            {
                // Clearing first raises the change notifications, so bindings show no case
                // (IsBusinessCaseLoaded false) while the request runs.
                BusinessCaseEditor = null;
                BusinessCaseEditor editor = await Web.WebClient.Current.BusinessCaseService.Get(gfid, CancellationToken.None);
                BusinessCaseEditor = editor;

                // A web-only case closes the page and shows a toast. The method does not return
                // here, so the notification is still marked read and GFID is still set below.
                if (BusinessCaseEditor.WebOnly)
                {
                    await App.Current.Pop();

                    // CanBook picks the message: a case that could be booked gets the mutation
                    // text, any other gets the simulation text.
                    if (BusinessCaseEditor.CanBook)
                    {
                        Tools.ToastNotification.ShowToast(Locales.StringLocator.Current.T("Andere.Mobile.BusinessCase.OnlyWeb.Mutation"), Tools.ToastNotificationType.Info);
                    }
                    else
                    {
                        Tools.ToastNotification.ShowToast(Locales.StringLocator.Current.T("Andere.Mobile.BusinessCase.OnlyWeb.Simulation"), Tools.ToastNotificationType.Info);
                    }
                }

                // Only positive ids are marked as read.
                if (gfid > 0)
                {
                    await Web.WebClient.Current.NotificationService.MarkNotificationAsRead(NotificationReferenceType.BusinessCase, gfid, CancellationToken.None);
                }

                // Assigned last, so GFID changes only when every earlier step succeeded.
                GFID = BusinessCaseEditor.Id;
            }
            catch (Exception e)
            {
                // Closing the page and showing the error are posted to the main thread. This
                // method does not wait for them.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await App.Current.Pop();
                    await App.Current.HandleException(e);
                });
            }

            PageActivityIndicatorIsRunning = false;
        }

        /// <summary>
        /// Starts a new case for the given anstid and name. The editor returned by Start is used
        /// only for its Id; the full editor is then fetched with Get. If Start returns null, the
        /// editor stays null, reading its Id throws, and the catch closes the page.
        /// </summary>
        public async Task Initialize(int anstid, string businessCaseName)
        {
            PageActivityIndicatorIsRunning = true;
            BusinessCaseEditor = null;

            try
            {
                BusinessCaseEditor editor = await Web.WebClient.Current.BusinessCaseService.Start(anstid, businessCaseName, CancellationToken.None);

                if (editor != null)
                {
                    BusinessCaseEditor e = await Web.WebClient.Current.BusinessCaseService.Get(editor.Id, CancellationToken.None);
                    BusinessCaseEditor = e;
                }

                GFID = BusinessCaseEditor.Id;
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await App.Current.Pop();
                    await App.Current.HandleException(e);
                });
            }
            finally
            {
                // The finally switches the indicator off on both the success and the error path.
                PageActivityIndicatorIsRunning = false;
            }
        }

        public bool IsBusinessCaseLoaded => BusinessCaseEditor != null;

        /// <summary>
        /// True when the case can be booked, or when its status is Rejected, Booked, Success, Error
        /// or Running. A Draft or RejectedDraft case that cannot be booked hides the status area.
        /// </summary>
        public bool StatusVisible
        {
            get
            {
                if (BusinessCaseEditor != null)
                {
                    if (BusinessCaseEditor.CanBook ||
                        BusinessCaseEditor.Status == BusinessCaseStatus.Rejected ||
                        BusinessCaseEditor.Status == BusinessCaseStatus.Booked ||
                        BusinessCaseEditor.Status == BusinessCaseStatus.Success ||
                        BusinessCaseEditor.Status == BusinessCaseStatus.Error ||
                        BusinessCaseEditor.Status == BusinessCaseStatus.Running)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Builds a new collection on each read, newest first by LastModifiedDate. It is null when
        /// there is no editor or no open-activity list.
        /// </summary>
        public ObservableCollection<Activity>? OpenActivites
        {
            get
            {
                if (BusinessCaseEditor?.OpenActivities != null)
                {
                    return new ObservableCollection<Activity>(BusinessCaseEditor.OpenActivities.OrderByDescending(x => x.LastModifiedDate));
                }

                return null;
            }
        }

        /// <summary>
        /// The localized template is keyed by the status name; for status Booked the key ends in
        /// ".StatusMessage.Booked". The template is filled with one date. Statuses not listed
        /// below, such as RejectedDraft, give null.
        /// </summary>
        public string? StatusText
        {
            get
            {
                if (BusinessCaseEditor != null)
                {
                    var status = Locales.StringLocator.Current.T($"Andere.BusinessCase.StatusMessage.{BusinessCaseEditor.Status}");

                    switch (BusinessCaseEditor.Status)
                    {
                        case BusinessCaseStatus.Draft:
                        case BusinessCaseStatus.Running:
                        case BusinessCaseStatus.Rejected:
                        case BusinessCaseStatus.Error:
                            // In progress or failed states show the last change: ModifiedDate, or
                            // CreatedDate when no modification is recorded.
                            return string.Format(status, BusinessCaseEditor.ModifiedDate ?? BusinessCaseEditor.CreatedDate);

                        case BusinessCaseStatus.Booked:
                        case BusinessCaseStatus.Success:
                            // Finished states prefer the processing date. A Booked case with no
                            // ProcessedDate but a ModifiedDate shows the ModifiedDate; with
                            // neither, it shows the CreatedDate.
                            return string.Format(status, BusinessCaseEditor.ProcessedDate ?? BusinessCaseEditor.ModifiedDate ?? BusinessCaseEditor.CreatedDate);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Maps the status to a theme colour from Constants: warning, error, success or info. Draft
        /// and any unlisted status stay transparent. RejectedDraft gets the warning colour even
        /// though StatusText is null for it.
        /// </summary>
        public Color StatusColor
        {
            get
            {
                if (BusinessCaseEditor != null)
                {
                    switch (BusinessCaseEditor.Status)
                    {
                        case BusinessCaseStatus.RejectedDraft:
                            return Color.FromHex(Constants.Current.WarningColor);

                        case BusinessCaseStatus.Rejected:
                        case BusinessCaseStatus.Error:
                            return Color.FromHex(Constants.Current.ErrorColor);

                        case BusinessCaseStatus.Booked:
                        case BusinessCaseStatus.Success:
                            return Color.FromHex(Constants.Current.SuccessColor);

                        case BusinessCaseStatus.Running:
                            return Color.FromHex(Constants.Current.InfoColor);
                    }
                }

                return Color.Transparent;
            }
        }

        /// <summary>
        /// Previous steps come first and the current step is appended last, so the current step is
        /// always the final entry. Each read builds new step views through ToStepView.
        /// </summary>
        public ObservableCollection<BusinessCaseStepView>? BusinessCaseSteps
        {
            get
            {
                if (BusinessCaseEditor != null)
                {
                    var list = new List<BusinessCaseStepEditor>() { BusinessCaseEditor.CurrentStepEditor };

                    return new ObservableCollection<BusinessCaseStepView>(
                        BusinessCaseEditor.PreviousStepEditors.Concat(list).Select(x => ToStepView(BusinessCaseEditor, x)));
                }

                return null;
            }
        }

        public IEnumerable<FileContent>? Documents
        {
            get
            {
                return BusinessCaseEditor?.GetDocuments();
            }
        }

        /// <summary>
        /// Shared dashboard view model from the locator. OnDisappearing reloads its activities.
        /// </summary>
        public ViewModel.DashboardViewModel OverviewModel => ViewModel.ViewModelLocator.Current.DashboardView;

        private void Cancel_Click(object sender, EventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Goes back one step from the tapped step's button. Nothing happens on step 1. The page
        /// and the button are both marked busy until the request ends.
        /// </summary>
        private async void StepBack_Click(object sender, EventArgs e)
        {
            if (sender is SPButton back && back.BindingContext is BusinessCaseStepView step)
            {
                if (step.StepEditor.StepNumber == 1)
                {
                    return;
                }

                IsBusy = true;
                back.IsBusy = true;

                View view = step.Form;

                // For an editable preview-popup form, the form is shown read-only during the
                // request and restored in the finally block.
                if (view is WelsaNia.Controls.Form.SPMFormEdit form)
                {
                    if (step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup && !step.ReadOnly)
                    {
                        form.ToDisplay(false);
                    }

                    await Task.Delay(50); // To avoid rendering problems

                    // Only the change task stored under the form's current Nonce counts. With no
                    // match, the default pair has a null Value and no wait happens.
                    var onChangeTask = form._onChangedTasks.FirstOrDefault(x => x.Key == form.Nonce);
                    if (onChangeTask.Value != null)
                    {
                        var state = onChangeTask.Value.Status;
                        // Only an unfinished task is waited on, synchronously, so the latest field
                        // change is done before the case is moved back. Completed, faulted or
                        // cancelled tasks are skipped.
                        if (state is TaskStatus.WaitingForActivation or TaskStatus.WaitingToRun or TaskStatus.Running)
                        {
                            onChangeTask.Value.Wait();
                        }
                    }
                }

                try
                {
                    // -1 is passed as the target step here, whereas GoToStep_Clicked passes a
                    // concrete step number. A null result keeps the current editor.
                    BusinessCaseEditor? bc = await Web.WebClient.Current.BusinessCaseService.Back(BusinessCaseEditor.Id, -1, CancellationToken.None);
                    if (bc != null)
                    {
                        BusinessCaseEditor = bc;
                    }
                }
                catch (Exception exc)
                {
                    await App.Current.HandleException(exc);
                }
                finally
                {
                    back.IsBusy = false;

                    // Same condition as when the form was switched to display, so only forms that
                    // were switched are put back into edit mode.
                    if (step.Form is WelsaNia.Controls.Form.SPMFormEdit && step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup && !step.ReadOnly)
                    {
                        ((WelsaNia.Controls.Form.SPMFormEdit)step.Form).ToEdit();
                    }

                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Jumps back to a tapped earlier step. It is ignored when the case is still on step 1 or
        /// the tapped step is the current one.
        /// </summary>
        private async void GoToStep_Clicked(object sender, EventArgs e)
        {
            if (sender is WelsaNia.Controls.SPMLabel go && go.BindingContext is BusinessCaseStepView step)
            {
                if (step.Editor.CurrentStep == 1 ||
                    step.StepEditor.StepNumber == step.Editor.CurrentStep)
                {
                    return;
                }

                // Only IsStepsBusy is set here; the page's IsBusy and any button busy state are
                // left alone.
                IsStepsBusy = true;

                View view = step.Form;

                if (view is WelsaNia.Controls.Form.SPMFormEdit form)
                {
                    if (step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup && !step.ReadOnly)
                    {
                        form.ToDisplay(false);
                    }

                    await Task.Delay(50); // To avoid rendering problems

                    var onChangeTask = form._onChangedTasks.FirstOrDefault(x => x.Key == form.Nonce);
                    if (onChangeTask.Value != null)
                    {
                        var state = onChangeTask.Value.Status;
                        if (state is TaskStatus.WaitingForActivation or TaskStatus.WaitingToRun or TaskStatus.Running)
                        {
                            onChangeTask.Value.Wait();
                        }
                    }
                }

                try
                {
                    // Sends the tapped step's number so the service can return to that step
                    // directly.
                    BusinessCaseEditor? bc = await Web.WebClient.Current.BusinessCaseService.Back(BusinessCaseEditor.Id, step.StepEditor.StepNumber, CancellationToken.None);
                    if (bc != null)
                    {
                        BusinessCaseEditor = bc;
                    }
                }
                catch (Exception exc)
                {
                    await App.Current.HandleException(exc);
                }
                finally
                {
                    if (step.Form is WelsaNia.Controls.Form.SPMFormEdit && step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup && !step.ReadOnly)
                    {
                        ((WelsaNia.Controls.Form.SPMFormEdit)step.Form).ToEdit();
                    }

                    IsStepsBusy = false;
                }
            }
        }

        /// <summary>
        /// Handler for an (<see cref="EventHandler"/>) event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        private async void StepForward_Click(object sender, EventArgs e)
        {
            // Unlike the back handler, the sender and its binding context are cast directly, so
            // the button must be an SPButton bound to a BusinessCaseStepView.
            base.IsBusy = true;
            var back = (SPButton)sender;
            var step = (BusinessCaseStepView)back.BindingContext;
            back.IsBusy = true;

            var form = step.Form as WelsaNia.Controls.Form.SPMFormEdit;
            var displayForm = step.Form as WelsaNia.Controls.SPDisplayForm;
            // The data sent is the edit form's current data form when the step uses an edit form,
            // otherwise the display form's data form.
            DataForm? dataForm = form?.CurrentDataForm ?? displayForm.DataForm;

            // For an editable preview-popup form, a pending change is finished first. If that
            // change left validation errors on any control, edit mode is restored and nothing is
            // sent.
            if (form != null && step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup && !step.ReadOnly)
            {
                form.ToDisplay(false);
                var onChangeTask = form._onChangedTasks.FirstOrDefault(x => x.Key == form.Nonce);
                if (onChangeTask.Value != null)
                {
                    var state = onChangeTask.Value.Status;
                    if (state is TaskStatus.WaitingForActivation or TaskStatus.WaitingToRun or TaskStatus.Running)
                    {
                        onChangeTask.Value.Wait();
                    }

                    if (form.FormControls.Any(x => x.ValidationErrors != null && x.ValidationErrors.Count() > 0))
                    {
                        if (step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup && !step.ReadOnly)
                        {
                            form.ToEdit();
                        }

                        back.IsBusy = false;
                        base.IsBusy = false;
                        return;
                    }
                }
                else
                {
                    // With no pending change task, every control's errors and warnings are
                    // cleared, so Validate below decides on a fresh state.
                    form.FormControls.ForEach(x =>
                    {
                        x.ValidationErrors = null;
                        x.ValidationWarnings = null;
                    });
                }
            }

            // Any edit form, whatever its render mode, must pass Validate before the case is sent.
            // On failure both busy flags are reset and the handler returns.
            if (form != null && !form.Validate())
            {
                if (step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup && !step.ReadOnly)
                {
                    form.ToEdit();
                }

                back.IsBusy = false;
                base.IsBusy = false;
                return;
            }

            try
            {
                var bc = await Web.WebClient.Current.BusinessCaseService.Edit(BusinessCaseEditor.Id, dataForm, CancellationToken.None);
                // The editor returned by Edit replaces the current one, which rebuilds the steps
                // so the next step becomes the last entry.
                BusinessCaseEditor = bc;
            }
            catch (Exception exc)
            {
                // A bad request may carry an on-change result. When it has a DataFormResult and
                // the step has an edit form, the result is applied to the form so the service's
                // field feedback shows in place. Otherwise, or when reading the body fails, the
                // general error handling runs.
                if (exc is CustomExceptions.BadRequestException)
                {
                    try
                    {
                        var onChangedResult = ((CustomExceptions.BadRequestException)exc).BadRequest.GetValue<OnChangeResult>();
                        if (form != null && onChangedResult != null && onChangedResult.onChangedResult != null && onChangedResult.onChangedResult.DataFormResult != null)
                        {
                            form.SetViewOnChange(onChangedResult.onChangedResult);
                        }
                        else
                        {
                            await App.Current.HandleException(exc);
                        }
                    }
                    catch (Exception ex)
                    {
                        await App.Current.HandleException(ex);
                    }
                }
                else
                {
                    await App.Current.HandleException(exc);
                }
            }
            finally
            {
                back.IsBusy = false;

                if (step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup && !step.ReadOnly)
                {
                    ((WelsaNia.Controls.Form.SPMFormEdit)step.Form).ToEdit();
                }

                // After the request, the last child of the steps layout is focused without opening
                // the keyboard. After a successful Edit, that child belongs to the new current
                // step.
                var lastStepView = StackLayoutBusinessCaseSteps.Children.LastOrDefault();
                if (lastStepView != null)
                {
                    await Task.Run(async () =>
                    {
                        await lastStepView.EditorFocus(keyboardOpen: false);
                    });
                }

                // As after booking: the page is usable again for the next step.
                base.IsBusy = false;
            }
        }

        /// <summary>
        /// Books the case from the last step. Validation follows the same rules as
        /// StepForward_Click, but the request is Book, and after a success the view scrolls to the
        /// top before the editor is replaced.
        /// </summary>
        private async void StepBook_Click(object sender, EventArgs e)
        {
            base.IsBusy = true;
            var back = (SPButton)sender;
            var step = (BusinessCaseStepView)back.BindingContext;
            back.IsBusy = true;

            var form = step.Form as WelsaNia.Controls.Form.SPMFormEdit;
            var displayForm = step.Form as WelsaNia.Controls.SPDisplayForm;
            DataForm? dataForm = form?.CurrentDataForm ?? displayForm.DataForm;

            if (form != null && step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup && !step.ReadOnly)
            {
                form.ToDisplay(false);
                var onChangeTask = form._onChangedTasks.FirstOrDefault(x => x.Key == form.Nonce);
                if (onChangeTask.Value != null)
                {
                    var state = onChangeTask.Value.Status;
                    if (state is TaskStatus.WaitingForActivation or TaskStatus.WaitingToRun or TaskStatus.Running)
                    {
                        onChangeTask.Value.Wait();
                    }

                    if (form.FormControls.Any(x => x.ValidationErrors != null && x.ValidationErrors.Count() > 0))
                    {
                        // The outer condition already requires an editable step, so checking the
                        // render mode alone is enough to restore edit mode here.
                        if (step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup)
                        {
                            form.ToEdit();
                        }

                        back.IsBusy = false;
                        base.IsBusy = false;
                        return;
                    }
                }
                else
                {
                    form.FormControls.ForEach(x =>
                    {
                        x.ValidationErrors = null;
                        x.ValidationWarnings = null;
                    });
                }
            }

            if (form != null && !form.Validate())
            {
                if (step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup && !step.ReadOnly)
                {
                    form.ToEdit();
                }

                back.IsBusy = false;
                base.IsBusy = false;
                return;
            }

            try
            {
                var bc = await Web.WebClient.Current.BusinessCaseService.Book(BusinessCaseEditor.Id, dataForm, CancellationToken.None);
                // The scroll happens before the new editor is set, so the rebuilt step list is
                // shown from its top.
                await BusinessCaseScrollView.ScrollToAsync(0, 0, false);

                BusinessCaseEditor = bc;
            }
            catch (Exception exc)
            {
                if (exc is CustomExceptions.BadRequestException)
                {
                    try
                    {
                        var onChangedResult = ((CustomExceptions.BadRequestException)exc).BadRequest.GetValue<OnChangeResult>();
                        if (form != null && onChangedResult != null && onChangedResult.onChangedResult != null && onChangedResult.onChangedResult.DataFormResult != null)
                        {
                            form.SetViewOnChange(onChangedResult.onChangedResult);
                        }
                        else
                        {
                            await App.Current.HandleException(exc);
                        }
                    }
                    catch (Exception ex)
                    {
                        await App.Current.HandleException(ex);
                    }
                }
                else
                {
                    await App.Current.HandleException(exc);
                }
            }
            finally
            {
                back.IsBusy = false;

                if (step.RenderMode == BusinessCaseStepFormRenderMode.PreviewPopup && !step.ReadOnly)
                {
                    ((WelsaNia.Controls.Form.SPMFormEdit)step.Form).ToEdit();
                }

                base.IsBusy = false;
            }
        }

        /// <summary>
        /// Deletes the case through the service and shows the editor it returns. Only the button is
        /// marked busy; the page's IsBusy is left alone.
        /// </summary>
        private async void StepDelete_Click(object sender, EventArgs e)
        {
            var back = (SPButton)sender;
            back.IsBusy = true;

            try
            {
                var bc = await Web.WebClient.Current.BusinessCaseService.Delete(BusinessCaseEditor.Id, CancellationToken.None);
                BusinessCaseEditor = bc;
                // Scrolls to the top after the new editor is set, so the refreshed view starts at
                // its top.
                await BusinessCaseScrollView.ScrollToAsync(0, 0, false);
            }
            catch (Exception exc)
            {
                await App.Current.HandleException(exc);
            }
            finally
            {
                back.IsBusy = false;
            }
        }

        /// <summary>
        /// Derives each step's buttons from the case. With CurrentStep 3 on a Draft case that is
        /// not on its last step and CanNext true, step 3 gets a back button and an enabled forward
        /// button, while steps 1 and 2 are read-only and get no buttons. On the last step a
        /// bookable case shows a book button instead of forward. Delete appears only on the current
        /// step of a Running case that allows deleting.
        /// </summary>
        private BusinessCaseStepView ToStepView(BusinessCaseEditor editor, BusinessCaseStepEditor stepEditor)
        {
            return new BusinessCaseStepView()
            {
                Editor = editor,
                StepEditor = stepEditor,
                Title = stepEditor.StepTitle,
                HasBackButton = editor.CurrentStep != 1 && stepEditor.StepNumber == editor.CurrentStep && editor.Status == BusinessCaseStatus.Draft,
                HasForwardButton = stepEditor.StepNumber == editor.CurrentStep && !editor.IsLastStep,
                IsForwardButtonEnabled = stepEditor.StepNumber == editor.CurrentStep && !editor.IsLastStep && editor.CanNext,
                HasBookButton = editor.CanBook && editor.IsLastStep && stepEditor.StepNumber == editor.CurrentStep,
                HasDeleteButton = editor.CanDelete && editor.Status == BusinessCaseStatus.Running && stepEditor.StepNumber == editor.CurrentStep,
                RenderMode = stepEditor.RenderMode,
                ReadOnly = editor.IsReadOnly || stepEditor.StepNumber < editor.CurrentStep,
                InfoForm = stepEditor.InfoForm
            };
        }

        /// <summary>
        /// Downloads the tapped document by case id and file id and opens it with the file manager.
        /// The loading dialog stays up during the download and is always hidden in the finally
        /// block.
        /// </summary>
        private async void Dokument_Clicked(object sender, EventArgs eventArgs)
        {
            var b = (SPButton)sender;
            var stack = (StackLayout)b.Content;
            var fileContent = (FileContent)b.BindingContext;

            if (fileContent != null)
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading(Locales.StringLocator.Current.T("Andere.Mobile.Dialog.Warten"));
                FileContent fileResponse = null;

                try
                {
                    fileResponse = await Web.WebClient.Current.BusinessCaseService.Download(BusinessCaseEditor.Id, fileContent.Id, CancellationToken.None);
                    await Tools.FileManager.OpenFile(fileResponse.Contents, fileResponse.FileName);
                }
                catch (Exception e)
                {
                    await App.Current.HandleException(e);
                }
                finally
                {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                }
            }
        }

        /// <summary>
        /// Single source for every derived property on the page. Only this class can set it, and
        /// each assignment re-announces all properties that read it; a new property derived from
        /// the editor has to be added to this list or it will not refresh.
        /// </summary>
        public BusinessCaseEditor? BusinessCaseEditor
        {
            get => _businessCaseEditor;
            private set
            {
                _businessCaseEditor = value;
                OnPropertyChanged(nameof(BusinessCaseEditor));
                OnPropertyChanged(nameof(BusinessCaseSteps));
                OnPropertyChanged(nameof(IsBusinessCaseLoaded));
                OnPropertyChanged(nameof(Documents));
                OnPropertyChanged(nameof(StatusVisible));
                OnPropertyChanged(nameof(StatusText));
                OnPropertyChanged(nameof(StatusColor));
                OnPropertyChanged(nameof(OpenActivites));
            }
        }
        private BusinessCaseEditor? _businessCaseEditor = null;
    }
}
