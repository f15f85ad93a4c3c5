/*
 * Holds the nested view model for one business-case step and the routine that leaves the page. A
 * step view builds its form lazily from the step editor's data form, according to its render mode,
 * and keeps that form for later reads. Cancel either pops the page at once or shows a Yes/No
 * popup. On Yes, the popup saves the data form of the last entry in BusinessCaseSteps before
 * popping. The page's shared IsBusy flag is raised while these awaited navigation and save calls
 * run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using NorbeRio;
using NorbeRio.BusinessCase;
using NorbeRio.VBScript;
using WelsaNia.Controls;
using WelsaNia.Controls.Form;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.Web;
using Xamarin.Forms;

namespace WelsaNia.Views.Shared
{
    public partial class BusinessCasePage : BaseContentPage
    {
        #region Classes

        /// <summary>
        /// Describes one step as shown on the page. Editor supplies the id passed to the edit form,
        /// and StepEditor supplies the data form that is rendered.
        /// </summary>
        public class BusinessCaseStepView
        {
            public BusinessCaseEditor Editor { get; set; }

            public BusinessCaseStepEditor StepEditor { get; set; }

            public string Title { get; set; }

            public bool HasBackButton { get; set; }

            public bool HasForwardButton { get; set; }

            public bool IsForwardButtonEnabled { get; set; }

            public bool HasBookButton { get; set; }

            public bool HasDeleteButton { get; set; }

            public BusinessCaseStepFormRenderMode RenderMode { get; set; }

            public bool ReadOnly { get; set; }

            public DataForm InfoForm { get; set; }

            private View _form;
            /// <summary>
            /// The first read builds the view and caches it in _form. Each later read of an edit
            /// form first copies its edited values into the data form, so callers such as Cancel
            /// always read current input. If RenderMode matches neither case, null is returned and
            /// the next read tries to build the form again.
            /// </summary>
            public View Form
            {
                get
                {
                    if (_form != null)
                    {
                        if (_form is SPMFormEdit formEdit)
                        {
                            formEdit.SetFormValueToDataForm(false);
                        }

                        return _form;
                    }

                    switch (RenderMode)
                    {
                        case BusinessCaseStepFormRenderMode.Edit:
                            // The edit form is always built in edit state. When ReadOnly is set,
                            // it is then switched to display, so read-only steps reuse the edit
                            // layout rather than SPDisplayForm.
                            var form = new SPMFormEdit(StepEditor.Form, null, NorbeRio.DataField.CaptionStyle.OnlyQuestionValue, "Editor.Form", false, Editor.Id)
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                            };
                            form.ToEdit();
                            if (ReadOnly)
                            {
                                form.ToDisplay(false);
                            }

                            _form = form;
                            break;
                        // Display mode binds the step's data form directly to a read-only view on
                        // the light background colour.
                        case BusinessCaseStepFormRenderMode.Display:
                            _form = new SPDisplayForm()
                            {
                                DataForm = StepEditor.Form,
                                BackgroundColor = Color.FromHex(Constants.Current.LightColor),
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };
                            break;
                    }

                    return _form;
                }
            }
        }

        /// <summary>
        /// Wraps a VBScript on-changed result in a settable property.
        /// </summary>
        private class OnChangeResult
        {
            public VBScriptOnChangedResult onChangedResult { get; set; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Cancel is async void, so callers cannot await it. In the popup branch it returns once
        /// the popup is shown, and the optional action runs later, only after Yes or No has popped
        /// the page.
        /// </summary>
        private async void Cancel(Action action = null)
        {
            // The confirmation is offered only when an editor exists, it can be booked, and
            // pausing is enabled. In every other case the page is popped directly without saving.
            if (BusinessCaseEditor != null
                && BusinessCaseEditor.CanBook
                && Constants.Current.IsPausingBusinessCasesEnabled)
            {
                // The grid has three columns (star, auto, star), which centre the message between
                // the two icons, and two rows. The button row spans all three columns.
                var grid = new Grid()
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(10),
                    ColumnDefinitions = {
                            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) },
                            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                        },
                    RowDefinitions = {
                            new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) },
                            new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) }
                        },
                };

                var imgClose = new SvgCachedImage()
                {
                    InputTransparent = true,
                    BitmapOptimizations = true,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    Source = ImageSourceManager.Current.FromResource("SPScript.svg"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                var lblMessage = new SPMLabel()
                {
                    Text = StringLocator.Current.T("Andere.BusinessCase.Confirm.Mutation_SeiteVerlassen"),
                    FontSize = Constants.Current.FontSize_Medium,
                    TextColor = Color.FromHex(Constants.Current.TextColorDark),
                };

                // Unlike the decorative left icon, this icon accepts input so that its tap can
                // dismiss the popup. Dismissing this way neither saves nor pops the page.
                var imgCloseIcon = new SvgCachedImage()
                {
                    InputTransparent = false,
                    BitmapOptimizations = true,
                    HeightRequest = 22,
                    WidthRequest = 22,
                    Source = ImageSourceManager.Current.FromResource("Close.svg"),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                };

                var tapClose = new TapGestureRecognizer();
                tapClose.Tapped += (object o, EventArgs ev) =>
                {
                    Tools.Popup.Dismiss();
                };
                imgCloseIcon.GestureRecognizers.Add(tapClose);

                var stackButtons = new StackLayout()
                {
                    Padding = new Thickness(5),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                };

                var cmdYes = new SPButton() { Text = StringLocator.Current.T("Andere.Button.Ja"), VerticalOptions = LayoutOptions.End };
                cmdYes.ContentPadding = new Thickness(10, 5);
                // The popup is dismissed before any awaited work starts, so it does not stay
                // visible during the save.
                cmdYes.Clicked += async (object o1, EventArgs ev) =>
                {
                    Tools.Popup.Dismiss();
                    try
                    {
                        IsBusy = true;
                        // Reading Form here triggers the getter's copy of edited values into the
                        // data form. Only the last step is saved; earlier steps are not sent.
                        SPMFormEdit form = BusinessCaseSteps.LastOrDefault()?.Form as SPMFormEdit;
                        SPDisplayForm formDisplay = BusinessCaseSteps.LastOrDefault()?.Form as SPDisplayForm;
                        if (form != null || formDisplay != null)
                        {
                            // One of the two casts is non-null at this point, so when form is
                            // null, formDisplay supplies the data form.
                            var dataForm = form?.CurrentDataForm ?? formDisplay.DataForm;
                            await WebClient.Current.BusinessCaseService.Save(BusinessCaseEditor.Id, dataForm);
                        }

                        // A 50 ms pause follows the save before the busy flag is cleared and the
                        // page is popped.
                        await Task.Delay(50);
                        IsBusy = false;

                        await App.Current.Pop();
                        if (action != null)
                        {
                            action();
                        }
                    }
                    catch (Exception ex)
                    {
                        // If the save or the pop throws, IsBusy is reset here.
                        IsBusy = false;
                        await App.Current.HandleException(ex);
                    }
                };
                var cmdNo = new SPButton() { Text = StringLocator.Current.T("Andere.Button.Nein"), Color = Color.FromHex(Constants.Current.SecondaryColor), VerticalOptions = LayoutOptions.End };
                cmdNo.ContentPadding = new Thickness(10, 5);
                // No leaves without saving, but it still pops the page and runs the action in the
                // same way as Yes.
                cmdNo.Clicked += async (object o2, EventArgs ev) =>
                {
                    Tools.Popup.Dismiss();
                    try
                    {
                        await App.Current.Pop();
                        if (action != null)
                        {
                            action();
                        }
                    }
                    catch (Exception ex)
                    {
                        await App.Current.HandleException(ex);
                    }
                };

                stackButtons.Children.Add(cmdYes);
                stackButtons.Children.Add(cmdNo);

                grid.Children.Add(imgClose, 0, 0);
                grid.Children.Add(new ContentView() { Content = lblMessage }, 1, 0);
                grid.Children.Add(imgCloseIcon, 2, 0);
                grid.Children.Add(stackButtons, 0, 1);
                Grid.SetColumnSpan(stackButtons, 3);

                // StaysOpen is set in the popup options. The buttons and the close icon each call
                // Dismiss themselves.
                Tools.Popup.ShowPopup(grid, Tools.Popup.PopupMode.Center, new Tools.PopupOptions()
                {
                    StaysOpen = true
                }, false);
            }
            else
            {
                // Without the confirmation, IsBusy covers only the pop, and the action argument is
                // not invoked in this branch.
                IsBusy = true;
                await App.Current.Pop();
                IsBusy = false;
            }
        }

        #endregion
    }
}
