/*
 * Builds a landscape eco alerts PDF as a flow document that stacks single-row header tables, an
 * alert table and a footer table, top to bottom, in the order Run adds them. Run subscribes a
 * page-created handler that sets margins and rotation on each new page. It then picks the heading
 * name from the first alert for a single site, or from the given portfolio name. For a single site
 * the alerts go into one flat table. For a portfolio they are sorted into site groups, each
 * preceded by a spanning site row. The finished document is returned with the output path in a
 * one-element OutputInfo array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xfinium.Pdf;
using Xfinium.Pdf.FlowDocument;
using Xfinium.Pdf.Graphics;
using System.Globalization;
using TorreRa.Models;

namespace TorreRa.Helpers
{
    /// <summary>
    /// Builds the eco alerts report as a table based PDF document.
    /// </summary>
    public class EcoAlertsTable
    {
        /// <summary>
        /// Raised by the flow document for each page it creates; every page gets left and right
        /// margins of 18 and a rotation of 90, which lays the page out as landscape.
        /// </summary>
        internal static void Document_PageCreated(object sender, PdfFlowPageCreatedEventArgs e)
        {
            // margin setting
            e.PageDefaults.Margins.Left = 18;
            e.PageDefaults.Margins.Right = 18;
			
			// Landscape Setting
			e.PageDefaults.Rotation = 90; // create page as landscape
		}
		
        /// <summary>
        /// Creates the eco alerts report document.
        /// </summary>
        /// <param name="fileName">Full path to output file.</param>
        public static OutputInfo[] Run(string fileName, List<EcoAlertsDataModel> listData, string PortfolioName, bool IsPortfolio)
        {
            // create new PDF document
            PdfFlowDocument document = new PdfFlowDocument();

            // Subscribed before any content is added, so the pages created as content flows all
            // receive these defaults.
            document.PageCreated += new EventHandler<PdfFlowPageCreatedEventArgs>(Document_PageCreated);

            // create first line header table
            PdfFlowContent tableHeaderFirstLine = BuildHeaderFirstLine();

            // add table to document
            document.AddContent(tableHeaderFirstLine);
            string ItemName = "";
            if(!IsPortfolio)
            {
                // Site mode takes the heading name from the first alert; with an empty list
                // FirstOrDefault yields null and reading SiteName throws a NullReferenceException.
                EcoAlertsDataModel FirstAlert = listData.FirstOrDefault();
                ItemName = FirstAlert.SiteName;
            }else{
                ItemName = PortfolioName;
            }

            // create second line header table
            PdfFlowContent tableHeaderSecondLine = BuildHeaderSecondLine(ItemName, IsPortfolio);

            // add table to document
            document.AddContent(tableHeaderSecondLine);

            // create third line header table
            PdfFlowContent tableHeaderThirdLine = BuildHeaderThirdLine();

            // add table to document
            document.AddContent(tableHeaderThirdLine);

            // The same flag that chose the heading label also chooses the table layout: a flat
            // alert list for one site, or rows grouped under site headings for a portfolio.
            if(!IsPortfolio)
            {
                // create table with alerts
                PdfFlowContent tableAlertsList = BuildAlertsList(listData);
                // add table to document
                document.AddContent(tableAlertsList);
            }else{
                // create table with alerts grouped by site
                PdfFlowContent tableAlertsList = BuildAlertListPortfolio(listData);
                // add table to document
                document.AddContent(tableAlertsList);
            }

            // create footer table
            PdfFlowContent tableFooter = BuildFooter();

            // add table to document
            document.AddContent(tableFooter);

            // The document is handed back unsaved, paired with the requested path.
            return new OutputInfo[] { new OutputInfo(document, fileName) };
        }

        /// <summary>
        /// Title row: one left-aligned cell in 13 pt bold Helvetica, "Eco Alerts" unless another
        /// title is passed.
        /// </summary>
        internal static PdfFlowContent BuildHeaderFirstLine(string title = "Eco Alerts")
        {
            // create fonts
            PdfStandardFont fontTitle = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 13);

            // create table object with 1 column
            PdfFlowTableContent table = new PdfFlowTableContent(1);
            // The header tables and both alert tables use these same outer margins; only the
            // footer uses different ones.
            table.OuterMargins = new PdfFlowContentMargins(10, 10, 10, 0);

            // add row to table
            PdfFlowTableRow row = table.Rows.AddRowWithCells(title);

            // set style to first row, first cell
            PdfFlowTableStringCell cell = row.Cells[0] as PdfFlowTableStringCell;
            cell.Font = fontTitle;
            row.Cells[0].HorizontalAlign = PdfGraphicAlign.Near;

            return table;
        }
		
        internal static PdfFlowContent BuildFooter()
        {
            // create fonts
            PdfStandardFont fontTitle = new PdfStandardFont(PdfStandardFontFace.Helvetica, 7); 

            // create table object with 1 column
            PdfFlowTableContent table = new PdfFlowTableContent(1);
            table.OuterMargins = new PdfFlowContentMargins(10, 10, 5, 5);
			
            // Only the year of the local clock is used, so the notice changes each new year
            // without any input.
            string now = DateTime.Now.Year.ToString();
			
            // add row to table
            PdfFlowTableRow row = table.Rows.AddRowWithCells("© "+now+" Example Analytics Inc & Example Labs. All Rights Reserved");
			
		    PdfFlowTableStringCell cell = row.Cells[0] as PdfFlowTableStringCell;
            cell.Font = fontTitle;
            row.Cells[0].HorizontalAlign = PdfGraphicAlign.Near;

            return table;
        }

        /// <summary>
        /// Three fixed columns of 45, 260 and 410: the label "Portfolio:" or "Site:" in slate-gray
        /// bold, the name in bold, then the report date right-aligned in 8 pt.
        /// </summary>
        internal static PdfFlowContent BuildHeaderSecondLine(string name, bool IsPortfolio)
        {
            // create fonts
            PdfStandardFont fontRow1 = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 9);
            PdfStandardFont fontRow2 = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);

            // create table object with 3 columns
            PdfFlowTableContent table = new PdfFlowTableContent(3);
            table.OuterMargins = new PdfFlowContentMargins(10, 10, 10, 0);

            // set fixed width and vertical align for first column
            table.Columns[0].VerticalAlign = PdfGraphicAlign.Center;
			table.Columns[0].Width = 45;
            // With WidthIsRelativeToTable false each Width is an absolute size rather than a share
            // of the table width.
            table.Columns[0].WidthIsRelativeToTable = false;

            table.Columns[1].VerticalAlign = PdfGraphicAlign.Center;
			table.Columns[1].Width = 260;
			table.Columns[1].WidthIsRelativeToTable = false;

            table.Columns[2].VerticalAlign = PdfGraphicAlign.Center;
			table.Columns[2].Width = 410;
            table.Columns[2].WidthIsRelativeToTable = false;

            // add row to table
			
			PdfFlowTableRow row;
			if(IsPortfolio){
				// DateTime.Now formatted through {0} uses the current culture's default date and
				// time pattern, so this text varies with the machine's culture, unlike the
				// invariant-culture date in the criteria row.
				row = table.Rows.AddRowWithCells("Portfolio:", name, String.Format("Report Date: {0}", DateTime.Now));
			} else {
				row = table.Rows.AddRowWithCells("Site:", name, String.Format("Report Date: {0}", DateTime.Now));
			}
			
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

            return table;
        }
		
        /// <summary>
        /// Criteria row with a 70-wide bold slate-gray label and a 150-wide value stating the
        /// period the report covers.
        /// </summary>
        private static PdfFlowContent BuildHeaderThirdLine()
        {
            // create fonts
            PdfStandardFont fontRow1 = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 9); 

            // create table object with 2 columns
            PdfFlowTableContent table = new PdfFlowTableContent(2);
            table.OuterMargins = new PdfFlowContentMargins(10, 10, 10, 0);
			
			table.Columns[0].VerticalAlign = PdfGraphicAlign.Center;
			table.Columns[0].Width = 70;
            table.Columns[0].WidthIsRelativeToTable = false;

            table.Columns[1].VerticalAlign = PdfGraphicAlign.Center;
			table.Columns[1].Width = 150;
			table.Columns[1].WidthIsRelativeToTable = false;

            //add row to table
			string sinceDate;
			// The period start is four days before the local clock, not derived from the alert
			// data; the invariant culture fixes the output as two-digit day, English month
			// abbreviation and four-digit year.
			sinceDate = DateTime.Now.AddDays(-4).ToString("dd MMM yyyy",CultureInfo.InvariantCulture);
            PdfFlowTableRow row = table.Rows.AddRowWithCells("Report Criteria:", $"Since {sinceDate}");
			
            PdfFlowTableStringCell cell = row.Cells[0] as PdfFlowTableStringCell;
            cell.Font = fontRow1;
            cell.Color = new PdfBrush(PdfRgbColor.SlateGray);
            row.Cells[0].HorizontalAlign = PdfGraphicAlign.Near;

            PdfFlowTableStringCell cell2 = row.Cells[1] as PdfFlowTableStringCell;
            cell2.Font = fontRow1;
            row.Cells[1].HorizontalAlign = PdfGraphicAlign.Near;

            return table;
        }
		
        /// <summary>
        /// Flat alert table with columns of 100, 210 and 410: a header row, then one row per alert
        /// in list order.
        /// </summary>
        private static PdfFlowContent BuildAlertsList(List<EcoAlertsDataModel> listData)
        {
            // create fonts
            PdfStandardFont fontRow1 = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            PdfStandardFont fontHeader = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 9);

            // create table with 3 columns
            PdfFlowTableContent table = new PdfFlowTableContent(3);
            table.OuterMargins = new PdfFlowContentMargins(10, 10, 10, 0);

            // set borders for all cells in table
            table.Border = new PdfPen(PdfRgbColor.White, 0);

            // set default font for all cells
            (table.DefaultCell as PdfFlowTableStringCell).Font = fontRow1;
            table.Columns[0].VerticalAlign = PdfGraphicAlign.Center;
            table.Columns[0].Width = 100;
            table.Columns[0].WidthIsRelativeToTable = false;

            table.Columns[1].VerticalAlign = PdfGraphicAlign.Center;
            table.Columns[1].Width = 210;
            table.Columns[1].WidthIsRelativeToTable = false;

            table.Columns[2].VerticalAlign = PdfGraphicAlign.Center;
            table.Columns[2].Width = 410;
            table.Columns[2].WidthIsRelativeToTable = false;
			
			// Header Items
			PdfFlowTableRow row = table.Rows.AddRowWithCells("Date", "Alert Title", "Description");
            // set style to header row cells
            for (int columnIndex = 0; columnIndex < row.Cells.Count; columnIndex++)
            {
                (row.Cells[columnIndex] as PdfFlowTableStringCell).Font = fontHeader;
                (row.Cells[columnIndex] as PdfFlowTableStringCell).Color = new PdfBrush(PdfRgbColor.White);
                (row.Cells[columnIndex]).HorizontalAlign = PdfGraphicAlign.Center;
            }
            // The header cells are white text, so this slate-gray background is what makes them
            // readable.
            row.Background = new PdfBrush(PdfRgbColor.SlateGray);
			
			// index counts data rows only; even values shade the row, so the 1st, 3rd, 5th alert
			// rows get the light steel blue band and the brush is shared between them.
			int index = 0;
			PdfBrush BG = new PdfBrush(PdfRgbColor.LightSteelBlue);

			// Data
            foreach (EcoAlertsDataModel item in listData)
            {
				// Messages longer than 105 characters are cut to their first 100 plus "....": a
				// 106-character message becomes 104 characters, while one of 101 to 105 characters
				// is shown whole; a null message becomes empty. The date uses a 12-hour clock with
				// the AM/PM designator.
				row = table.Rows.AddRowWithCells((item.AlertDate.ToString("dd/MM/yy hh:mm tt")), item.SetupName, ((item.AlertEmailMessage != null) && (item.AlertEmailMessage.Length > 105)) ? $"{item.AlertEmailMessage.Substring(0, 100)}...." : (item.AlertEmailMessage ?? ""));
                if (index % 2 == 0)
                {
                    row.Background = BG;
                }
                index = index + 1;
            }
            return table;
        }
		
        /// <summary>
        /// Works in two passes: first it builds a sorted list with a marker model, holding only
        /// SiteName, placed before each site's alerts; then it renders each marker as a site
        /// heading row and every other item as an alert row.
        /// </summary>
        private static PdfFlowContent BuildAlertListPortfolio(List<EcoAlertsDataModel> listData)
        {
            
            // New List 
            List<EcoAlertsDataModel> PortfolioList = new List<EcoAlertsDataModel>();
            // Holds the last site seen; a change in SiteName marks the start of a new group.
            string sortName = "";
            
            // OrderBy is stable, so alerts keep their original order within a site. Alerts whose
            // SiteName is the empty string match the initial sortName, so they get no marker and
            // no heading row.
            foreach(EcoAlertsDataModel item in listData.OrderBy(m=> m.SiteName))
            {
                if(sortName != item.SiteName)
                {
                    // The marker comes before the group's first real alert. That alert carries the
                    // same SiteName, so the second pass renders it as an ordinary row.
                    PortfolioList.Add(new EcoAlertsDataModel
                    {
                        SiteName = item.SiteName
                    });
                    PortfolioList.Add(item);
                    sortName = item.SiteName;
                }else{
                    PortfolioList.Add(item);
                }
            }
            
            // create fonts
            PdfStandardFont fontRow1 = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            PdfStandardFont fontHeader = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 9);

            // create table with 3 columns
            PdfFlowTableContent table = new PdfFlowTableContent(3);
            table.OuterMargins = new PdfFlowContentMargins(10, 10, 10, 0);

            // set borders for all cells in table
            table.Border = new PdfPen(PdfRgbColor.White, 0);

            // set default font for all cells
            (table.DefaultCell as PdfFlowTableStringCell).Font = fontRow1;
            // The column widths and the header styling repeat BuildAlertsList, so the grouped and
            // flat layouts line up identically.
            table.Columns[0].VerticalAlign = PdfGraphicAlign.Center;
            table.Columns[0].Width = 100;
            table.Columns[0].WidthIsRelativeToTable = false;

            table.Columns[1].VerticalAlign = PdfGraphicAlign.Center;
            table.Columns[1].Width = 210;
            table.Columns[1].WidthIsRelativeToTable = false;

            table.Columns[2].VerticalAlign = PdfGraphicAlign.Center;
            table.Columns[2].Width = 410;
            table.Columns[2].WidthIsRelativeToTable = false;
			
			// Header Items
			PdfFlowTableRow row = table.Rows.AddRowWithCells("Date", "Alert Title", "Description");
			
            // set style to header row cells
            for (int columnIndex = 0; columnIndex < row.Cells.Count; columnIndex++)
            {
                (row.Cells[columnIndex] as PdfFlowTableStringCell).Font = fontHeader;
                (row.Cells[columnIndex] as PdfFlowTableStringCell).Color = new PdfBrush(PdfRgbColor.White);
                (row.Cells[columnIndex]).HorizontalAlign = PdfGraphicAlign.Center;
            }
            row.Background = new PdfBrush(PdfRgbColor.SlateGray);
			
			int index = 0;
			PdfBrush BG = new PdfBrush(PdfRgbColor.LightSteelBlue);
			// Reset so the first marker is seen as a change. Otherwise a single-site portfolio
			// would still hold that site's name from the first pass, and its marker would render
			// as an empty alert row.
			sortName = "";
			
			// Data
            foreach (EcoAlertsDataModel item in PortfolioList)
            {
                
                // Only markers reach this branch, because each is the first item carrying a new
                // SiteName and the alerts after it share that name.
                if(sortName != item.SiteName)
                {
                    row = table.Rows.AddRowWithCells(item.SiteName);
                    // The single heading cell spans all three columns and sits on a light gray
                    // background in bold, setting it apart from the blue-banded alert rows.
                    row.Cells[0].ColSpan = 3;
                    row.Background = new PdfBrush(PdfRgbColor.LightGray);
                    (row.Cells[0] as PdfFlowTableStringCell).Font = fontHeader;
                    sortName = item.SiteName;
                }else{
                    // Same truncation and date format as the flat list: over 105 characters is cut
                    // to 100 plus "....", and a null message becomes empty.
                    row = table.Rows.AddRowWithCells((item.AlertDate.ToString("dd/MM/yy hh:mm tt")), item.SetupName, ((item.AlertEmailMessage != null) && (item.AlertEmailMessage.Length > 105)) ? $"{item.AlertEmailMessage.Substring(0, 100)}...." : (item.AlertEmailMessage ?? ""));
                    if (index % 2 == 0)
                    {
                        row.Background = BG;
                    }
                    // index is not reset per site, so banding continues across groups. If site A
                    // has three alerts (index 0 to 2), site B's first alert has index 3 and is
                    // unshaded.
                    index = index + 1;
                }
            }
            return table;
        }
    }
}
