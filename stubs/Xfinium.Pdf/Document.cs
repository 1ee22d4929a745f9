// Stands in for Xfinium.Pdf: the document base, fixed documents and their pages.
using System.Collections.Generic;
using System.IO;
using Xfinium.Pdf.Graphics;

namespace Xfinium.Pdf
{
    public abstract class PdfDocument
    {
        /// <summary>Writes the whole PDF into the stream and leaves it open.</summary>
        public abstract void Save(Stream stream);

        internal static void Write(IEnumerable<PdfPage> pages, Stream stream)
        {
            PdfCanvas canvas = new PdfCanvas();
            foreach (PdfPage page in pages)
            {
                canvas.NewPage(page.Width, page.Height);
                foreach (System.Action<PdfCanvas> operation in page.Graphics.Operations)
                {
                    operation(canvas);
                }
            }
            byte[] bytes = canvas.Build();
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    public class PdfPage
    {
        internal PdfPage(double width, double height)
        {
            Width = width;
            Height = height;
            Graphics = new PdfGraphics();
        }

        internal double Width { get; }
        public double Height { get; }
        public PdfGraphics Graphics { get; }
    }

    public class PdfPageCollection : List<PdfPage>
    {
        public PdfPage Add()
        {
            PdfPage page = new PdfPage(595, 842);
            Add(page);
            return page;
        }
    }

    public class PdfFixedDocument : PdfDocument
    {
        public PdfPageCollection Pages { get; } = new PdfPageCollection();

        public override void Save(Stream stream)
        {
            Write(Pages, stream);
        }
    }
}
