// Stand-in for Syncfusion.Pdf / Syncfusion.Pdf.Graphics as ImageToPDF (Tools/FileManager.cs,
// FilePicker.xaml.cs) uses them: a picture drawn onto a PDF page. The work is done by PdfSharpCore.
using System;
using System.Drawing;
using System.IO;
using Sharp = PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public class PdfBitmap
    {
        internal readonly XImage Image;

        public PdfBitmap(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            var data = bytes.ToArray();
            Image = XImage.FromStream(() => new MemoryStream(data));
        }

        public int Width => Image.PixelWidth;
        public int Height => Image.PixelHeight;
    }

    public class PdfGraphics
    {
        readonly XGraphics graphics;
        readonly float left, top;

        internal PdfGraphics(XGraphics graphics, float left, float top)
        {
            this.graphics = graphics;
            this.left = left;
            this.top = top;
        }

        public void DrawImage(PdfBitmap image, float x, float y, float width, float height)
            => graphics.DrawImage(image.Image, left + x, top + y, width, height);

        internal void Dispose() => graphics.Dispose();
    }

    public static class PdfPageSize
    {
        /// <summary>A4 in points (1/72 inch).</summary>
        public static readonly SizeF A4 = new SizeF(595f, 842f);
    }

    public enum PdfPageOrientation { Portrait, Landscape }
}

namespace Syncfusion.Pdf
{
    using Syncfusion.Pdf.Graphics;

    public class PdfDocument
    {
        readonly Sharp.PdfDocument document = new Sharp.PdfDocument();

        public PdfDocument()
        {
            Pages = new PdfPageCollection(this);
        }

        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();
        public PdfPageCollection Pages { get; }

        internal PdfPage AddPage()
        {
            var size = PageSettings.Size;
            var landscape = PageSettings.Orientation == PdfPageOrientation.Landscape;
            var page = document.AddPage();
            page.Width = XUnit.FromPoint(landscape ? Math.Max(size.Width, size.Height) : Math.Min(size.Width, size.Height));
            page.Height = XUnit.FromPoint(landscape ? Math.Min(size.Width, size.Height) : Math.Max(size.Width, size.Height));
            var result = new PdfPage(page, PageSettings.Margin);
            Pages.List.Add(result);
            return result;
        }

        public void Save(Stream stream)
        {
            foreach (var page in Pages.List)
                page.Finish();
            document.Save(stream, false);
        }

        /// <summary>
        /// The argument is ignored, and the PdfSharpCore document is disposed either way;
        /// Syncfusion releases all of the document's resources only when it is true.
        /// </summary>
        public void Close(bool completely) => document.Dispose();
    }

    public class PdfPageSettings
    {
        internal float Margin;

        public SizeF Size { get; set; } = PdfPageSize.A4;
        public PdfPageOrientation Orientation { get; set; }

        public void SetMargins(float all) => Margin = all;
    }

    public class PdfPageCollection
    {
        readonly PdfDocument document;
        internal readonly System.Collections.Generic.List<PdfPage> List = new System.Collections.Generic.List<PdfPage>();

        internal PdfPageCollection(PdfDocument document) => this.document = document;

        public PdfPage Add() => document.AddPage();
    }

    public class PdfPage
    {
        readonly Sharp.PdfPage page;
        readonly float margin;
        PdfGraphics graphics;

        internal PdfPage(Sharp.PdfPage page, float margin)
        {
            this.page = page;
            this.margin = margin;
        }

        public PdfGraphics Graphics => graphics ?? (graphics = new PdfGraphics(XGraphics.FromPdfPage(page), margin, margin));

        public SizeF GetClientSize() => new SizeF((float)page.Width.Point - 2 * margin, (float)page.Height.Point - 2 * margin);

        internal void Finish()
        {
            graphics?.Dispose();
            graphics = null;
        }
    }
}
