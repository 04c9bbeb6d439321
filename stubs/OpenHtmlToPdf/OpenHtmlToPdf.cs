// Stand-in for the OpenHtmlToPdf library (an HTML-to-PDF renderer): only the members that BelraBex
// calls. It does not lay out HTML; Content() writes a plain PDF of the page size and orientation
// asked for, holding the document's text (tags removed) line by line in Helvetica.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace OpenHtmlToPdf
{
    /// <summary>A length in millimetres.</summary>
    public struct Length
    {
        public double Millimeters;
        public double Points { get { return Millimeters * 72.0 / 25.4; } }
    }

    public static class LengthExtensions
    {
        public static Length Centimeters(this int pValue)
        {
            return new Length { Millimeters = pValue * 10.0 };
        }
    }

    public class PaperSize
    {
        public Length Width;
        public Length Height;

        public PaperSize(Length pWidth, Length pHeight)
        {
            Width = pWidth;
            Height = pHeight;
        }

        public static readonly PaperSize A3 = new PaperSize(new Length { Millimeters = 297 }, new Length { Millimeters = 420 });
    }

    public static class Pdf
    {
        public static PdfDocument From(string pHtml)
        {
            return new PdfDocument(pHtml);
        }
    }

    public static class FluentSettings
    {
        public static PdfDocument OfSize(PdfDocument pDocument, PaperSize pSize)
        {
            pDocument.Size = pSize;
            return pDocument;
        }
    }

    public class PdfDocument
    {
        private readonly string mHtml;

        public PaperSize Size { get; set; }
        public string Title { get; set; }
        public bool Outline { get; set; } = true;
        public Length Margins { get; set; }
        public bool Landscape { get; set; }
        public bool Compressed { get; set; }

        public PdfDocument(string pHtml)
        {
            mHtml = pHtml ?? "";
            Size = PaperSize.A3;
        }

        public PdfDocument WithTitle(string pTitle) { Title = pTitle; return this; }
        public PdfDocument WithoutOutline() { Outline = false; return this; }
        public PdfDocument WithMargins(Length pMargins) { Margins = pMargins; return this; }
        public PdfDocument Portrait() { Landscape = false; return this; }
        public PdfDocument Comressed() { Compressed = true; return this; }

        /// <summary>The text of the HTML, one entry per line.</summary>
        public List<string> TextLines()
        {
            string text = Regex.Replace(mHtml, @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/div|/tr|/h\d|/li)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            List<string> lines = new List<string>();
            foreach (string line in text.Split('\n'))
                if (line.Trim().Length > 0)
                    lines.Add(Regex.Replace(line.Trim(), @"\s+", " "));
            return lines;
        }

        public byte[] Content()
        {
            double width = (Landscape ? Size.Height : Size.Width).Points;
            double height = (Landscape ? Size.Width : Size.Height).Points;
            double margin = Margins.Points;
            const double fontSize = 10, leading = 12;
            int perPage = Math.Max(1, (int)((height - 2 * margin) / leading));
            List<string> lines = TextLines();
            int pageCount = Math.Max(1, (lines.Count + perPage - 1) / perPage);

            // objects: 1 catalog, 2 pages, 3 font, 4 info, then a page and its content per page
            List<string> objects = new List<string>();
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pageCount; p++)
                kids.Append((5 + 2 * p) + " 0 R ");
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids.ToString().Trim() + "] /Count " + pageCount + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            objects.Add("<< /Title (" + escape(Title ?? "") + ") >>");
            for (int p = 0; p < pageCount; p++)
            {
                StringBuilder stream = new StringBuilder("BT /F1 " + num(fontSize) + " Tf " + num(leading) + " TL "
                    + num(margin) + " " + num(height - margin - fontSize) + " Td\n");
                for (int i = p * perPage; i < Math.Min(lines.Count, (p + 1) * perPage); i++)
                    stream.Append("(" + escape(lines[i]) + ") Tj T*\n");
                stream.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + num(width) + " " + num(height) + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (6 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + Encoding.GetEncoding(1252).GetByteCount(stream.ToString()) + " >>\nstream\n" + stream + "\nendstream");
            }

            Encoding enc = Encoding.GetEncoding(1252);
            using (MemoryStream ms = new MemoryStream())
            {
                List<long> offsets = new List<long>();
                write(ms, enc, "%PDF-1.4\n");
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(ms.Position);
                    write(ms, enc, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
                }
                long xref = ms.Position;
                StringBuilder table = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long offset in offsets)
                    table.Append(offset.ToString("D10") + " 00000 n \n");
                table.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R /Info 4 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                write(ms, enc, table.ToString());
                return ms.ToArray();
            }
        }

        private static void write(Stream pStream, Encoding pEncoding, string pText)
        {
            byte[] data = pEncoding.GetBytes(pText);
            pStream.Write(data, 0, data.Length);
        }

        private static string num(double pValue)
        {
            return pValue.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static string escape(string pText)
        {
            return pText.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        }
    }
}
