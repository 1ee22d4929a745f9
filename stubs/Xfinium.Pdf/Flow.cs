// Stands in for Xfinium.Pdf (Xfinium.Pdf.FlowDocument): documents of stacked tables laid out onto pages.
using System;
using System.Collections.Generic;
using System.IO;
using Xfinium.Pdf.Graphics;

namespace Xfinium.Pdf.FlowDocument
{
    public class PdfFlowPageMargins
    {
        public double Left { get; set; } = 36;
        public double Right { get; set; } = 36;
        internal double Top { get; set; } = 36;
        internal double Bottom { get; set; } = 36;
    }

    public class PdfFlowPageDefaults
    {
        public PdfFlowPageMargins Margins { get; } = new PdfFlowPageMargins();
        public int Rotation { get; set; }
    }

    public class PdfFlowPageCreatedEventArgs : EventArgs
    {
        public PdfFlowPageDefaults PageDefaults { get; } = new PdfFlowPageDefaults();
    }

    public class PdfFlowContentMargins
    {
        /// <summary>Margins around a content block, in the order left, top, right, bottom.</summary>
        public PdfFlowContentMargins(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        internal double Left { get; }
        internal double Top { get; }
        internal double Right { get; }
        internal double Bottom { get; }
    }

    public abstract class PdfFlowContent
    {
        public PdfFlowContentMargins OuterMargins { get; set; } = new PdfFlowContentMargins(0, 0, 0, 0);
    }

    public class PdfFlowTableColumn
    {
        /// <summary>Points, or a percentage of the table width while WidthIsRelativeToTable is true.</summary>
        public double Width { get; set; }
        public bool WidthIsRelativeToTable { get; set; } = true;
        public PdfGraphicAlign VerticalAlign { get; set; } = PdfGraphicAlign.Near;
    }

    public class PdfFlowTableCell
    {
        public PdfGraphicAlign HorizontalAlign { get; set; } = PdfGraphicAlign.Near;
        public int ColSpan { get; set; } = 1;
    }

    public class PdfFlowTableStringCell : PdfFlowTableCell
    {
        internal PdfFlowTableStringCell(string text)
        {
            Text = text;
        }

        internal string Text { get; }
        public PdfFont Font { get; set; }
        /// <summary>The text colour.</summary>
        public PdfBrush Color { get; set; }
    }

    public class PdfFlowTableRow
    {
        public List<PdfFlowTableCell> Cells { get; } = new List<PdfFlowTableCell>();
        public PdfBrush Background { get; set; }
    }

    public class PdfFlowTableRowCollection : List<PdfFlowTableRow>
    {
        public PdfFlowTableRow AddRowWithCells(params string[] texts)
        {
            PdfFlowTableRow row = new PdfFlowTableRow();
            foreach (string text in texts)
            {
                row.Cells.Add(new PdfFlowTableStringCell(text));
            }
            Add(row);
            return row;
        }
    }

    public class PdfFlowTableContent : PdfFlowContent
    {
        public PdfFlowTableContent(int columns)
        {
            for (int i = 0; i < columns; i++)
            {
                Columns.Add(new PdfFlowTableColumn { Width = 100.0 / columns });
            }
        }

        public List<PdfFlowTableColumn> Columns { get; } = new List<PdfFlowTableColumn>();
        public PdfFlowTableRowCollection Rows { get; } = new PdfFlowTableRowCollection();
        public PdfPen Border { get; set; } = new PdfPen(PdfRgbColor.Black, 0.5);
        public PdfFlowTableCell DefaultCell { get; } = new PdfFlowTableStringCell(null);
    }

    public class PdfFlowDocument : PdfDocument
    {
        private const double Padding = 2, Leading = 1.2;
        private static readonly PdfFont defaultFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 9);
        private readonly List<PdfFlowContent> contents = new List<PdfFlowContent>();
        private readonly List<PdfPage> pages = new List<PdfPage>();
        private PdfFlowPageMargins margins;
        private double y;

        public event EventHandler<PdfFlowPageCreatedEventArgs> PageCreated;

        public void AddContent(PdfFlowContent content)
        {
            contents.Add(content);
        }

        /// <summary>Lays the content out onto pages (raising PageCreated for each) and writes them.</summary>
        public override void Save(Stream stream)
        {
            pages.Clear();
            NewPage();
            // Every content item is cast to a table, so this stub lays out tables only; Xfinium's
            // flow document also takes other content, such as text and images, which here would
            // throw InvalidCastException.
            foreach (PdfFlowTableContent table in contents)
            {
                y += table.OuterMargins.Top;
                foreach (PdfFlowTableRow row in table.Rows)
                {
                    LayoutRow(table, row);
                }
                y += table.OuterMargins.Bottom;
            }
            Write(pages, stream);
        }

        private PdfPage Page => pages[pages.Count - 1];

        private void NewPage()
        {
            PdfFlowPageCreatedEventArgs args = new PdfFlowPageCreatedEventArgs();
            PageCreated?.Invoke(this, args);
            bool landscape = args.PageDefaults.Rotation % 180 != 0;
            pages.Add(landscape ? new PdfPage(842, 595) : new PdfPage(595, 842));
            margins = args.PageDefaults.Margins;
            y = margins.Top;
        }

        private void LayoutRow(PdfFlowTableContent table, PdfFlowTableRow row)
        {
            PdfFlowTableStringCell defaults = (PdfFlowTableStringCell)table.DefaultCell;
            double x0 = margins.Left + table.OuterMargins.Left;
            double available = Page.Width - x0 - margins.Right - table.OuterMargins.Right;
            double[] widths = table.Columns.ConvertAll(c => c.WidthIsRelativeToTable ? c.Width * available / 100 : c.Width).ToArray();

            // Place each cell over its columns and wrap its text to the cell width.
            var cells = new List<(PdfFlowTableStringCell Cell, int Column, double X, double Width, PdfFont Font, List<string> Lines)>();
            double x = x0, height = 0;
            int column = 0;
            foreach (PdfFlowTableStringCell cell in row.Cells)
            {
                if (column >= widths.Length)
                {
                    break;
                }
                double width = 0;
                int span = Math.Min(cell.ColSpan, widths.Length - column);
                for (int i = 0; i < span; i++)
                {
                    width += widths[column + i];
                }
                PdfFont font = cell.Font ?? defaults.Font ?? defaultFont;
                List<string> lines = Wrap(cell.Text ?? "", font, width - 2 * Padding);
                cells.Add((cell, column, x, width, font, lines));
                height = Math.Max(height, lines.Count * Leading * font.Size + 2 * Padding);
                x += width;
                column += span;
            }
            double tableWidth = 0;
            foreach (double width in widths)
            {
                tableWidth += width;
            }

            if (y + height > Page.Height - margins.Bottom && y > margins.Top)
            {
                NewPage();
            }
            PdfGraphics g = Page.Graphics;
            if (row.Background != null)
            {
                g.DrawRectangle(row.Background, x0, y, tableWidth, height);
            }
            foreach (var c in cells)
            {
                double lineHeight = Leading * c.Font.Size;
                double top = table.Columns[c.Column].VerticalAlign == PdfGraphicAlign.Center
                    ? y + (height - c.Lines.Count * lineHeight) / 2 : y + Padding;
                top += (lineHeight - PdfCanvas.LineHeight(c.Font)) / 2;
                PdfBrush brush = c.Cell.Color ?? defaults.Color ?? new PdfBrush();
                foreach (string line in c.Lines)
                {
                    double free = c.Width - 2 * Padding - PdfCanvas.Measure(line, c.Font);
                    double shift = c.Cell.HorizontalAlign == PdfGraphicAlign.Far ? free : c.Cell.HorizontalAlign == PdfGraphicAlign.Center ? free / 2 : 0;
                    g.DrawString(line, c.Font, brush, c.X + Padding + shift, top);
                    top += lineHeight;
                }
                g.DrawLine(table.Border, c.X, y, c.X, y + height);
                g.DrawLine(table.Border, c.X + c.Width, y, c.X + c.Width, y + height);
            }
            g.DrawLine(table.Border, x0, y, x0 + tableWidth, y);
            g.DrawLine(table.Border, x0, y + height, x0 + tableWidth, y + height);
            y += height;
        }

        /// <summary>Breaks the text into lines at spaces so that each fits the width where a word allows.</summary>
        private static List<string> Wrap(string text, PdfFont font, double width)
        {
            List<string> lines = new List<string>();
            string line = null;
            foreach (string word in text.Split(' '))
            {
                string joined = line == null ? word : line + " " + word;
                if (line != null && PdfCanvas.Measure(joined, font) > width)
                {
                    lines.Add(line);
                    joined = word;
                }
                line = joined;
            }
            lines.Add(line);
            return lines;
        }
    }
}
