/*
 * Wraps a Syncfusion PDF viewer in a Xamarin.Forms view that has save, print, close and
 * text-search actions. The document comes in through the InputFileStream bindable property. Save
 * copies that stream's bytes to Tools.FileManager.OpenFile, and Close unloads the viewer, disposes
 * the stream and dismisses the popup. The stream should not be used after Close. Typing in the
 * search box is debounced before the viewer searches or cancels its search, and the up and down
 * buttons move between matches.
 */
using WelsaNia.Extensions;
using WelsaNia.Locales;
using WelsaNia.Tools;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewer : ContentView
    {
        /// <summary>
        /// Exposes the inner Viewer so that code outside this view can call the Syncfusion control
        /// directly.
        /// </summary>
        public Syncfusion.SfPdfViewer.XForms.SfPdfViewer PdfViewerControl
        {
            get
            {
                return Viewer;
            }
        }

        public static readonly BindableProperty InputFileStreamProperty =
            BindableProperty.Create("InputFileStream", typeof(Stream), typeof(PdfViewer), null, BindingMode.TwoWay);

        public Stream InputFileStream
        {
            get { return (Stream)GetValue(InputFileStreamProperty); }
            set { SetValue(InputFileStreamProperty, value); }
        }

        /// <summary>
        /// The default "PDF" is not empty, so Save only falls back to a temporary file name when
        /// FileName is set to null or an empty string.
        /// </summary>
        public static readonly BindableProperty FileNameProperty =
            BindableProperty.Create("FileName", typeof(string), typeof(PdfViewer), "PDF", BindingMode.TwoWay);

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        /// <summary>
        /// CanPrint, CanSave and IsSearchActive are all two-way bindable flags. They default to
        /// true, true and false.
        /// </summary>
        public static readonly BindableProperty CanPrintProperty =
            BindableProperty.Create("CanPrint", typeof(bool), typeof(PdfViewer), true, BindingMode.TwoWay);

        public bool CanPrint
        {
            get { return (bool)GetValue(CanPrintProperty); }
            set { SetValue(CanPrintProperty, value); }
        }

        public static readonly BindableProperty CanSaveProperty =
            BindableProperty.Create("CanSave", typeof(bool), typeof(PdfViewer), true, BindingMode.TwoWay);

        public bool CanSave
        {
            get { return (bool)GetValue(CanSaveProperty); }
            set { SetValue(CanSaveProperty, value); }
        }

        public static readonly BindableProperty IsSearchActiveProperty =
            BindableProperty.Create("IsSearchActive", typeof(bool), typeof(PdfViewer), false, BindingMode.TwoWay);

        public bool IsSearchActive
        {
            get { return (bool)GetValue(IsSearchActiveProperty); }
            set { SetValue(IsSearchActiveProperty, value); }
        }

        public PdfViewer()
        {
            InitializeComponent();

            // Replaces the copy menu label with a localized text and hides the highlight,
            // strikethrough and underline options, so only copying is offered on selected text.
            Viewer.TextSelectionSettings.MenuOptions.Copy.Text = StringLocator.Current.T("Andere.Mobile.PdfViewer.Kopieren", "Text Kopieren");
            Viewer.TextSelectionSettings.MenuOptions.Highlight.IsVisible = false;
            Viewer.TextSelectionSettings.MenuOptions.Strikethrough.IsVisible = false;
            Viewer.TextSelectionSettings.MenuOptions.Underline.IsVisible = false;
        }

        private void Save_Clicked(object sender, EventArgs e)
        {
            Save();
        }

        private void Print_Clicked(object sender, EventArgs e)
        {
            Print();
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Is async void, so callers can't await it. Any exception, including a null
        /// InputFileStream, is caught below, shown as a warning toast for 3 seconds and reported to
        /// App Center.
        /// </summary>
        public async void Save()
        {
            try
            {
                var oldPosition = InputFileStream.Position;
                if (InputFileStream.CanSeek)
                {
                    // Rewinds to the start so the full document is passed on. The position read
                    // above is restored after the await, so the viewer's place in the stream is
                    // kept.
                    InputFileStream.Position = 0;
                }

                // The fallback name is the file name part of a fresh temporary path with ".pdf"
                // appended.
                await Tools.FileManager.OpenFile(InputFileStream.ToArray(), string.IsNullOrEmpty(FileName) ? Path.GetFileName(Path.GetTempFileName() + ".pdf") : FileName, true);

                if (InputFileStream.CanSeek)
                {
                    InputFileStream.Position = oldPosition;
                }
            }
            catch (Exception e)
            {
                ToastNotification.ShowToast(StringLocator.Current.T("Andere.Meldung.Unerwarteter_Fehler", null), Tools.ToastNotificationType.Warning, 3);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        public void Print()
        {
            Viewer.Print();
        }

        private void Search_Clicked(object sender, EventArgs e)
        {
            IsSearchActive = !IsSearchActive;
        }

        /// <summary>
        /// Assumes Content is an SfPopupLayout. It opens the popup at the bottom right of the
        /// button's parent, with the offsets double.NaN and 4 passed unchanged.
        /// </summary>
        private void Options_Clicked(object sender, System.EventArgs e)
        {
            (this.Content as Syncfusion.XForms.PopupLayout.SfPopupLayout).ShowRelativeToView((sender as View).Parent as View, Syncfusion.XForms.PopupLayout.RelativePosition.AlignBottomRight, double.NaN, 4);
        }

        public void Close()
        {
            // Unloads the viewer before the stream is disposed, so the viewer lets go of the
            // document first.
            Viewer.Unload();
            if (this.InputFileStream != null)
            {
                this.InputFileStream.Dispose();
            }

            Popup.Dismiss();
        }

        private void Search_TextChanged(object sender, EventArgs e)
        {
            // The text is captured now so it can be compared after the delay.
            string sText = (sender as Views.Controls.EditorControls.TextBox).Text;

            // Debounces input. For example, typing "a" and then "ab" within 300 ms makes the first
            // run see "ab" instead of its captured "a", so it does nothing, and only the second
            // run searches.
            Task.Factory.StartNew(async () =>
            {
                await Task.Delay((int)300);

                if (sText == (sender as Views.Controls.EditorControls.TextBox).Text)
                {
                    // The viewer is only touched on the main thread. Empty text clears the current
                    // search instead of searching for nothing.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (string.IsNullOrEmpty(sText))
                        {
                            this.Viewer.CancelSearch();
                        }
                        else
                        {
                            this.Viewer.SearchText(sText);
                        }
                    });
                }
            });
        }

        private void Up_Clicked(object sender, EventArgs e)
        {
            this.Viewer.SearchPrevious();
        }

        private void Down_Clicked(object sender, EventArgs e)
        {
            this.Viewer.SearchNext();
        }
    }
}
