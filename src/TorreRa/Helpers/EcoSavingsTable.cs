using System;
using System.Collections.Generic;
using Xfinium.Pdf;
using Xfinium.Pdf.FlowDocument;
using Xfinium.Pdf.Graphics;
using TorreRa.Models;

namespace TorreRa.Helpers
{
    /// <summary>
    /// Builds the eco savings report as a table based PDF document, like EcoAlertsTable.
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

            document.AddContent(BuildHeaderFirstLine());
            document.AddContent(BuildHeaderSecondLine(PortfolioName, SiteName));
            document.AddContent(BuildSavingsList(listData));
            document.AddContent(EcoAlertsTable.BuildFooter());

            // The document is handed back unsaved together with its target path.
            return new OutputInfo[] { new OutputInfo(document, fileName) };
        }

        private static PdfFlowContent BuildHeaderFirstLine()
        {
            PdfStandardFont fontTitle = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 13);

            // create table object with 1 column
            PdfFlowTableContent table = new PdfFlowTableContent(1);
            table.OuterMargins = new PdfFlowContentMargins(10, 10, 10, 0);

            PdfFlowTableRow row = table.Rows.AddRowWithCells("Eco Savings");
            PdfFlowTableStringCell cell = row.Cells[0] as PdfFlowTableStringCell;
            cell.Font = fontTitle;
            row.Cells[0].HorizontalAlign = PdfGraphicAlign.Near;

            return table;
        }

        private static PdfFlowContent BuildHeaderSecondLine(string PortfolioName, string SiteName)
        {
            PdfStandardFont fontRow1 = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 9);
            PdfStandardFont fontRow2 = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);

            // create table object with 3 columns: label, name and report date
            PdfFlowTableContent table = new PdfFlowTableContent(3);
            table.OuterMargins = new PdfFlowContentMargins(10, 10, 10, 0);

            table.Columns[0].VerticalAlign = PdfGraphicAlign.Center;
            table.Columns[0].Width = 45;
            table.Columns[0].WidthIsRelativeToTable = false;

            table.Columns[1].VerticalAlign = PdfGraphicAlign.Center;
            table.Columns[1].Width = 260;
            table.Columns[1].WidthIsRelativeToTable = false;

            table.Columns[2].VerticalAlign = PdfGraphicAlign.Center;
            table.Columns[2].Width = 410;
            table.Columns[2].WidthIsRelativeToTable = false;

            AddHeaderRow(table, "Portfolio:", PortfolioName, String.Format("Report Date: {0}", DateTime.Now), fontRow1, fontRow2);
            if (!string.IsNullOrEmpty(SiteName))
            {
                AddHeaderRow(table, "Site:", SiteName, "", fontRow1, fontRow2);
            }

            return table;
        }

        private static void AddHeaderRow(PdfFlowTableContent table, string label, string name, string date, PdfStandardFont fontRow1, PdfStandardFont fontRow2)
        {
            PdfFlowTableRow row = table.Rows.AddRowWithCells(label, name, date);

            PdfFlowTableStringCell cell = row.Cells[0] as PdfFlowTableStringCell;
            cell.Font = fontRow1;
            cell.Color = new PdfBrush(PdfRgbColor.SlateGray);
            row.Cells[0].HorizontalAlign = PdfGraphicAlign.Near;

            PdfFlowTableStringCell cell2 = row.Cells[1] as PdfFlowTableStringCell;
            cell2.Font = fontRow1;
            row.Cells[1].HorizontalAlign = PdfGraphicAlign.Near;

            PdfFlowTableStringCell cell3 = row.Cells[2] as PdfFlowTableStringCell;
            cell3.Font = fontRow2;
            row.Cells[2].HorizontalAlign = PdfGraphicAlign.Far;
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
