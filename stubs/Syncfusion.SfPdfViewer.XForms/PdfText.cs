// Part of the PDF viewer stand-in: reads the text a PDF's pages show, one line per text block,
// through each font's ToUnicode map (as PdfSharpCore and most writers embed it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
using PdfSharpCore.Pdf.IO;

namespace Syncfusion.SfPdfViewer.XForms
{
    static class PdfText
    {
        /// <summary>The pages' text; the stream is read from its start and left where it was.</summary>
        public static string Read(Stream pdf)
        {
            long start = pdf.CanSeek ? pdf.Position : 0;
            var copy = new MemoryStream();
            if (pdf.CanSeek)
                pdf.Position = 0;
            pdf.CopyTo(copy);
            if (pdf.CanSeek)
                pdf.Position = start;
            copy.Position = 0;
            try
            {
                using (var document = PdfReader.Open(copy, PdfDocumentOpenMode.ReadOnly))
                    return string.Join("\n", document.Pages.Cast<PdfPage>().SelectMany(Lines));
            }
            catch (Exception e)
            {
                return "(the document cannot be read: " + e.Message + ")";
            }
        }

        static IEnumerable<string> Lines(PdfPage page)
        {
            var fonts = page.Resources.Elements.GetDictionary("/Font");
            var lines = new List<string>();
            var line = new StringBuilder();
            Dictionary<int, string> map = null;
            int width = 1;

            void Flush()
            {
                if (line.Length > 0)
                    lines.Add(line.ToString());
                line.Clear();
            }

            void Show(CObject operand)
            {
                if (operand is CString text)
                {
                    var raw = text.Value;
                    for (int i = 0; i + width <= raw.Length; i += width)
                    {
                        int code = width == 2 ? raw[i] << 8 | raw[i + 1] : raw[i];
                        line.Append(map != null && map.TryGetValue(code, out var unicode) ? unicode : ((char)code).ToString());
                    }
                }
                else if (operand is CArray array)
                    foreach (var item in array)
                        Show(item);
            }

            foreach (var op in ContentReader.ReadContent(page).OfType<COperator>())
            {
                switch (op.OpCode.Name)
                {
                    case "BT":
                    case "T*":
                    case "Td":
                    case "TD":
                    case "Tm":
                        Flush();
                        break;
                    case "'":
                    case "\"":
                        Flush();
                        Show(op.Operands[op.Operands.Count - 1]);
                        break;
                    case "Tf":
                        var font = fonts?.Elements.GetDictionary(((CName)op.Operands[0]).Name);
                        map = ToUnicode(font?.Elements.GetDictionary("/ToUnicode")?.Stream?.UnfilteredValue);
                        width = font?.Elements.GetName("/Subtype") == "/Type0" ? 2 : 1;
                        break;
                    case "Tj":
                    case "TJ":
                        Show(op.Operands[0]);
                        break;
                }
            }
            Flush();
            return lines;
        }

        // A ToUnicode CMap's bfchar and bfrange entries: character code → text.
        static Dictionary<int, string> ToUnicode(byte[] cmap)
        {
            if (cmap == null)
                return null;
            var map = new Dictionary<int, string>();
            var text = Encoding.ASCII.GetString(cmap);
            foreach (Match block in Regex.Matches(text, @"beginbfchar(.*?)endbfchar", RegexOptions.Singleline))
                foreach (Match entry in Regex.Matches(block.Groups[1].Value, @"<(\w+)>\s*<(\w+)>"))
                    map[Hex(entry.Groups[1].Value)] = Utf16(entry.Groups[2].Value);
            foreach (Match block in Regex.Matches(text, @"beginbfrange(.*?)endbfrange", RegexOptions.Singleline))
                foreach (Match entry in Regex.Matches(block.Groups[1].Value, @"<(\w+)>\s*<(\w+)>\s*<(\w+)>"))
                {
                    int low = Hex(entry.Groups[1].Value), high = Hex(entry.Groups[2].Value), first = Hex(entry.Groups[3].Value);
                    for (int code = low; code <= high; code++)
                        map[code] = ((char)(first + code - low)).ToString();
                }
            return map;
        }

        static int Hex(string hex) => Convert.ToInt32(hex, 16);

        static string Utf16(string hex)
        {
            var text = new StringBuilder();
            for (int i = 0; i + 4 <= hex.Length; i += 4)
                text.Append((char)Hex(hex.Substring(i, 4)));
            return text.ToString();
        }
    }
}
