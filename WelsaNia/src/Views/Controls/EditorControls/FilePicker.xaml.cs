/*
 * Provides a form editor control for one file attachment, stored as a DataFieldFile in the
 * bindable File property, which Value also reads and writes. The user can pick a document or an
 * image from a popup, take a photo, open the attached file, or rename it inline. An open reads the
 * local bytes or downloads the content by WizardId and StorageFileId. Every change of File goes
 * through File_Changed, which refreshes the display properties and the clear button and then runs
 * Validate; SetValue turns validation off for loads made in code. Images picked from the device
 * are turned into one-page A4 PDFs by ImageToPDF before they are stored.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Plugin.FilePicker.Abstractions;
using NorbeRio;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI.Dialogs;
using Label = WelsaNia.Controls.SPMLabel;

namespace WelsaNia.Views.Controls.EditorControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilePicker : StackLayout, IEditorControl
    {
        /// <summary>
        /// Android filter list as MIME types separated by '|'; the picker is given the matching
        /// extensions.
        /// </summary>
        private const string allowedFileTypesAndroid = "application/pdf|application/vnd.openxmlformats-officedocument.wordprocessingml.document|application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        /// <summary>
        /// On non-Android platforms the document option splits this on '|' and keeps the text after
        /// each entry's last '.', so "com.adobe.pdf" becomes "pdf", "com.microsoft.word.doc"
        /// becomes "doc" and "com.microsoft.excel.xls" becomes "xls".
        /// </summary>
        private const string allowedFileTypesiOS = "com.adobe.pdf|com.microsoft.word.doc|com.microsoft.excel.xls";

        public FilePicker()
        {
            InitializeComponent();
            // Dynamic resources tie these colors to the named application resources, so they
            // follow any later change of those resources instead of being copied once.
            SetDynamicResource(TextColorProperty, "TextColorDark");
            SetDynamicResource(CaptionColorProperty, "TextColorDark");
            SetDynamicResource(PlaceholderColorProperty, "PlaceholderColor");

            File = null;

        }

        /// <summary>
        /// While true, Validate only clears the errors and warnings and returns; SetValue holds it
        /// true around its assignment so that the File_Changed it triggers neither reports a
        /// missing file nor raises Validating.
        /// </summary>
        private bool suspendValidate = false;
        /// <summary>
        /// Backing field for ClearButtonVisible, which File_Changed keeps equal to "a file is
        /// attached".
        /// </summary>
        private bool clearButtonVisible = false;

        /// <summary>
        /// Raised by Clear_Clicked with the file that is about to be removed, before File is set to
        /// null, so handlers still get the old value.
        /// </summary>
        public event RemoveFileHandler RemoveFile_Click;

        #region IEditorControl

        /// <summary>
        /// A plain property with its own change notification rather than a bindable one; only this
        /// assembly can set it.
        /// </summary>
        public bool ClearButtonVisible
        {
            get => clearButtonVisible;
            internal set
            {
                clearButtonVisible = value;
                OnPropertyChanged(nameof(ClearButtonVisible));
            }
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public static readonly BindableProperty NameProperty =
            BindableProperty.Create("Name", typeof(string), typeof(FilePicker));

        /// <summary>
        /// Mirrors Visible onto the layout's IsVisible, so hiding the control through the editor
        /// interface really removes it from view; Validate also reads Visible to skip the required
        /// check for hidden fields.
        /// </summary>
        private static void Visible_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable != null)
            {
                if (bindable is FilePicker filePicker)
                {
                    filePicker.IsVisible = (bool)newValue;
                }
            }
        }
        public bool Visible
        {
            get => (bool)GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }

        /// <summary>
        /// Defaults to true, so a control is visible and counted by the required check until it is
        /// explicitly hidden.
        /// </summary>
        public static readonly BindableProperty VisibleProperty =
            BindableProperty.Create("Visible", typeof(bool), typeof(FilePicker), true, propertyChanged: Visible_Changed);

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }
        public static readonly BindableProperty EnabledProperty =
            BindableProperty.Create("Enabled", typeof(bool), typeof(FilePicker), true);

        /// <summary>
        /// Set to true by Camera_Clicked for the whole photo capture and reset in its finally
        /// block, so bound busy indicators stay in step even when capture fails.
        /// </summary>
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create("IsBusy", typeof(bool), typeof(FilePicker), false);

        public bool ReadOnly
        {
            get => (bool)GetValue(ReadOnlyProperty);
            set => SetValue(ReadOnlyProperty, value);
        }

        public static readonly BindableProperty ReadOnlyProperty =
            BindableProperty.Create("ReadOnly", typeof(bool), typeof(FilePicker), false);

        /// <summary>
        /// Uses FileProperty itself, so Value and File are two views of one stored value; setting
        /// either one runs File_Changed.
        /// </summary>
        public object Value
        {
            get => GetValue(FileProperty);
            set => SetValue(FileProperty, value);
        }

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public static readonly BindableProperty CaptionProperty =
            BindableProperty.Create("Caption", typeof(string), typeof(FilePicker));

        public string HelpText
        {
            get => (string)GetValue(HelpTextProperty);
            set => SetValue(HelpTextProperty, value);
        }

        public static readonly BindableProperty HelpTextProperty =
            BindableProperty.Create("HelpText", typeof(string), typeof(FilePicker));

        public bool Required
        {
            get => (bool)GetValue(RequiredProperty);
            set => SetValue(RequiredProperty, value);
        }

        public static readonly BindableProperty RequiredProperty =
            BindableProperty.Create("Required", typeof(bool), typeof(FilePicker), false);

        public bool ShowFileImage
        {
            get => (bool)GetValue(ShowFileImageProperty);
            set => SetValue(ShowFileImageProperty, value);
        }
        public static readonly BindableProperty ShowFileImageProperty = 
            BindableProperty.Create(nameof(ShowFileImage), typeof(bool), typeof(FilePicker), false);

        /// <summary>
        /// Validate writes null here when the value passes and a one-element list with the required
        /// message when a required file is missing.
        /// </summary>
        public IEnumerable<string> ValidationErrors
        {
            get => (IEnumerable<string>)GetValue(ValidationErrorsProperty);
            set => SetValue(ValidationErrorsProperty, value);
        }

        public static readonly BindableProperty ValidationErrorsProperty = 
            BindableProperty.Create("ValidationErrors", typeof(IEnumerable<string>), typeof(FilePicker));

        public IEnumerable<string> ValidationWarnings
        {
            get => (IEnumerable<string>)GetValue(ValidationWarningsProperty);
            set => SetValue(ValidationWarningsProperty, value);
        }

        public static readonly BindableProperty ValidationWarningsProperty =
            BindableProperty.Create("ValidationWarnings", typeof(IEnumerable<string>), typeof(FilePicker));

        public Color ControlColor
        {
            get => (Color)GetValue(ControlColorProperty);
            set => SetValue(ControlColorProperty, value);
        }

        public static readonly BindableProperty ControlColorProperty =
            BindableProperty.Create("ControlColor", typeof(Color), typeof(FilePicker));

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor", typeof(Color), typeof(FilePicker));

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create("TextColor", typeof(Color), typeof(FilePicker));

        public Color DisabledBackgroundColor
        {
            get => (Color)GetValue(DisabledBackgroundColorProperty);
            set => SetValue(DisabledBackgroundColorProperty, value);
        }

        public static readonly BindableProperty DisabledBackgroundColorProperty =
            BindableProperty.Create("DisabledBackgroundColor", typeof(Color), typeof(FilePicker));

        public Color CaptionColor
        {
            get => (Color)GetValue(CaptionColorProperty);
            set => SetValue(CaptionColorProperty, value);
        }

        public static readonly BindableProperty CaptionColorProperty =
            BindableProperty.Create("CaptionColor", typeof(Color), typeof(FilePicker));

        /// <summary>
        /// CaptionHorizontalOption is computed and has no bindable property of its own, so a change
        /// of CaptionAlignment must raise its change notification by hand or bound layouts would
        /// keep the old option.
        /// </summary>
        private static void CaptionAlignment_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is FilePicker NumericEntry)
            {
                NumericEntry.OnPropertyChanged(nameof(NumericEntry.CaptionHorizontalOption));
            }
        }

        public TextAlignment CaptionAlignment
        {
            get => (TextAlignment)GetValue(CaptionAlignmentProperty);
            set => SetValue(CaptionAlignmentProperty, value);
        }

        public static readonly BindableProperty CaptionAlignmentProperty =
            BindableProperty.Create("CaptionAlignment", typeof(TextAlignment), typeof(FilePicker), TextAlignment.Start, propertyChanged: CaptionAlignment_PropertyChanged);

        /// <summary>
        /// Start maps to Start and Center to Center; End and any other alignment fall to End.
        /// </summary>
        public LayoutOptions CaptionHorizontalOption => CaptionAlignment switch  {TextAlignment.Start => LayoutOptions.Start, TextAlignment.Center => LayoutOptions.Center, _ => LayoutOptions.End };

        public FontAttributes CaptionFontAttributes
        {
            get => (FontAttributes)GetValue(CaptionFontAttributesProperty);
            set => SetValue(CaptionFontAttributesProperty, value);
        }

        public static readonly BindableProperty CaptionFontAttributesProperty =
            BindableProperty.Create("CaptionFontAttributes", typeof(FontAttributes), typeof(FilePicker));

        [TypeConverter(typeof(FontSizeConverter))]
        public double CaptionFontSize
        {
            get => (double)GetValue(CaptionFontSizeProperty);
            set => SetValue(CaptionFontSizeProperty, value);
        }

        public static readonly BindableProperty CaptionFontSizeProperty =
            BindableProperty.Create("CaptionFontSize", typeof(double), typeof(FilePicker));

        /// <summary>
        /// Needed together with File.StorageFileId when the file has no local content: File_Clicked
        /// uses both ids to download the content from the business case service.
        /// </summary>
        public int? WizardId
        {
            get => (int?)GetValue(WizardIdProperty);
            set => SetValue(WizardIdProperty, value);
        }

        public static readonly BindableProperty WizardIdProperty =
            BindableProperty.Create("WizardId", typeof(int?), typeof(FilePicker));



        #endregion

        #region FileSpecific


        /// <summary>
        /// Runs on every change of File or Value. Text, EditableText and TextColor have no link to
        /// FileProperty, so their notifications are raised here to make bindings re-read them; the
        /// clear button is shown only while a file is attached, and validation runs last so it sees
        /// the new value.
        /// </summary>
        private static void File_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable != null)
            {
                if (bindable is FilePicker EditorControl)
                {
                    EditorControl.OnPropertyChanged(nameof(EditorControl.Text));
                    EditorControl.OnPropertyChanged(nameof(EditorControl.EditableText));
                    EditorControl.OnPropertyChanged(nameof(EditorControl.TextColor));
                    EditorControl.ClearButtonVisible = EditorControl.File != null;

                    EditorControl.OnPropertyChanged(nameof(EditorControl.Value));
                    EditorControl.Validate();
                }
            }
        }


        public DataFieldFile File
        {
            get => (DataFieldFile)GetValue(FileProperty);
            set => SetValue(FileProperty, value);
        }

        public static readonly BindableProperty FileProperty =
            BindableProperty.Create("File", typeof(DataFieldFile), typeof(FilePicker), propertyChanged: File_Changed);

        /// <summary>
        /// Read-only and computed: with no file it shows a string from StringLocator, otherwise
        /// File.Name; File_Changed and EditEntry_Unfocused raise its change notification because
        /// nothing else would.
        /// </summary>
        public String Text
        {
            get
            {
                if (File == null)
                {
                    return StringLocator.Current.T("Andere.Mobile.FilePicker.Auswählen");
                }
                else
                {
                    return File.Name;
                }
            }
        }

        /// <summary>
        /// Holds the file name while it is being edited: Edit_Clicked fills it from File.Name,
        /// Clear_Clicked can cut it down to the extension, and EditEntry_Unfocused writes it back
        /// into File.Name.
        /// </summary>
        public String EditableText
        {
            get => (string)GetValue(EditableTextProperty);
            set { SetValue(EditableTextProperty, value); }
        }
        public static readonly BindableProperty EditableTextProperty =
            BindableProperty.Create("EditableText", typeof(string), typeof(FilePicker));

        /// <summary>
        /// Records whether the window's soft-input mode was already something other than Pan when
        /// edit mode began; true means leaving edit mode must not switch the window to Pan.
        /// </summary>
        private bool softInputModeAdjustResizeBefore = false;

        /// <summary>
        /// Runs before EditMode changes. Entering edit mode from Pan switches the window to Resize,
        /// so the edit entry is not covered by the keyboard, and remembers that Pan must be
        /// restored. Any other starting mode is left alone and flagged so that leaving edit mode
        /// changes nothing.
        /// </summary>
        private static void EditMode_PropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is FilePicker filePicker)
            {
                if (newValue is bool isEditMode)
                {
                    if (isEditMode)
                    {
                        if (App.Current.On<Android>().GetWindowSoftInputModeAdjust() == WindowSoftInputModeAdjust.Pan)
                        {
                            App.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
                            filePicker.softInputModeAdjustResizeBefore = false;
                        }
                        else
                        {
                            filePicker.softInputModeAdjustResizeBefore = true;
                        }
                    }
                    else
                    {
                        if (!filePicker.softInputModeAdjustResizeBefore)
                        {
                            App.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Entering edit mode is refused without storing anything when no file is attached, or when
        /// a soft keyboard is already shown (checked only if an IKeyboardState service is
        /// registered). Leaving edit mode is always stored. After a successful switch to true the
        /// edit entry gets focus, which starts EditEntry_Focused.
        /// </summary>
        public bool EditMode
        {
            get => (bool)GetValue(EditModeProperty);
            set
            {
                IKeyboardState ks = DependencyService.Get<IKeyboardState>();
                if (value == true)
                {
                    if (File == null)
                    {
                        return;
                    }

                    if ((ks != null) && (ks.IsSoftKeyboardShow()))
                        return;
                }

                SetValue(EditModeProperty, value);

                if (value)
                {
                    EditEntry.Focus();
                }
            }
        }
        /// <summary>
        /// The propertyChanging callback runs before the new value is stored, so the soft-input
        /// mode is switched before the focus call in the setter brings up the keyboard.
        /// </summary>
        public static readonly BindableProperty EditModeProperty =
            BindableProperty.Create("EditMode", typeof(bool), typeof(FilePicker), false, propertyChanging: EditMode_PropertyChanging);

        public String Placeholder
        {
            get => (String)GetValue(PlaceholderProperty);
            set { SetValue(PlaceholderProperty, value); }
        }
        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create("Placeholder", typeof(String), typeof(FilePicker));

        public Color PlaceholderColor
        {
            get => (Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }

        public static readonly BindableProperty PlaceholderColorProperty =
            BindableProperty.Create("PlaceholderColor", typeof(Color), typeof(FilePicker));



        #endregion

        /// <summary>
        /// Loads a value without validation feedback: anything that is not a DataFieldFile becomes
        /// null, and the File_Changed this triggers clears the errors and warnings without checking
        /// the required rule or raising Validating.
        /// </summary>
        public void SetValue(object value)
        {
            suspendValidate = true;
            File = value as DataFieldFile;
            suspendValidate = false;
        }

        public bool CameraAllowed
        {
            get => (bool)GetValue(CameraAllowedProperty);
            set => SetValue(CameraAllowedProperty, value);
        }

        public static readonly BindableProperty CameraAllowedProperty =
            BindableProperty.Create("CameraAllowed", typeof(bool), typeof(FilePicker), false);

        /// <summary>
        /// Errors and warnings are cleared first, so even a suspended call removes old messages. A
        /// required, visible control with no file gets one error and returns without raising
        /// Validating; in every other case Validating is raised with Value, unless invokeEvent is
        /// false. A hidden required control therefore always passes.
        /// </summary>
        public void Validate(bool invokeEvent = true)
        {
            ValidationErrors = null;
            ValidationWarnings = null;
            if (suspendValidate)
                return;

            if (Required && Visible && Value == null && File == null)
            {
                ValidationErrors = new List<String>() { StringLocator.Current.T("Andere.Validierung.AngabeErforderlich") };
                return;
            }

            if (invokeEvent)
            {
                Validating?.Invoke(this, Value);
            }
        }
        public event Validating_EventHandler Validating;

        /// <summary>
        /// Builds a one-page A4 PDF with zero margins around a single image. The page is turned to
        /// landscape when the image is wider than it is tall, so a wide image gets the long side of
        /// the page.
        /// </summary>
        byte[] ImageToPDF(byte[] imageStream)
        {
            PdfBitmap pdfImage = new PdfBitmap(new MemoryStream(imageStream));
            PdfDocument document = new PdfDocument();
            document.PageSettings.SetMargins(0);
            document.PageSettings.Size = PdfPageSize.A4;
            // A square image keeps the portrait page, because only a strictly greater width
            // switches orientation.
            if (pdfImage.Width > pdfImage.Height)
            {
                document.PageSettings.Orientation = PdfPageOrientation.Landscape;
            }
            PdfPage page = document.Pages.Add();
            PdfGraphics graphics = page.Graphics;
            float imageHeight = page.GetClientSize().Height;

            float imageWidth = page.GetClientSize().Width;

            float actual_Height = pdfImage.Height;
            float actual_Width = pdfImage.Width;

            float currentX = 0;
            float currentY = 0;

            // When the image fits on the page, it is drawn at its own size and centred; otherwise
            // it is scaled down, keeping its aspect ratio, until both dimensions fit, and centred.
            if (actual_Width <= imageWidth && actual_Height <= imageHeight)
            {
                currentY = (imageHeight - actual_Height) / 2;
                currentX = (imageWidth - actual_Width) / 2;

            }
            else
            {
                // Scaling by the smaller ratio makes both sides fit: for a 600x400 client area and
                // a 1200x600 image the scale is min(0.5, 0.667) = 0.5, so the image is drawn at
                // 600x300 at (0, 50).
                float scale = Math.Min(imageWidth / actual_Width, imageHeight / actual_Height);
                actual_Width = actual_Width * scale;
                actual_Height = actual_Height * scale;
                currentX += (imageWidth - actual_Width) / 2;
                currentY += (imageHeight - actual_Height) / 2;
            }

            graphics.DrawImage(pdfImage, currentX, currentY, actual_Width, actual_Height);

            // The document is saved into memory and then closed, and the bytes come from the
            // stream, so nothing is written to disk.
            MemoryStream newstream = new MemoryStream();
            document.Save(newstream);
            document.Close(true);

            // Reset stream position because internal read so position is at end of data
            newstream.Position = 0;

            return newstream.ToArray();
        }

        /// <summary>
        /// In edit mode the button does not remove the file: it cuts the edited name down to its
        /// extension and puts the cursor at the start, so "report.pdf" becomes ".pdf" and the user
        /// types a new base name before it. Outside edit mode the file is announced to
        /// RemoveFile_Click listeners, then cleared and validated.
        /// </summary>
        void Clear_Clicked(object sender, System.EventArgs e)
        {
            if (EditMode)
            {
                EditableText = Path.GetExtension(EditableText);

                EditEntry.CursorPosition = 0;
                EditEntry.SelectionLength = 0;
                return;
            }
            RemoveFile_Click?.Invoke(this, File);
            File = null;
            Validate();
        }

        /// <summary>
        /// Storage read permission is checked and requested only if it is not already granted; when
        /// it is still not granted nothing further happens. With permission, a popup offers a
        /// document option and an image option, each opening a picker whose callback checks the
        /// chosen path before assigning File.
        /// </summary>
        async void Attachment_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Errors thrown while checking permissions or building the popup end in the catch
                // below and go to Crashes.TrackError instead of reaching the caller of this async
                // void handler.
                PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageRead>();
                }
                if (status == PermissionStatus.Granted)
                {
                    FileData file = null;
                    ObservableCollection<Tools.ActionPopupItem> options = new ObservableCollection<Tools.ActionPopupItem>();
                    options.Add(new Tools.ActionPopupItem(
                        StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.File"),
                        async () =>
                        {
                            // Android offers pdf, docx and xlsx; other platforms get the
                            // extensions derived from allowedFileTypesiOS.
                            new MaterialFilePickerDialog(allowedExtensions: Device.RuntimePlatform == Device.Android ? "pdf|docx|xlsx".Split('|') : allowedFileTypesiOS.Split('|').Select(e => e.Substring(e.LastIndexOf('.') + 1)).ToArray())
                                .Show((path) =>
                                {
                                    // A null path means the picker closed without a choice, so
                                    // File is left as it was.
                                    if (path == null)
                                    {
                                        return;
                                    }

                                    if (!System.IO.File.Exists(path))
                                    {
                                        // The alert is started without awaiting it, and the
                                        // callback returns at once, so File keeps its previous
                                        // value.
                                        MaterialDialog.Instance.AlertAsync(title: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileNotExisting.Titel"),
                                            message: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileNotExisting"),
                                            acceptButtonText: StringLocator.Current.T("Andere.CommunicationConsole.OK"),
                                            acceptColor: Design.ColorButtonPrimaryBackground.ToHex());
                                        return;
                                    }

                                    FileInfo fileInfo = new FileInfo(path);
                                    if (fileInfo.Length == 0)
                                    {
                                        MaterialDialog.Instance.AlertAsync(title: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileEmpty.Titel"),
                                            message: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileEmpty"),
                                            acceptButtonText: StringLocator.Current.T("Andere.CommunicationConsole.OK"),
                                            acceptColor: Design.ColorButtonPrimaryBackground.ToHex());
                                        return;
                                    }

                                    // The limit is 20 * 1024 * 1024 = 20,971,520 bytes; a file of
                                    // exactly that size is accepted. The limit also keeps the int
                                    // cast of the stream length below in range.
                                    if (fileInfo.Length > 20 * 1024 * 1024)
                                    {
                                        MaterialDialog.Instance.AlertAsync(title: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileTooBig.Titel"),
                                            message: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileTooBig"),
                                            acceptButtonText: StringLocator.Current.T("Andere.CommunicationConsole.OK"),
                                            acceptColor: Design.ColorButtonPrimaryBackground.ToHex());
                                        return;
                                    }

                                    // The display name is the part of the path after the last '/';
                                    // a path without '/' is used whole.
                                    string[] name = path.Split('/');
                                    file = new FileData(path: path, name: name[name.Length - 1]);
                                    if (file != null)
                                    {
                                        // Images go through ImageToPDF and get a ".pdf" name;
                                        // every other type is stored as it is.
                                        if (file.ContentType == null || !file.ContentType.StartsWith("image/"))
                                        {
                                            // The raw bytes are stored unchanged, with Length
                                            // taken from the FileData stream and Name from
                                            // FileData's own file name rather than from the path
                                            // segment.
                                            File = new DataFieldFile
                                            {
                                                Content = file.DataArray,
                                                Length = (int)file.DataStream.Length,
                                                Name = file.FileName
                                            };
                                        }
                                        else
                                        {
                                            // Converted images are stored as PDF bytes with the
                                            // extension replaced, so "photo.jpg" becomes
                                            // "photo.pdf"; Length is then the size of the PDF, not
                                            // of the image.
                                            byte[] pdfbytes = ImageToPDF(file.DataArray);
                                            File = new DataFieldFile
                                            {
                                                Content = pdfbytes,
                                                Length = pdfbytes.Length,
                                                Name = file.FileName.Replace(Path.GetExtension(file.FileName), ".pdf")
                                            };
                                        }
                                        Validate();
                                    }

                                });
                        },
                        true
                    )
                    );
                    options.Add(new Tools.ActionPopupItem(
                        StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.Image"),
                        async () =>
                        {
                            // Both platforms get the same jpg, jpeg and png list in this option.
                            new MaterialFilePickerDialog(allowedExtensions: Device.RuntimePlatform == Device.Android ? "jpg|jpeg|png".Split('|') : "jpg|jpeg|png".Split('|'))
                            .Show((path) =>
                            {
                                // The image option checks the path, empty file and 20 MiB size
                                // limit in the same order and with the same alerts as the document
                                // option.
                                if (path == null)
                                {
                                    return;
                                }

                                if (!System.IO.File.Exists(path))
                                {
                                    MaterialDialog.Instance.AlertAsync(title: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileNotExisting.Titel"),
                                        message: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileNotExisting"),
                                        acceptButtonText: StringLocator.Current.T("Andere.CommunicationConsole.OK"),
                                        acceptColor: Design.ColorButtonPrimaryBackground.ToHex());
                                    return;
                                }

                                FileInfo fileInfo = new FileInfo(path);
                                if (fileInfo.Length == 0)
                                {
                                    MaterialDialog.Instance.AlertAsync(title: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileEmpty.Titel"),
                                        message: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileEmpty"),
                                        acceptButtonText: StringLocator.Current.T("Andere.CommunicationConsole.OK"),
                                        acceptColor: Design.ColorButtonPrimaryBackground.ToHex());
                                    return;
                                }

                                if (fileInfo.Length > 20 * 1024 * 1024)
                                {
                                    MaterialDialog.Instance.AlertAsync(title: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileTooBig.Titel"),
                                        message: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.ErrorFileTooBig"),
                                        acceptButtonText: StringLocator.Current.T("Andere.CommunicationConsole.OK"),
                                        acceptColor: Design.ColorButtonPrimaryBackground.ToHex());
                                    return;
                                }

                                string[] name = path.Split('/');
                                file = new FileData(path: path, name: name[name.Length - 1]);
                                if (file != null)
                                {
                                    // Here the rule is reversed from the document option: only
                                    // content typed as application/pdf is stored as picked, and
                                    // every other type, including a null content type, goes
                                    // through ImageToPDF and gets a ".pdf" name.
                                    if (file.ContentType == "application/pdf")
                                    {
                                        File = new DataFieldFile
                                        {
                                            Content = file.DataArray,
                                            Length = (int)file.DataStream.Length,
                                            Name = file.FileName
                                        };
                                    }
                                    else
                                    {
                                        byte[] pdfbytes = ImageToPDF(file.DataArray);
                                        File = new DataFieldFile
                                        {
                                            Content = pdfbytes,
                                            Length = pdfbytes.Length,
                                            Name = file.FileName.Replace(Path.GetExtension(file.FileName), ".pdf")
                                        };
                                    }
                                    Validate();
                                }

                            });
                        },
                        true
                    )
                    );

                    // The popup only lists the two options; the file is chosen and stored later
                    // inside the chosen item's picker callback.
                    Tools.Popup.ShowAction(title: StringLocator.Current.T("Andere.Mobile.FilePicker.FileOrPDF.Titel"), items: options);
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Takes a photo through Tools.FileManager and attaches it only if both a non-empty name
        /// and non-empty bytes come back; any other result leaves File unchanged. Validate runs in
        /// either case, and IsBusy covers the whole operation.
        /// </summary>
        async void Camera_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                IsBusy = true;

                var tuple = await Tools.FileManager.TakePhoto(true);

                if (tuple != null)
                {
                    // Both the name and the byte array are checked, so a capture that returns a
                    // name but no image data does not replace the current file.
                    if ((!string.IsNullOrEmpty(tuple?.Item1)) && (tuple?.Item2 != null) && (tuple?.Item2.Length != 0))
                    {
                        File = new DataFieldFile
                        {
                            Content = tuple.Item2,
                            Length = tuple.Item2.Length,
                            Name = tuple.Item1
                        };
                    }
                }

                Validate();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                IsBusy = false;
            }
            return;
        }

        /// <summary>
        /// Opens the attachment. Bytes already held in memory are opened directly; otherwise the
        /// content is downloaded, but only when WizardId and File.StorageFileId both have values.
        /// With neither local bytes nor both ids, the tap does nothing.
        /// </summary>
        async void File_Clicked(object sender, EventArgs e)
        {
            if ((File?.Content != null) && (File.Content.Length > 0))
            {
                UserDialogs.Instance.ShowLoading(StringLocator.Current.T("Andere.Mobile.Dialog.Warten"), MaskType.Clear);
                await Tools.FileManager.OpenFile(File.Content, File.Name);
                UserDialogs.Instance.HideLoading();
            }
            else
            {
                if ((WizardId.HasValue) && (File != null))
                {
                    if (File.StorageFileId.HasValue)
                    {
                        UserDialogs.Instance.ShowLoading(StringLocator.Current.T("Andere.Mobile.Dialog.Warten"), MaskType.Clear);
                        try
                        {
                            // The downloaded contents are passed straight to the viewer and are
                            // not written back into File, so each later tap downloads them again.
                            NorbeRio.FileContent content = await Web.WebClient.Current.BusinessCaseService.GetFormFile(WizardId.Value, File.StorageFileId.Value);

                            await Tools.FileManager.OpenFile(content.Contents, File.Name);
                        }
                        catch (Exception ex)
                        {
                            // A failed download or open is only reported to crash tracking, with
                            // no message to the user; the finally block still hides the loading
                            // overlay.
                            Crashes.TrackError(ex);
                        }
                        finally
                        {
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows HelpText in a small popup anchored to the tapped view; with no help text the tap
        /// is ignored.
        /// </summary>
        void Info_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(HelpText))
            {
                return;
            }

            ContentView contentView = new ContentView
            {
                Padding = 4,
                Content = new Label
                {
                    Text = HelpText,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex(Constants.Current.TextColorDark),
                    FontSize = Constants.Current.FontSize_Normal
                }
            };
            // When the sender is not a View, the anchor passed is null.
            Tools.Popup.ShowPopup(contentView, sender as View);
        }

        /// <summary>
        /// Starts renaming only when the attached file has a non-empty name. EditableText is filled
        /// before EditMode is set, so that the focus handler can already find the extension. If the
        /// EditMode setter refuses because a keyboard is open, EditableText still holds the copied
        /// name.
        /// </summary>
        void Edit_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(File?.Name))
            {
                return;
            }
            EditableText = File.Name;
            EditMode = true;
        }

        /// <summary>
        /// Places the cursor just before the extension with nothing selected: for "report.pdf" the
        /// extension ".pdf" has length 4, so the cursor goes to 10 - 4 = 6, right after "report".
        /// </summary>
        void EditEntry_Focused(object sender, FocusEventArgs e)
        {
            int extlen = Path.GetExtension(EditableText).Length;
            EditEntry.CursorPosition = EditableText.Length - extlen;
            EditEntry.SelectionLength = 0;
        }

        /// <summary>
        /// Leaving the entry ends edit mode first, which restores the soft-input mode. An empty
        /// text leaves the name unchanged. A text whose extension matches the current one, ignoring
        /// case, is taken as it is ("b.PDF" for "a.pdf"). Any other text gets the old extension
        /// appended, so "b" becomes "b.pdf" and "b.docx" becomes "b.docx.pdf".
        /// </summary>
        void EditEntry_Unfocused(object sender, FocusEventArgs e)
        {
            EditMode = false;
            if (!string.IsNullOrEmpty(EditableText))
            {
                string fileExtension = Path.GetExtension(File.Name);
                if (fileExtension.Equals(Path.GetExtension(EditableText), StringComparison.OrdinalIgnoreCase))
                {
                    File.Name = EditableText;
                }
                else
                {
                    File.Name = EditableText + fileExtension;
                }
                // File.Name is changed on the same DataFieldFile object, so File_Changed does not
                // run and Text must be refreshed here.
                OnPropertyChanged(nameof(Text));
            }
        }
    }
}
