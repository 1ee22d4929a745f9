using Xfinium.Pdf;

namespace TorreRa.Helpers
{
    /// <summary>
    /// A built PDF document, not yet saved. The file name is chosen by the caller that saves it.
    /// </summary>
    public class OutputInfo
    {
        public OutputInfo(PdfDocument document, string fileName)
        {
            Document = document;
        }

        public PdfDocument Document { get; }
    }
}
