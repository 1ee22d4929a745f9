// Stands in for Xfinium.Pdf's rendering: draws the recorded pages through PdfPig's writer (standard-14 Helvetica).
using System.Text;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts;
using UglyToad.PdfPig.Fonts.AdobeFontMetrics;
using UglyToad.PdfPig.Fonts.Encodings;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Xfinium.Pdf.Graphics
{
    /// <summary>One PdfPig document being written; takes Xfinium coordinates (top-left origin, y down).</summary>
    internal sealed class PdfCanvas
    {
        private const double Ascent = 0.718, Descent = 0.207;
        private static readonly AdobeFontMetrics regularMetrics = Standard14.GetAdobeFontMetrics(Standard14Font.Helvetica);
        private static readonly AdobeFontMetrics boldMetrics = Standard14.GetAdobeFontMetrics(Standard14Font.HelveticaBold);

        private readonly PdfDocumentBuilder builder = new PdfDocumentBuilder();
        private readonly PdfDocumentBuilder.AddedFont regular, bold;
        private PdfPageBuilder page;
        private double height;

        internal PdfCanvas()
        {
            regular = builder.AddStandard14Font(Standard14Font.Helvetica);
            bold = builder.AddStandard14Font(Standard14Font.HelveticaBold);
        }

        internal static double LineHeight(PdfFont font) => (Ascent + Descent) * font.Size;

        internal void NewPage(double width, double pageHeight)
        {
            page = builder.AddPage(width, pageHeight);
            height = pageHeight;
        }

        internal byte[] Build() => builder.Build();

        private PdfDocumentBuilder.AddedFont FontOf(PdfFont font) =>
            (font as PdfStandardFont)?.Face == PdfStandardFontFace.HelveticaBold ? bold : regular;

        /// <summary>Draws text whose top edge is at y.</summary>
        internal void Text(string text, PdfFont font, PdfRgbColor color, double x, double y)
        {
            text = Writable(text);
            if (text.Length == 0)
            {
                return;
            }
            page.SetTextAndFillColor(color.R, color.G, color.B);
            page.AddText(text, font.Size, new PdfPoint(x, height - y - Ascent * font.Size), FontOf(font));
        }

        internal void Line(PdfRgbColor color, double width, double x1, double y1, double x2, double y2)
        {
            page.SetStrokeColor(color.R, color.G, color.B);
            page.DrawLine(new PdfPoint(x1, height - y1), new PdfPoint(x2, height - y2), width);
        }

        internal void Fill(PdfRgbColor color, double x, double y, double width, double rectHeight)
        {
            page.SetStrokeColor(color.R, color.G, color.B);
            page.SetTextAndFillColor(color.R, color.G, color.B);
            page.DrawRectangle(new PdfPoint(x, height - y - rectHeight), width, rectHeight, 0, true);
        }

        /// <summary>Width of the text in points, from the standard-14 font metrics.</summary>
        internal static double Measure(string text, PdfFont font)
        {
            AdobeFontMetrics metrics = (font as PdfStandardFont)?.Face == PdfStandardFontFace.HelveticaBold ? boldMetrics : regularMetrics;
            double width = 0;
            foreach (char c in Writable(text))
            {
                width += metrics.CharacterMetrics[GlyphList.AdobeGlyphList.UnicodeCodePointToName(c)].Width.X;
            }
            return width * font.Size / 1000;
        }

        /// <summary>
        /// The text with what PdfPig's StandardEncoding writer cannot show right replaced:
        /// '©' by "(c)", accented letters by their base letter, the rest by '?'.
        /// </summary>
        internal static string Writable(string text)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (CanWrite(c))
                {
                    result.Append(c);
                }
                else if (c == '\u00a9')
                {
                    result.Append("(c)");
                }
                else
                {
                    char letter = c.ToString().Normalize(NormalizationForm.FormD)[0];
                    result.Append(letter < 128 && CanWrite(letter) ? letter : '?');
                }
            }
            return result.ToString();
        }

        private static bool CanWrite(char c)
        {
            // PdfPig writes a character below 256 under its own code when StandardEncoding has that
            // code (bar a few it remaps), otherwise under the code of its glyph name.
            StandardEncoding encoding = StandardEncoding.Instance;
            string name = GlyphList.AdobeGlyphList.UnicodeCodePointToName(c);
            return encoding.ContainsName(name)
                && (c >= 256 || !encoding.ContainsCode(c) || encoding.GetName(c) == name || "'`\u00c6\u00b4\u00b7\u00b8\u00a4\u00a8\u00af\u00aa\u00ba\u00f8".IndexOf(c) >= 0);
        }
    }
}
