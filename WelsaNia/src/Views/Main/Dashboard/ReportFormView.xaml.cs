/*
 * Shows an editable form for the report selected on the dashboard, lets the user request the
 * report file and open it, and offers a way back. The Form getter builds the edit control from the
 * view model's current view source and caches it in the form field. It rebuilds the control when
 * the data form id changes and drops it when the dashboard leaves the report view. Property
 * changes on the view model raise a "Form" change so bindings read the getter again. Open_Click
 * puts the form into display mode, fetches and opens the file, and always returns the form to edit
 * mode.
 */
using NorbeRio;
using Xamarin.Forms;
using NorbeRio.VBScript;
using WelsaNia.Web;
using WelsaNia.Tools;
using WelsaNia.Controls;
using System;
using WelsaNia.ViewModel;

namespace WelsaNia.Views.Main.Dashboard
{
    /// <summary>
    /// View for providing form for report.
    /// </summary>
    public partial class ReportFormView : ContentView
    {
        /// <summary>
        /// Storage of current view model.
        /// </summary>
        public DashboardViewModel ViewModel { get => ViewModelLocator.Current.DashboardView; }

        /// <summary>
        /// Form of current report.
        /// </summary>
        public WelsaNia.Controls.Form.SPMFormEdit Form
        {
            get
            {
                if (ViewModel.CurrentView == DashboardViewModel.DashboardViews.ReportForm && ViewModel.CurrentViewSource is ReportForm)
                {
                    // A cached control built for a different data form is replaced, so selecting
                    // another report yields a fresh form. Reading CurrentDataForm here assumes the
                    // cached control has one.
                    if (form == null || form.CurrentDataForm.DataFormId != this.ReportForm.Input.DataFormId)
                    {
                        ReportForm report = (ReportForm)ViewModel.CurrentViewSource;
                        form = new WelsaNia.Controls.Form.SPMFormEdit(report.Input, null, DataField.CaptionStyle.All);
                    }
                }
                else
                {
                    // Clearing the cache means a later visit to the report view builds a new
                    // control instead of reusing the old one.
                    form = null;
                }
                return form;
            }
        }

        /// <summary>
        /// Current displayed report.
        /// </summary>
        public ReportForm ReportForm
        {
            get
            {
                if (ViewModel.CurrentView == DashboardViewModel.DashboardViews.ReportForm && ViewModel.CurrentViewSource is ReportForm)
                {
                    return (ReportForm)ViewModel.CurrentViewSource;
                }
                return null;
            }
        }

        /// <summary>
        /// Storage of form.
        /// </summary>
        private WelsaNia.Controls.Form.SPMFormEdit form;

        public ReportFormView()
        {
            InitializeComponent();
            // The view model comes from the shared locator, so this view sees changes made
            // anywhere in the dashboard.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Listener to Datachanges.
        /// </summary>
        /// <param name="sender">ViewModel.</param>
        /// <param name="e">Listeners fo changed attributes.</param>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentViewSource" && ViewModel.CurrentView == DashboardViewModel.DashboardViews.ReportForm && ViewModel.CurrentViewSource is ReportForm)
            {
                // This only raises a change notification. The new control is built when a binding
                // next reads Form.
                OnPropertyChanged("Form");
            }
        }

        /// <summary>
        /// Load data.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">Argumetns.</param>
        private async void Open_Click(object sender, EventArgs e)
        {
            if (sender is SPButton btn && Form != null)
            {
                btn.IsBusy = true;
                // Display mode stays on for the whole request. The finally block restores edit
                // mode on both success and failure.
                Form.ToDisplay();
                FileContent file = null;
                try
                {
                    file = await WebClient.Current.InsurantService.GetReport(ViewModel.Anstellung.AnstID, ReportForm.Name, Form.CurrentDataForm);
                    await FileManager.OpenFile(file.Contents, file.FileName);
                }
                catch (Exception ex)
                {
                    // A bad request is expected to carry a script result. Applying that result
                    // updates the form in place rather than reporting an error.
                    if (ex is CustomExceptions.BadRequestException exception)
                    {
                        try
                        {
                            VBScriptOnChangedResult result = exception.BadRequest.GetValue<VBScriptOnChangedResult>();
                            // Form is read again because the dashboard may have left the report
                            // view during the await, which makes it null.
                            if (result != null && Form != null)
                            {
                                Form.SetViewOnChange(result);
                            }
                        }
                        catch (Exception innerException)
                        {
                            // If the bad-request body cannot be read as a script result, it goes
                            // to the app-wide handler instead.
                            await App.Current.HandleException(innerException);
                        }
                    }
                    else
                    {
                        await App.Current.HandleException(ex);
                    }
                }
                finally
                {
                    if (Form != null)
                    {
                        Form.ToEdit();
                        // Notifying here makes bindings pick up the state changed by ToEdit and
                        // any script result.
                        OnPropertyChanged("Form");
                    }
                    // The busy flag is cleared even when Form became null, so the button never
                    // stays busy.
                    btn.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Go back.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">Arguments.</param>
        private async void Cancel_Click(object sender, EventArgs e)
        {
            await ViewModel.GoBack();
        }
    }
}
