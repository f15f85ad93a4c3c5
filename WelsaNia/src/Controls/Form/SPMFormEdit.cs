/*
 * Renders a DataForm as a Xamarin.Forms grid that holds a vertical stack. The stack has one editor
 * control per named field, a caption view for each field that has only a label, and an optional
 * row of buttons. InitializeView walks the fields in Row, Col, Pos order, builds a control for
 * each field type, copies the field's properties onto it and wires its Validating event. When a
 * validated value differs from its field, a background task sends the form to a server on-change
 * service, tagged with a fresh Nonce. SetViewOnChange applies the reply only if it carries the
 * latest Nonce. SetFormValueToDataForm copies control values back into the DataForm before it is
 * read or sent, and ToDisplay, ToEdit and SetButtonState switch between read-only and editable
 * states.
 */
using WelsaNia.Extensions;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.ViewModel;
using WelsaNia.Views.Controls.EditorControls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using NorbeRio;
using NorbeRio.VBScript;
using Microsoft.AppCenter.Crashes;
using DatePicker = WelsaNia.Views.Controls.EditorControls.DatePicker;

namespace WelsaNia.Controls.Form
{
    /// <summary>
    /// Grid with one star-sized column and one star-sized row whose only direct child is
    /// FormStackLayout; every field view and the button panel are stacked inside it.
    /// </summary>
    public class SPMFormEdit : Grid
    {
        /// <summary>
        /// When set, on-change calls go to the business-case service with this id instead of the
        /// form service, and each FilePicker built receives it.
        /// </summary>
        public int? WizardId { get; set; }
        /// <summary>
        /// Editor controls and caption views in creation order; name lookups in
        /// SetFormValueToDataForm and SetViewOnChange search this list, and chart controls are not
        /// in it.
        /// </summary>
        public List<IEditorControl> FormControls;
        /// <summary>
        /// Chart controls keyed by field name; Add throws if two chart fields share a name.
        /// </summary>
        public Dictionary<string, ChartControl> ChartControls;

        private StackLayout FormStackLayout;
        /// <summary>
        /// Always created in InitializeView but added to the stack only when buttons were passed,
        /// so SetButtonState can toggle it either way.
        /// </summary>
        private FlexLayout buttonPanel;

        private DataForm dataForm;
        /// <summary>
        /// When not null, replaces the Style of every named field before its control is built.
        /// </summary>
        private DataField.CaptionStyle? captionStyle;
        private List<SPButton> buttons;
        private string modelBindingName;
        private bool horizontalToggleButtons;

        /// <summary>
        /// return DataForm depending by datafields control values
        /// </summary>
        public DataForm CurrentDataForm
        {
            // Reading the getter first copies the current control values into dataForm and returns
            // that same instance, so callers see the edits as they stand.
            get { SetFormValueToDataForm(); return dataForm; }
            set { dataForm = value; }
        }
        /// <summary>
        /// same as CurrentDataForm but with added vbscript onChangeMethod
        /// </summary>
        public DataForm CurrentDataFormOnChanged { get { SetFormValueToDataForm(true); return dataForm; } }

        /// <summary>
        /// Containerproperty for sending client external Nonces through the Form field tag properties
        /// </summary>
        public string Nonce { get; set; }

        /// <summary>
        /// Keeps track of all active Changetasks
        /// </summary>
        public Dictionary<string, Task> _onChangedTasks = new Dictionary<string, Task>();

        /// <summary>
        /// SPMFormEdit: Updatable DataForm Container
        /// </summary>
        /// <param name="form">DataForm</param>
        /// <param name="formButtons">only with view and edit in mind</param>
        /// <param name="captionStyle">1=normal,2=bold,3=italic,4=grey,5=error (overrides captionstyle of dataform)</param>
        public SPMFormEdit(DataForm form, List<SPButton> formButtons = null, DataField.CaptionStyle? captionStyle = null, string modelBindingName = "", bool horizontalToggleButtons = false, int? wizardId = null)
        {
            // Stored before InitializeView runs, because building the view reads dataForm,
            // buttons, captionStyle, modelBindingName and WizardId.
            dataForm = form;
            buttons = formButtons;
            this.captionStyle = captionStyle;
            this.modelBindingName = modelBindingName;
            this.horizontalToggleButtons = horizontalToggleButtons;
            WizardId = wizardId;

            InitializeView();
        }

        // Build StackLayout with fields
        private void InitializeView()
        {
            BackgroundColor = Color.FromHex(Constants.Current.LightColor);
            Padding = new Thickness(0);
            ColumnSpacing = 0;
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Single vertical column for all field views, 4 units apart; Col and Pos only decide
            // order, not position.
            FormStackLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(0), Orientation = StackOrientation.Vertical, Spacing = 4 };
            Children.Add(FormStackLayout, 0, 0);
            FormControls = new List<IEditorControl>();
            ChartControls = new Dictionary<string, ChartControl>();

            // Orders by Row, then Col, then Pos; fields at (Row 1, Col 2), (Row 1, Col 1) and (Row
            // 0, Col 5) render as (0,5), (1,1), (1,2).
            foreach (var field in dataForm.Fields.OrderBy(x => x.Row).ThenBy(x => x.Col).ThenBy(x => x.Pos))
            {
                // Named fields get an editor, unnamed fields with a label get a caption view, and
                // fields with neither are skipped.
                if (!string.IsNullOrEmpty(field.Name))
                {

                    if (captionStyle != null)
                    {
                        // Overrides the field's own style on the DataField itself, so the override
                        // also reaches the form sent to the server.
                        field.Style = (DataField.CaptionStyle)captionStyle;
                    }

                    // Stays null for Chart and Button fields and for unhandled type combinations;
                    // such fields get no caption, value, Validating handler or FormControls entry.
                    IEditorControl control = null;

                    switch (field.Type)
                    {
                        case DataField.FieldType.TextEdit:
                            {
                                var editor = new TextEditor();
                                control = editor;
                                var grid = new Grid();
                                // First row has an absolute height of FontSize_Normal * 4 (a font
                                // size of 14 gives 56), and the editor spans both rows so it is at
                                // least that tall.
                                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Constants.Current.FontSize_Normal * 4, GridUnitType.Absolute) });
                                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                                grid.Children.Add(editor, 0, 0);
                                Grid.SetRowSpan(editor, 2);
                                FormStackLayout.Children.Add(grid);
                                break;
                            }

                        case DataField.FieldType.String:
                        case DataField.FieldType.Password:
                            // String and Password fields produce a control only for the data types
                            // listed here; any other data type adds nothing but the validation
                            // stack below.
                            switch (field.DataType)
                            {
                                case DataField.ValueType.Text:
                                case DataField.ValueType.Number:
                                case DataField.ValueType.Percent:
                                case DataField.ValueType.Amount:
                                    {
                                        var textBox = new TextBox();
                                        // Password masking follows the field type, while
                                        // ValueType, mask, slider step and bounds follow the
                                        // field's data settings.
                                        textBox.IsPassword = field.Type == DataField.FieldType.Password;
                                        textBox.ValueType = field.DataType;
                                        textBox.Mask = field.Mask;
                                        textBox.SliderStep = field.SliderStep;
                                        textBox.MinVal = field.MinVal;
                                        textBox.MaxVal = field.MaxVal;
                                        control = textBox;
                                        FormStackLayout.Children.Add(textBox);
                                    }
                                    break;
                                case DataField.ValueType.Date:
                                    {
                                        var datePicker = new DatePicker();
                                        control = datePicker;
                                        FormStackLayout.Children.Add(datePicker);
                                    }
                                    break;
                            }

                            break;

                        case DataField.FieldType.ComboBox:
                        case DataField.FieldType.RadioButtons:
                            {
                                var comboBox = new ComboBox();
                                // ComboBox and RadioButtons fields both render as a ComboBox that
                                // reads the DisplayText and Value properties of each data source
                                // item.
                                comboBox.DataSource = field.DataSource;
                                comboBox.DisplayMember = "DisplayText";
                                comboBox.ValueMember = "Value";
                                control = comboBox;
                                FormStackLayout.Children.Add(comboBox);
                                break;
                            }

                        case DataField.FieldType.Check:
                            {
                                var switchButton = new SwitchButton();
                                control = switchButton;
                                FormStackLayout.Children.Add(switchButton);
                                break;
                            }

                        case DataField.FieldType.Caption:
                            {
                                // Caption fields that have a name render as a picture box, unlike
                                // label-only fields, which become caption views.
                                var pictureBox = new Views.Controls.EditorControls.PictureBox();
                                control = pictureBox;
                                FormStackLayout.Children.Add(pictureBox);
                                break;
                            }

                        case DataField.FieldType.ToggleButtons:
                            {
                                var toggleButton = new ToggleButton();
                                toggleButton.DataSource = field.DataSource;
                                toggleButton.DisplayMember = "DisplayText";
                                toggleButton.ValueMember = "Value";

                                control = toggleButton;
                                FormStackLayout.Children.Add(toggleButton);
                                break;
                            }

                        case DataField.FieldType.FileUpload:
                            {
                                var filePicker = new FilePicker();
                                // WizardId is copied at build time, so setting it later does not
                                // reach pickers already created.
                                filePicker.WizardId = this.WizardId;
                                control = filePicker;
                                FormStackLayout.Children.Add(filePicker);
                                break;
                            }

                        case DataField.FieldType.MultiCheckBox:
                            {
                                var multiCheckBox = new SPCheckedDataGrid();
                                multiCheckBox.DataGrid = field.CheckedDataGrid;

                                control = multiCheckBox;
                                FormStackLayout.Children.Add(multiCheckBox);
                                break;
                            }
                        case DataField.FieldType.Chart:
                            {
                                var chartControl = new ChartControl();
                                chartControl.ChartLegend = field.ChartLegend;
                                chartControl.ChartSize = field.ChartSize;
                                chartControl.Chart = field.Chart;
                                // Charts are registered only in ChartControls; SetViewOnChange
                                // updates them through its fallback branch.
                                ChartControls.Add(field.Name, chartControl);
                                FormStackLayout.Children.Add(chartControl);
                                break;
                            }
                        case DataField.FieldType.Button:
                            {
                                // Only a tag whose text starts with "otpauth" produces a button;
                                // other Button fields add nothing.
                                if ((field.Tag != null) && field.Tag.ToString().StartsWith("otpauth"))
                                {
                                    var openAuthApp = new SPButton
                                    {
                                        Text = StringLocator.Current.T("Button.Open2FAApp"),
                                        TextColor = Color.FromHex(Constants.Current.TextColorLight),
                                        Color = Color.FromHex(Constants.Current.PrimaryColor),
                                        IsVisible = field.Visible
                                    };

                                    // The click passes the tag text to the two-factor helper; any
                                    // exception goes to the app's handler instead of leaving the
                                    // event.
                                    openAuthApp.Clicked += async (o, e) =>
                                    {
                                        try
                                        {
                                            Tools.TwoFAHelper.Open2FA($"{field.Tag}");
                                        }
                                        catch (Exception ex)
                                        {
                                            await App.Current.HandleException(ex);
                                        }
                                    };

                                    FormStackLayout.Children.Add(openAuthApp);
                                }
                                break;
                            }
                    }

                    // A placeholder stack follows every named field, even one without a control;
                    // its ClassId is "Validations." plus the field name, e.g. "Validations.Email".
                    StackLayout layout = new StackLayout
                    {
                        ClassId = "Validations." + field.Name,
                        IsVisible = field.Visible,
                        Padding = new Thickness(0),
                        Orientation = StackOrientation.Vertical,
                        Spacing = 2
                    };

                    FormStackLayout.Children.Add(layout);

                    // Everything below applies only to fields that produced an editor control.
                    if (control != null)
                    {
                        // With the setting on, a required field labelled "Name" gets the caption
                        // "Name*".
                        var star = Constants.Current.AddStarToRequiredFields && field.Required ? "*" : "";

                        control.Name = field.Name;
                        control.Caption = field.Label + star;
                        control.HelpText = field.HelpText;
                        control.Required = field.Required;
                        control.Visible = field.Visible;
                        control.Enabled = field.Enabled;
                        // An empty BackgroundColor gives a transparent control; any other value is
                        // parsed as hex.
                        control.ControlColor = String.IsNullOrEmpty(field.BackgroundColor) ? Color.Transparent : Color.FromHex(field.BackgroundColor);
                        control.CaptionColor = field.GetCaptionColor();


                        // Left maps to Start, Center to Center, and every other alignment to End.
                        control.CaptionAlignment = field.Alignment == DataField.FieldAlignment.Left
                            ? TextAlignment.Start
                            : field.Alignment == DataField.FieldAlignment.Center
                                ? TextAlignment.Center
                                : TextAlignment.End;

                        control.CaptionFontAttributes = field.GetCaptionFontAttributes();
                        control.CaptionFontSize = field.GetCaptionFontSize();

                        // File pickers start from the field's File object, text and date controls
                        // from the formatted DisplayValue, and all other controls from the raw
                        // Value.
                        if (control is FilePicker)
                        {
                            control.SetValue(field.File);
                        }
                        else if (control is TextBox || control is TextEditor || control is DatePicker)
                        {
                            control.SetValue(field.DisplayValue);
                        }
                        else
                        {
                            control.SetValue(field.Value);
                        }

                        // Runs on each validation; a disabled control returns at once and leaves
                        // the field unchanged.
                        control.Validating += (o, e) =>
                        {
                            if (!control.Enabled)
                            {
                                return;
                            }
                            TextBox textbox = control as TextBox;

                            // Compares string forms, so control "5" against field 5 counts as
                            // unchanged; password boxes never count as changing, so no server call
                            // is made for them.
                            var changingValue = !(textbox?.IsPassword == true) && !$"{control.Value}".Equals($"{field.Value}");

                            // The field takes the control's value before the early return, so the
                            // DataForm holds the latest value even when no server call follows.
                            field.Value = control.Value;
                            if (!changingValue)
                            {
                                return;
                            }

                            // New six-character token from a random file name with its dot
                            // removed; each change overwrites it, and replies are later checked
                            // against it.
                            Nonce = Path.GetRandomFileName().Replace(".", string.Empty).Substring(0, 6);
                            var task = Task.Run(async () =>
                            {
                                // Read when the task body starts and used as the key for removing
                                // this task from _onChangedTasks.
                                var startNonce = Nonce;
                                Action changing = null;
                                // The task runs on the thread pool, so the busy indicator is set
                                // through the main thread.
                                Device.BeginInvokeOnMainThread(changing ?? (changing = () =>
                                {
                                    control.IsBusy = true;
                                }));

                                Action error = null;
                                (string, VBScriptOnChangedResult) onChangeResult;
                                try
                                {
                                    // With a WizardId the business-case service is called;
                                    // otherwise the form service is called with the dashboard's
                                    // AnstID, and without one the result is (null, null) and
                                    // nothing is applied.
                                    if (WizardId != null)
                                    {
                                        // CurrentDataFormOnChanged copies all control values and
                                        // trims new file contents to their first 8 bytes before
                                        // sending.
                                        onChangeResult = await Web.WebClient.Current.BusinessCaseService.OnChange(field.Name, Nonce, (int)WizardId,
                                        CurrentDataFormOnChanged);
                                    }
                                    else
                                    {
                                        if (ViewModelLocator.Current.DashboardView.Anstellung != null)
                                        {
                                            onChangeResult = await Web.WebClient.Current.FormService.OnChange(ViewModelLocator.Current.DashboardView.Anstellung.AnstID, field.Name,
                                            CurrentDataFormOnChanged, Nonce);
                                        }
                                        else
                                        {
                                            onChangeResult = (null, null);
                                        }

                                    }



                                    // The reply is applied only if it echoes the current Nonce. If
                                    // change A set "k3f9x2" and change B then set "p0q7mz", A's
                                    // reply carrying "k3f9x2" is dropped.
                                    if (onChangeResult.Item1 != null && Nonce == onChangeResult.Item1)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            SetViewOnChange(onChangeResult.Item2, field);
                                        });
                                    }


                                }
                                catch (Exception ex)
                                {
                                    // Errors go to App Center crash tracking and then to the app's
                                    // handler on the main thread.
                                    Crashes.TrackError(ex);
                                    Device.BeginInvokeOnMainThread((error ?? (error = async () =>
                                    {
                                        await App.Current.HandleException(ex);
                                    })));

                                }
                                finally
                                {
                                    Action done = null;
                                    // Busy is cleared in finally, so it also ends after a failure
                                    // or a dropped reply.
                                    Device.BeginInvokeOnMainThread(done ?? (done = () =>
                                    {
                                        control.IsBusy = false;

                                    }));
                                    _onChangedTasks.Remove(startNonce);
                                }
                            });
                            // Registers the task under the Nonce as it stands once Task.Run has
                            // returned.
                            _onChangedTasks.Add(Nonce, task);
                        };

                        FormControls.Add(control);
                    }
                }
                else if (!string.IsNullOrEmpty(field.Label))
                {
                    // Label-only fields use LabelName as their name, which is why the lookups also
                    // match caption views by LabelName.
                    var captionView = new CaptionView
                    {
                        Name = field.LabelName,
                        Caption = field.Label,
                        HelpText = field.HelpText,
                        Visible = field.Visible,
                        ControlColor = String.IsNullOrEmpty(field.BackgroundColor) ? Color.Transparent : Color.FromHex(field.BackgroundColor),
                        CaptionColor = field.GetCaptionColor(),
                        CaptionAlignment = field.Alignment == DataField.FieldAlignment.Left
                            ? TextAlignment.Start
                            : field.Alignment == DataField.FieldAlignment.Center
                                ? TextAlignment.Center
                                : TextAlignment.End,
                        CaptionFontAttributes = field.GetCaptionFontAttributes(),
                        CaptionFontSize = field.GetCaptionFontSize()
                    };

                    FormStackLayout.Children.Add(captionView);

                    FormControls.Add(captionView);
                }
            }


            // Buttons sit in one left-to-right row that never wraps.
            buttonPanel = new FlexLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 10, 0, 0),
                AlignItems = FlexAlignItems.Start,
                AlignContent = FlexAlignContent.SpaceBetween,
                FlowDirection = FlowDirection.LeftToRight,
                JustifyContent = FlexJustify.Start,
                Wrap = FlexWrap.NoWrap,
            };

            if (buttons != null && buttons.Count > 0)
            {
                foreach (var button in buttons)
                {
                    // Each button is wrapped with 5 units of right and bottom padding, so the
                    // panel's children are the wrappers, not the buttons.
                    var contentWrapper = new ContentView
                    {
                        Padding = new Thickness(0, 0, 5, 5),
                        Content = button,
                    };
                    buttonPanel.Children.Add(contentWrapper);
                }
                FormStackLayout.Children.Add(buttonPanel);
            }

            // On Android only, layout changes are resolved once after building.
            if (Device.RuntimePlatform == Device.Android)
            {
                FormStackLayout.ResolveLayoutChanges();
            }
        }

        /// <summary>
        /// set values from @event control to the form class
        /// </summary>
        /// <param name="fileProbe"></param>
        public void SetFormValueToDataForm(bool fileProbe = false)
        {
            if (FormControls != null && FormControls.Count > 0)
            {
                foreach (var ctrl in FormControls)
                {
                    // Matches by Name, or for a caption view by LabelName; the first match wins,
                    // and a control without a matching field is skipped.
                    var df = dataForm.Fields.Where(f => f.Name == ctrl.Name || (ctrl is CaptionView && f.LabelName == ctrl.Name)).FirstOrDefault();
                    object value = ctrl.Value;
                    if (df != null)
                    {
                        // A new DataFieldFile is built on each call and stored in both Value and
                        // File; with no file picked it stays empty.
                        if (ctrl is FilePicker filePicker)
                        {
                            var file = new DataFieldFile();
                            if (filePicker.File != null)
                            {
                                // A null or zero StorageFileId marks a file not yet stored, so
                                // name, length and content are sent; with empty content the file
                                // stays empty.
                                if (filePicker.File.StorageFileId == null || filePicker.File.StorageFileId == 0)
                                {
                                    if (filePicker.File.Content != null && filePicker.File.Content.Length > 0)
                                    {
                                        file.Name = filePicker.File.Name;
                                        file.StorageFileId = null;
                                        file.Length = filePicker.File.Content.Length;
                                        // When probing, content longer than 8 bytes is cut to its
                                        // first 8, while Length keeps the full size; a 120000-byte
                                        // file sends Length 120000 and 8 bytes.
                                        if (fileProbe && filePicker.File.Content.Length > 8)
                                        {
                                            // do not send file over ffor probalting method, but send first 8 bytes for file detection to debase and vbscript
                                            byte[] fileBeginning = new System.IO.MemoryStream(filePicker.File.Content, 0, 8).ToArray();
                                            file.Content = fileBeginning;
                                        }
                                        else
                                        {
                                            file.Content = filePicker.File.Content;
                                        }
                                    }
                                }
                                else
                                {
                                    // An already stored file is sent as name and id only, without
                                    // content.
                                    file.Name = filePicker.File.Name;
                                    file.StorageFileId = filePicker.File.StorageFileId;
                                }
                            }
                            df.Value = file;
                            df.File = file;
                        }
                        else
                        {
                            // All other controls, including caption views, write their Value into
                            // the matching field.
                            df.Value = value;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Applies a server-returned form to the existing views on the main thread; it creates and
        /// removes nothing, and fields matching no view or chart are ignored.
        /// </summary>
        public void SetViewOnChange(VBScriptOnChangedResult onChangedResult, DataField onChangedField = null)
        {
            // A missing result or missing form leaves the view unchanged.
            if (onChangedResult == null || onChangedResult.DataFormResult == null)
            {
                return;
            }
            foreach (var field in onChangedResult.DataFormResult.Fields)
            {
                // Uses the same name-or-LabelName rule as SetFormValueToDataForm.
                var view = FormControls.FirstOrDefault(x => ((x.Name == field.Name) || ((x is CaptionView) && (field.LabelName == x.Name))));

                if (view != null)
                {
                    // Only values whose string forms differ are pushed, so unchanged controls keep
                    // their current input.
                    var val1 = $"{field.Value}";
                    var val2 = $"{view.Value}";
                    if (val1 != val2)
                    {
                        if ((view is TextBox) || (view is TextEditor) || (view is DatePicker))
                        {
                            view.SetValue(field.DisplayValue);
                        }
                        else if (!(view is FilePicker))
                        {
                            view.SetValue(field.Value);
                        }
                    }

                    // The star follows the Required flag set when the view was built, not the
                    // returned field's flag, and caption views never get a star.
                    var star = Constants.Current.AddStarToRequiredFields && view.Required && !(view is CaptionView) ? "*" : "";
                    if (field.Label + star != view.Caption)
                    {
                        view.Caption = field.Label + star;
                    }
                    // Enabled, Visible, HelpText and color are always taken from the result.
                    view.Enabled = field.Enabled;
                    view.Visible = field.Visible;
                    view.HelpText = field.HelpText;
                    view.ControlColor = String.IsNullOrEmpty(field.BackgroundColor) ? Color.Transparent : Color.FromHex(field.BackgroundColor);

                    // Server messages are applied when no changed field was given or this is the
                    // changed field; continue then skips the clearing below.
                    if (onChangedField == null || onChangedField?.Name == field.Name)
                    {
                        if (field.ValidationErrors.Count > 0 || field.ValidationWarnings.Count > 0)
                        {
                            view.ValidationErrors = null;
                            view.ValidationWarnings = null;
                            view.ValidationErrors = field.ValidationErrors;
                            view.ValidationWarnings = field.ValidationWarnings;
                            continue;
                        }
                    }
                    // The changed field, when the result has no messages for it, loses its old
                    // ones; messages on other fields are kept.
                    if (onChangedField?.Name == field.Name)
                    {
                        view.ValidationErrors = null;
                        view.ValidationWarnings = null;
                    }
                }
                else if (field?.Name != null && ChartControls.ContainsKey(field.Name))
                {
                    ChartControls[field.Name].Chart = field.Chart;
                }
            }
        }

        /// <summary>
        /// Validates the form and fills in validation errors and warnings
        /// </summary>
        /// <returns>Validation ok or not</returns>
        public bool Validate()
        {
            // Validates every control without stopping early, so each one shows its own messages.
            foreach (var control in FormControls)
            {
                control.Validate();
            }

            // True when no control has errors; warnings alone do not fail validation.
            return !FormControls.Any(x => x.ValidationErrors != null && x.ValidationErrors.Any());
        }

        /// <summary>
        /// Makes every control read-only, then disables the buttons or, with buttonsInvisible,
        /// hides the panel.
        /// </summary>
        public void ToDisplay(bool buttonsInvisible = false)
        {
            foreach (var control in FormControls)
            {
                control.ReadOnly = true;
            }
            SetButtonState(false, buttonsInvisible);
        }

        /// <summary>
        /// Makes every control editable, then shows the panel and enables all buttons.
        /// </summary>
        public void ToEdit()
        {
            foreach (var control in FormControls)
            {
                control.ReadOnly = false;
            }
            SetButtonState(true);
        }

        /// <summary>
        /// Not editable with buttonsInvisible hides the panel; otherwise the wrappers are disabled
        /// and the panel's visibility is left as it was.
        /// </summary>
        public void SetButtonState(bool editable, bool buttonsInvisible = false)
        {
            if (editable)
            {
                buttonPanel.IsVisible = true;
                foreach (var button in buttonPanel.Children)
                {
                    // IsEnabled is set on each ContentView wrapper, not on the SPButton inside it.
                    button.IsEnabled = true;
                }
            }
            else
            {
                if (buttonsInvisible)
                {
                    buttonPanel.IsVisible = false;
                }
                else
                {
                    foreach (var button in buttonPanel.Children)
                    {
                        button.IsEnabled = false;
                    }
                }
            }
        }
    }
}
