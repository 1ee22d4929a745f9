using System;
using System.Collections.Generic;
using Xfinium.Pdf;
using Xfinium.Pdf.FlowDocument;
using Xfinium.Pdf.Graphics;
using TorreRa.Models;

namespace TorreRa.Helpers
{
    /// <summary>
    /// Builds the eco savings report as a table based PDF document, with EcoAlertsTable's page set-up, headers and footer.
    /// </summary>
    public class EcoSavingsTable
    {
        /// <summary>
        /// Creates the eco savings report document. An empty SiteName means a portfolio report.
        /// </summary>
        /// <param name="fileName">Full path to output file.</param>
        public static OutputInfo[] Run(string fileName, List<EcoSavingsModel> listData, string PortfolioName, string SiteName)
        {
            // create new PDF document
            PdfFlowDocument document = new PdfFlowDocument();
            document.PageCreated += new EventHandler<PdfFlowPageCreatedEventArgs>(EcoAlertsTable.Document_PageCreated);

            document.AddContent(EcoAlertsTable.BuildHeaderFirstLine("Eco Savings"));
            // As in the eco alerts report, a site report names the site and a portfolio report the portfolio.
            bool IsPortfolio = string.IsNullOrEmpty(SiteName);
            document.AddContent(EcoAlertsTable.BuildHeaderSecondLine(IsPortfolio ? PortfolioName : SiteName, IsPortfolio));
            document.AddContent(BuildSavingsList(listData));
            document.AddContent(EcoAlertsTable.BuildFooter());

            // The document is handed back unsaved; the caller writes the file.
            return new OutputInfo[] { new OutputInfo(document, fileName) };
        }

        private static PdfFlowContent BuildSavingsList(List<EcoSavingsModel> listData)
        {
            PdfStandardFont fontRow1 = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            PdfStandardFont fontHeader = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 9);

            // create table with 5 columns
            PdfFlowTableContent table = new PdfFlowTableContent(5);
            table.OuterMargins = new PdfFlowContentMargins(10, 10, 10, 0);
            table.Border = new PdfPen(PdfRgbColor.White, 0);
            (table.DefaultCell as PdfFlowTableStringCell).Font = fontRow1;

            // The columns add up to 720 points, as in the eco alerts report.
            int[] widths = { 100, 150, 150, 100, 220 };
            for (int columnIndex = 0; columnIndex < widths.Length; columnIndex++)
            {
                table.Columns[columnIndex].VerticalAlign = PdfGraphicAlign.Center;
                table.Columns[columnIndex].Width = widths[columnIndex];
                table.Columns[columnIndex].WidthIsRelativeToTable = false;
            }

            // Header Items
            PdfFlowTableRow row = table.Rows.AddRowWithCells("Parameter", "Consumption", "Savings", "Equivalent", "Object");
            for (int columnIndex = 0; columnIndex < row.Cells.Count; columnIndex++)
            {
                (row.Cells[columnIndex] as PdfFlowTableStringCell).Font = fontHeader;
                (row.Cells[columnIndex] as PdfFlowTableStringCell).Color = new PdfBrush(PdfRgbColor.White);
                (row.Cells[columnIndex]).HorizontalAlign = PdfGraphicAlign.Center;
            }
            row.Background = new PdfBrush(PdfRgbColor.SlateGray);

            int index = 0;
            PdfBrush BG = new PdfBrush(PdfRgbColor.LightSteelBlue);

            // Data: even-numbered rows get the light steel blue background.
            foreach (EcoSavingsModel item in listData)
            {
                row = table.Rows.AddRowWithCells(item.ParameterName ?? "",
                    String.Format("{0:#,##0.##} {1}", item.CurrentPeriodConsumptionValue, item.ConsumptionUnit),
                    String.Format("{0:#,##0.##} {1}", item.SavingsValue, item.ConsumptionUnit),
                    String.Format("{0:#,##0.##}", item.EquivalentNumberOfObjects),
                    item.ObjectDescription ?? "");
                if (index % 2 == 0)
                {
                    row.Background = BG;
                }
                index = index + 1;
            }
            return table;
        }
    }
}
