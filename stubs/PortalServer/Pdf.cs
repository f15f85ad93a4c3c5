// Stand-in for the portal server: builds the PDF documents it hands out (reports, seeded files, receipts).
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Pdf;

namespace PortalServer
{
    public static class Pdf
    {
        /// <summary>A page (or more) with a title and one "label: value" line per entry.</summary>
        public static byte[] Build(string title, IEnumerable<(string Label, string Value)> lines)
        {
            GlobalFontSettings.FontResolver ??= new FontResolver();

            var document = new PdfDocument();
            document.Info.Title = title;
            var titleFont = new XFont("DejaVu Sans", 16, XFontStyle.Bold);
            var font = new XFont("DejaVu Sans", 10, XFontStyle.Regular);

            XGraphics gfx = null;
            double y = 0;
            void NewPage()
            {
                gfx?.Dispose();
                gfx = XGraphics.FromPdfPage(document.AddPage());
                y = 60;
            }

            NewPage();
            gfx.DrawString(title ?? "", titleFont, XBrushes.Black, new XPoint(50, y));
            y += 30;
            foreach (var (label, value) in lines)
            {
                if (y > 800)
                    NewPage();
                var text = string.IsNullOrEmpty(label) ? value ?? "" : $"{label}: {value}";
                gfx.DrawString(text, font, XBrushes.Black, new XPoint(50, y));
                y += 15;
            }
            gfx.Dispose();

            using var stream = new MemoryStream();
            document.Save(stream, false);
            return stream.ToArray();
        }

        /// <summary>Serves DejaVu Sans from the machine's fonts for every family asked for.</summary>
        private class FontResolver : IFontResolver
        {
            private const string Dir = "/usr/share/fonts/truetype/dejavu/";

            public string DefaultFontName => "DejaVu Sans";

            public byte[] GetFont(string faceName) => File.ReadAllBytes(Dir + faceName);

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) =>
                new FontResolverInfo(isBold ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf");
        }
    }
}
