// Stands in for Xfinium.Pdf (Xfinium.Pdf.Graphics): fonts, colours, brushes, pens, string options and page graphics.
using System;
using System.Collections.Generic;

namespace Xfinium.Pdf.Graphics
{
    /// <summary>
    /// Only the two Helvetica faces exist in this stub; Xfinium's PdfStandardFontFace lists all
    /// fourteen standard PDF fonts.
    /// </summary>
    public enum PdfStandardFontFace { Helvetica, HelveticaBold }
    public enum PdfStringHorizontalAlign { Left }
    public enum PdfStringVerticalAlign { Top, Middle }
    public enum PdfGraphicAlign { Near, Center, Far }

    public class PdfFont
    {
        internal double Size { get; set; }
    }

    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfStandardFontFace face, double size)
        {
            Face = face;
            Size = size;
        }

        internal PdfStandardFontFace Face { get; }
    }

    public class PdfRgbColor
    {
        internal PdfRgbColor(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        internal byte R { get; }
        internal byte G { get; }
        internal byte B { get; }

        internal static PdfRgbColor Black => new PdfRgbColor(0, 0, 0);
        public static PdfRgbColor White => new PdfRgbColor(255, 255, 255);
        public static PdfRgbColor SlateBlue => new PdfRgbColor(106, 90, 205);
        public static PdfRgbColor SlateGray => new PdfRgbColor(112, 128, 144);
        public static PdfRgbColor LightSteelBlue => new PdfRgbColor(176, 196, 222);
        public static PdfRgbColor LightGray => new PdfRgbColor(211, 211, 211);
    }

    public class PdfBrush
    {
        public PdfBrush() : this(PdfRgbColor.Black)
        {
        }

        public PdfBrush(PdfRgbColor color)
        {
            Color = color;
        }

        internal PdfRgbColor Color { get; }
    }

    public class PdfPen
    {
        public PdfPen(PdfRgbColor color, double width)
        {
            Color = color;
            Width = width;
        }

        internal PdfRgbColor Color { get; }
        internal double Width { get; }
    }

    public class PdfStringAppearanceOptions
    {
        public PdfFont Font { get; set; }
        public PdfBrush Brush { get; set; }
    }

    public class PdfStringLayoutOptions
    {
        public double X { get; set; }
        public double Y { get; set; }
        public PdfStringHorizontalAlign HorizontalAlign { get; set; }
        public PdfStringVerticalAlign VerticalAlign { get; set; }
    }

    /// <summary>Records drawing operations in page coordinates (origin top-left, y down, points).</summary>
    public class PdfGraphics
    {
        internal readonly List<Action<PdfCanvas>> Operations = new List<Action<PdfCanvas>>();

        public void DrawString(string text, PdfFont font, PdfBrush brush, double x, double y)
        {
            Operations.Add(c => c.Text(text, font, brush.Color, x, y));
        }

        public void DrawString(string text, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout)
        {
            PdfFont font = appearance.Font;
            PdfRgbColor color = appearance.Brush.Color;
            double x = layout.X, y = layout.Y;
            if (layout.VerticalAlign == PdfStringVerticalAlign.Middle)
            {
                y -= PdfCanvas.LineHeight(font) / 2;
            }
            Operations.Add(c => c.Text(text, font, color, x, y));
        }

        public void DrawLine(PdfPen pen, double x1, double y1, double x2, double y2)
        {
            PdfRgbColor color = pen.Color;
            double width = pen.Width;
            Operations.Add(c => c.Line(color, width, x1, y1, x2, y2));
        }

        public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height)
        {
            PdfRgbColor color = brush.Color;
            Operations.Add(c => c.Fill(color, x, y, width, height));
        }

        /// <summary>
        /// The body is empty in this stub, so the recorded operations stay as they are and drawing
        /// can continue afterwards; Xfinium's CompressAndClose compresses the page content and
        /// closes the graphics object.
        /// </summary>
        public void CompressAndClose()
        {
        }
    }
}
