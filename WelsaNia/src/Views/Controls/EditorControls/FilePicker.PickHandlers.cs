/*
 * Provides a form editor control for choosing one file, either from the device's file picker or
 * from the camera, and exposing it as the two-way bindable File property alongside caption,
 * validation and styling properties. Both button handlers share one flow: they set IsBusy, await
 * FileManager for a (name, bytes) tuple, wrap an acceptable result in a new DataFieldFile, then
 * call Validate(true) and clear IsBusy. A rejected or empty result leaves File as it was, but
 * validation still runs. Validation warnings are shown through a static item template that renders
 * each message as a bulleted label.
 */
using NorbeRio;
using WelsaNia.Controls;
using WelsaNia.Views.Controls.BaseControls;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelsaNia.Tools;

namespace WelsaNia.Views.Controls.EditorControls
{
    /// <summary>
    /// Ein FilePicker
    /// </summary>
    public partial class FilePicker : StackLayout, IEditorControl
    {
        #region Eigenschaften
        public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(FilePicker));
        public static readonly BindableProperty VisibleProperty = BindableProperty.Create(nameof(Visible), typeof(bool), typeof(FilePicker), true, propertyChanged: Visible_Changed);
        public static readonly BindableProperty EnabledProperty = BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(FilePicker), true);
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(FilePicker), false);
        public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(nameof(ReadOnly), typeof(bool), typeof(FilePicker), false);
        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(nameof(Caption), typeof(string), typeof(FilePicker));
        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(nameof(HelpText), typeof(string), typeof(FilePicker));
        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(nameof(Required), typeof(bool), typeof(FilePicker), false);
        public static readonly BindableProperty ShowFileImageProperty = BindableProperty.Create(nameof(ShowFileImage), typeof(bool), typeof(FilePicker), false);
        public static readonly BindableProperty ValidationErrorsProperty = BindableProperty.Create(nameof(ValidationErrors), typeof(IEnumerable<string>), typeof(FilePicker));
        public static readonly BindableProperty ValidationWarningsProperty = BindableProperty.Create(nameof(ValidationWarnings), typeof(IEnumerable<string>), typeof(FilePicker));
        public static readonly BindableProperty ControlColorProperty = BindableProperty.Create(nameof(ControlColor), typeof(Color), typeof(FilePicker), Color.Transparent);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(FilePicker), Color.Transparent);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(FilePicker), default(Color));
        public static readonly BindableProperty DisabledBackgroundColorProperty = BindableProperty.Create(nameof(DisabledBackgroundColor), typeof(Color), typeof(FilePicker), Color.FromHex("#f4f4f4"));
        public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create(nameof(CaptionColor), typeof(Color), typeof(FilePicker), default(Color));
        public static readonly BindableProperty CaptionAlignmentProperty = BindableProperty.Create(nameof(CaptionAlignment), typeof(TextAlignment), typeof(FilePicker), TextAlignment.Start, propertyChanged: CaptionAlignment_PropertyChanged);
        public static readonly BindableProperty CaptionFontAttributesProperty = BindableProperty.Create(nameof(CaptionFontAttributes), typeof(FontAttributes), typeof(FilePicker), FontAttributes.None);
        /// <summary>
        /// The default caption size is computed once, when the type is first initialised, from the
        /// platform's named Caption size for labels. The property binds two-way by default.
        /// </summary>
        public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(nameof(CaptionFontSize), typeof(double), typeof(FilePicker), Device.GetNamedSize(NamedSize.Caption, typeof(Label)), BindingMode.TwoWay);
        public static readonly BindableProperty WizardIdProperty = BindableProperty.Create(nameof(WizardId), typeof(int?), typeof(FilePicker), null);
        /// <summary>
        /// Two-way by default, so a file picked here is written back to the bound source. Every
        /// assignment of a different value runs File_Changed.
        /// </summary>
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(DataFieldFile), typeof(FilePicker), null, BindingMode.TwoWay, propertyChanged: File_Changed);
        public static readonly BindableProperty EditableTextProperty = BindableProperty.Create(nameof(EditableText), typeof(string), typeof(FilePicker), default, BindingMode.TwoWay);
        /// <summary>
        /// The handler is passed in the propertyChanging slot, with no validator and no
        /// propertyChanged callback. So EditMode_PropertyChanging runs before the new value is
        /// stored.
        /// </summary>
        public static readonly BindableProperty EditModeProperty = BindableProperty.Create(nameof(EditMode), typeof(bool), typeof(FilePicker), default(bool), BindingMode.OneWay, null, null, EditMode_PropertyChanging);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(FilePicker));
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(FilePicker), default(Color));
        public static readonly BindableProperty CameraAllowedProperty = BindableProperty.Create(nameof(CameraAllowed), typeof(bool), typeof(FilePicker), true);
        #endregion

        #region Konstruktoren
        public FilePicker()
        {
            InitializeComponent();

            // Both assignments repeat the registered defaults of false, so they set the same state
            // the properties already report.
            this.EditMode = false;
            this.IsBusy = false;
        }
        #endregion

        #region Methoden
        /// <summary>
        /// IsBusy stays true for the whole await, until the result has been handled and validated.
        /// If the user cancels, FileManager returns null, so File is left unchanged. Validate(true)
        /// and the reset of IsBusy still run.
        /// </summary>
        private async void FilePickerButtonClicked(object sender, EventArgs e)
        {
            this.IsBusy = true;

            var file = await FileManager.PickFile();

            // A result is accepted only if it has a non-empty name and at least one byte. For
            // example, ("a.pdf", 0 bytes) is rejected, and so is ("", 500 bytes).
            if (file != null && !string.IsNullOrEmpty(file.Item1) && file.Item2 != null && file.Item2.Length > 0)
            {
                // A fresh DataFieldFile is assigned rather than the existing one being changed.
                // The new reference counts as a changed value, which fires the change callback and
                // the two-way binding. Length is taken from the array, so 2048 bytes give Length
                // 2048.
                this.File = new DataFieldFile()
                {
                    Content = file.Item2,
                    Length = file.Item2.Length,
                    Name = file.Item1,
                };
            }

            this.Validate(true);
            this.IsBusy = false;
        }

        /// <summary>
        /// Follows the same acceptance and validation steps as the file-picker handler. Only the
        /// source differs: FileManager.PickImage(true, true).
        /// </summary>
        private async void CameraButtonClicked(object sender, EventArgs e)
        {
            this.IsBusy = true;

            var file = await FileManager.PickImage(true, true);

            if (file != null && !string.IsNullOrEmpty(file.Item1) && file.Item2 != null && file.Item2.Length > 0)
            {
                this.File = new DataFieldFile()
                {
                    Content = file.Item2,
                    Length = file.Item2.Length,
                    Name = file.Item1,
                };
            }

            this.Validate(true);
            this.IsBusy = false;
        }

        /// <summary>
        /// Builds one SPMLabel per warning string. The "." binding uses the string item itself, and
        /// the format adds a bullet, so "Too large" becomes "• Too large". The colour comes from
        /// the dynamic WarningColor resource, so it follows later changes to that resource. The
        /// font uses the Micro named size.
        /// </summary>
        private static DataTemplate CreateValidationWarningTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new SPMLabel();
                label.SetBinding(Label.TextProperty, new Binding(".", stringFormat: "• {0}"));
                label.SetDynamicResource(Label.TextColorProperty, "WarningColor");
                label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                return label;
            });
        }
        #endregion
    }
}
