using Xfinium.Pdf;

namespace TorreRa.Helpers
{
    /// <summary>
    /// A built PDF document, not yet saved, and the file name it is meant for.
    /// </summary>
    public class OutputInfo
    {
        public OutputInfo(PdfDocument document, string fileName)
        {
            Document = document;
            FileName = fileName;
        }

        public PdfDocument Document { get; }
        public string FileName { get; }
    }
}
