// Stand-in for Syncfusion.SfPdfViewer.XForms.SfPdfViewer: a view that keeps the PDF stream and
// the settings it is given. It draws no page; what a person would read on the pages is its
// Content, a label with the document's text, which the device stand-in's text screen shows. A
// print request is shown there too, a search keeps its text.
using System.IO;
using DeviceStandIn;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : View
    {
        public static readonly BindableProperty InputFileStreamProperty =
            BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SfPdfViewer)bindable).Load((Stream)newValue));

        readonly Label pages = new Label();

        public SfPdfViewer()
        {
            pages.Parent = this;
        }

        /// <summary>Stand-in only: the text of the open document's pages, line by line.</summary>
        public View Content => pages;

        void Load(Stream pdf)
        {
            pages.Text = pdf == null ? null : PdfText.Read(pdf);
        }

        public Stream InputFileStream
        {
            get => (Stream)GetValue(InputFileStreamProperty);
            set => SetValue(InputFileStreamProperty, value);
        }

        public bool IsToolbarVisible { get; set; }
        public PageViewMode ViewMode { get; set; }
        public PageViewMode PageViewMode { get; set; }
        public Thickness Padding { get; set; }
        public TextSelectionSettings TextSelectionSettings { get; } = new TextSelectionSettings();

        public string SearchedText { get; private set; }

        public void Print() => DeviceConsole.Print("(prints the open PDF document)");

        public void Unload()
        {
        }

        public void SearchText(string text) => SearchedText = text;

        public void CancelSearch() => SearchedText = null;

        public void SearchNext()
        {
        }

        public void SearchPrevious()
        {
        }
    }

    public enum PageViewMode { Continuous }

    public class TextSelectionSettings
    {
        public TextSelectionMenuOptions MenuOptions { get; } = new TextSelectionMenuOptions();
    }

    public class TextSelectionMenuOptions
    {
        public TextSelectionMenuItem Copy { get; } = new TextSelectionMenuItem();
        public TextSelectionMenuItem Highlight { get; } = new TextSelectionMenuItem();
        public TextSelectionMenuItem Strikethrough { get; } = new TextSelectionMenuItem();
        public TextSelectionMenuItem Underline { get; } = new TextSelectionMenuItem();
    }

    public class TextSelectionMenuItem
    {
        public string Text { get; set; }
        public bool IsVisible { get; set; } = true;
    }
}
