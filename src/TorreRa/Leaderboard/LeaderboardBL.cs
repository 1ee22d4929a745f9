/*
 * Ranks sites for a leaderboard widget and draws the ranked list as a PDF table.
 * ConvertToLeaderboardWidgetObject takes portfolio rows, each flagged as reference or current
 * period. It ranks sites by current consumption, lowest first, or by percentage reduction against
 * the reference period, highest first. It then formats ranks and values as text and puts a heading
 * row with the unit label at the front. OutputInfoLeaderBoardPDF drops the first entry of such a
 * list and draws a title block and a striped three-column table, starting a new page with repeated
 * headings when a page fills.
 */
using TorreRa.Helpers;
using TorreRa.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;

namespace TorreRa.Leaderboard
{
    public class LeaderboardBL
    {
        /// <summary>
        /// Overwritten by every ConvertToLeaderboardWidgetObject call: true when at least one site
        /// row is left after ranking and filtering.
        /// </summary>
        public bool isDataAvailable = false;

        /// <summary>
        /// type must be exactly "Consumption" or "Savings". Any other value leaves SiteData empty,
        /// so the result has no rows and isDataAvailable is false; a null input list gives the same
        /// empty result.
        /// </summary>
        public LeaderboardDisplayModel ConvertToLeaderboardWidgetObject(IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternal, string type, string siteRefnoSelected)
        {
            IList<SiteDataDisplayModel> SitesInfo = new List<SiteDataDisplayModel>();
            string valueUnitName = string.Empty;
            if (newObjSitesInternal != null)
            {
                // The unit label comes from the first current-period row; reference rows are
                // skipped here, and under Savings the label is replaced further down.
                valueUnitName = newObjSitesInternal.Where(p => p.IsRefPeriod == false).Distinct().Select(p => p.UnitName).FirstOrDefault();
                if (!string.IsNullOrEmpty(valueUnitName) && valueUnitName.Contains("("))
                {
                    string[] spliValueUnitName = valueUnitName.Split('(');
                    // Puts the bracketed part of the unit on its own line, e.g. "Energy (kWh)"
                    // becomes "Energy \n(kWh)"; a unit with no '(' is kept as it is.
                    valueUnitName = spliValueUnitName[0] + "\n" + "(" + spliValueUnitName[1];
                }
                IList<SiteDataModel> SiteData = new List<SiteDataModel>();

                // Only current-period rows are ranked, and the ascending sort puts the smallest
                // consumption at rank 1: values 300, 120 and 450 rank as 120, 300, 450. Site names
                // are not trimmed in this branch.
                if (type == "Consumption")
                {
                    foreach (var SiteDataItem in newObjSitesInternal)
                    {
                        if (SiteDataItem.IsRefPeriod == false)
                        {
                            SiteData.Add(new SiteDataModel()
                            {
                                SiteRefNum = SiteDataItem.siterefno.Trim(),
                                SiteName = SiteDataItem.SiteName,
                                Value = Convert.ToDouble(SiteDataItem.Consumptionvalue)
                            }
                                );
                        }
                    }
                    SiteData = SiteData.OrderBy(p => p.Value).ToList();
                }

                if (type == "Savings")
                {
                    IList<SiteDataModel> refSiteData = new List<SiteDataModel>();
                    IList<SiteDataModel> currentSiteData = new List<SiteDataModel>();
                    foreach (var SiteDataItem in newObjSitesInternal)
                    {
                        // Rows are split by period into two lists, with trimmed site names,
                        // because the pairing below matches on SiteName.
                        if (SiteDataItem.IsRefPeriod == true)
                        {
                            refSiteData.Add(new SiteDataModel()
                            {
                                SiteRefNum = SiteDataItem.siterefno.Trim(),
                                SiteName = SiteDataItem.SiteName.Trim(),
                                Value = Convert.ToDouble(SiteDataItem.Consumptionvalue)
                            }
                                );
                        }
                        else
                        {
                            currentSiteData.Add(new SiteDataModel()
                            {
                                SiteRefNum = SiteDataItem.siterefno.Trim(),
                                SiteName = SiteDataItem.SiteName.Trim(),
                                Value = Convert.ToDouble(SiteDataItem.Consumptionvalue)
                            }
                                );
                        }
                    }
                    refSiteData = refSiteData.OrderBy(p => p.SiteName).ToList();
                    currentSiteData = currentSiteData.OrderBy(p => p.SiteName).ToList();
                    // Each reference site is paired with the first current row that has the same
                    // SiteName. A site with no current row gets 0 from FirstOrDefault and so a
                    // saving of 0; a site found only in the current period gets no entry at all.
                    foreach (SiteDataModel refItem in refSiteData)
                    {
                        double valueRef = Convert.ToDouble(refItem.Value);
                        double valueCurrent = Convert.ToDouble(currentSiteData.Where(p => p.SiteName == refItem.SiteName).Select(p => p.Value).FirstOrDefault());
                        double valueSaving;
                        // A zero on either side gives a saving of 0 rather than dividing by zero
                        // or reporting a full 100% cut.
                        if (valueRef == 0)
                        {
                            valueSaving = 0;
                        }
                        else if (valueCurrent == 0)
                        {
                            valueSaving = 0;
                        }
                        else
                        {
                            // The saving is the percentage reduction from reference to current,
                            // rounded to 2 places: reference 200 and current 150 give 100 - 75 =
                            // 25, while current 250 gives -25, which is a rise.
                            valueSaving = Math.Round((100 - (100 * valueCurrent / valueRef)), 2);
                        }
                        SiteData.Add(new SiteDataModel()
                        {
                            SiteRefNum = refItem.SiteRefNum,
                            SiteName = refItem.SiteName,
                            Value = valueSaving
                        });
                    }
                    // The highest reduction ranks first, and the label becomes a fixed percentage
                    // heading for this mode.
                    SiteData = SiteData.OrderByDescending(p => p.Value).ToList();
                    valueUnitName = "Reduction" + " " + "(" + " " + "%" + " " + ")";
                }
                //Ranking
                int rank = 1;
                // Ranks follow list order after sorting, so equal values still get distinct
                // consecutive ranks. Each rank is text like "1.", and the value uses
                // "###,###,##0.##" with the current culture's separators: with ',' and '.'
                // separators, 1234.567 becomes "1,234.57" and 0 becomes "0".
                foreach (SiteDataModel siteDataModelItem in SiteData)
                {
                    SitesInfo.Add(new SiteDataDisplayModel()
                    {
                        Rank = rank.ToString() + ".",
                        SiteRefNum = siteDataModelItem.SiteRefNum,
                        SiteName = siteDataModelItem.SiteName,
                        Value = (siteDataModelItem.Value.ToString("###,###,##0.##"))
                    }
                        );
                    rank++;
                }

                // Filtering happens after ranking, so a selected site keeps its place in the full
                // list: the third site is returned alone with Rank "3.". The match is exact
                // against the trimmed SiteRefNum.
                if (!string.IsNullOrEmpty(siteRefnoSelected))
                {
                    SitesInfo = SitesInfo.Where(p => p.SiteRefNum == siteRefnoSelected).ToList();
                }
            }

            if (SitesInfo.Count > 0)
            {
                // The heading row is added only when there is data. Index 0 then holds "Site" and
                // the trimmed unit label as column headings, which OutputInfoLeaderBoardPDF
                // removes before drawing rows.
                SitesInfo.Insert(0, new SiteDataDisplayModel() { Rank = "", SiteRefNum = "", SiteName = "Site", Value = valueUnitName.Trim() });
                isDataAvailable = true;
            }
            else { isDataAvailable = false; }

            return new LeaderboardDisplayModel()
            {
                SiteData = SitesInfo,
                isDataAvailable = isDataAvailable
            };
        }

        /// <summary>
        /// Returns Report in OutputInfo[] of type Stream for Generate PDF.
        /// </summary>
        /// <param name="fileName">Criteria filename for new pdf document to create - PORTFOLIOLEADERBOARD.PDF</param>
        /// <returns>OutputInfo[]</returns>
        public OutputInfo[] OutputInfoLeaderBoardPDF(string fileName,IList<SiteDataDisplayModel> sitesListForPdf, string portfolioName, string dateOfInterest,string savingsType,string unitName)
        {
            // Define the page margins
            double leftMargin = 18; // points
            // topMargin is replaced with 150 before the table starts, and y returns to that value
            // on each new page.
            double topMargin = 18;   // points
            double bottomMargin = 25;   // points

            // Define the column widths and row heights
            const double COL_0_WIDTH = 110;   // points
            // The table is 2 * COL_0_WIDTH + COL_1_WIDTH = 440 points wide, so rows run from x =
            // 18 to 458. Columns start at 19 (rank), 129 (site) and 349 (value), each 1 point
            // inside its edge.
            const double COL_1_WIDTH = 220;   // points
            const double ROW_HEIGHT = 15;   // points
            // The column loops run up to numCols inclusive but draw only while the index is below
            // numCols, so each row gets three cells.
            const int numCols = 3;
            string c0Value = string.Empty;
            string c1Value = string.Empty;
            // All text and shapes go onto pages of this document, which is returned wrapped in
            // OutputInfo under the given file name.
            PdfFixedDocument leaderboardPdf = new PdfFixedDocument();
            PdfStandardFont footerFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 7f);
            PdfStandardFont headerFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 11f);
            PdfStandardFont regularFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 9f);
            PdfStandardFont titleFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 13f);
            PdfPen penBorder = new PdfPen(PdfRgbColor.SlateBlue, 0.5);
            PdfBrush blackBrush = new PdfBrush();
            PdfBrush slateBrush = new PdfBrush(PdfRgbColor.SlateGray);
            PdfBrush whiteBrush = new PdfBrush(PdfRgbColor.White);
            PdfBrush lightSteelBrush = new PdfBrush(PdfRgbColor.LightSteelBlue);
            //Add new page to document
            PdfPage leaderboardPage = leaderboardPdf.Pages.Add();
            //Page Title
            leaderboardPage.Graphics.DrawString("LEADERBOARD", titleFont, blackBrush, leftMargin, 50);
            //Add Portfolio name and date time
            leaderboardPage.Graphics.DrawString("Porfolio: ", headerFont, slateBrush, leftMargin, 80);
            leaderboardPage.Graphics.DrawString(portfolioName, headerFont, blackBrush, (leftMargin + 50), 80);
            // Report Date is the day the PDF is made, while the criteria line below uses
            // dateOfInterest.
            leaderboardPage.Graphics.DrawString("Report Date: " + DateTime.Now.Date.ToString("dd/MM/yyyy"), regularFont, blackBrush, 350, 80);
            // Convert.ToDateTime parses with the current culture and throws if dateOfInterest
            // can't be read. The month abbreviation is then written in the invariant culture,
            // followed by the year.
            DateTime dateValue = Convert.ToDateTime(dateOfInterest);
            string monthValue= dateValue.ToString("MMM",System.Globalization.CultureInfo.InvariantCulture);
            string yearValue=dateValue.Year.ToString();
            leaderboardPage.Graphics.DrawString("Report Criteria: ", headerFont, slateBrush, leftMargin, 100);
            leaderboardPage.Graphics.DrawString(string.Format("As of {0} {1}", monthValue, yearValue), headerFont, blackBrush, (leftMargin +90), 100);
            //Savings Type
            leaderboardPage.Graphics.DrawString(savingsType.ToUpper(), headerFont, blackBrush, leftMargin, 130);
            // Initialize y to the top of the first row
            topMargin = 150;
            double y = topMargin;
            // Create a PdfStringAppearanceOptions object to define the text appearance
            PdfStringAppearanceOptions textAppearance1 = new PdfStringAppearanceOptions();
            textAppearance1.Brush = slateBrush;
            PdfStringAppearanceOptions textAppearance2 = new PdfStringAppearanceOptions();
            textAppearance2.Brush = slateBrush;
            // Create a PdfStringLayoutOptions object to define the string layout
            PdfStringLayoutOptions textLayout = new PdfStringLayoutOptions();
            textLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            bool isHeaderRow = true;
            // Removes the first entry in place, so the caller's list loses it as well; in a list
            // from ConvertToLeaderboardWidgetObject that entry is the heading row. The list must
            // hold at least one entry.
            sitesListForPdf.RemoveAt(0);
            //Enumarate datarows
            for (int rowIndex=0;rowIndex< sitesListForPdf.Count; rowIndex++)
            {   //Build Headers Setup
                // Headings are drawn before the first row and again at the top of each new page,
                // because the page break sets isHeaderRow back to true.
                if (isHeaderRow)
                {
                    //Build for heading row
                    y = topMargin;
                    // Assign Header Font
                    textAppearance1.Font = headerFont;
                    textLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                   
                    // Draw the graphic line under the heading
                    leaderboardPage.Graphics.DrawLine(penBorder, leftMargin, y, leftMargin +  (2 * COL_0_WIDTH) + COL_1_WIDTH  , y);
                    //Add Header Columns
                    for (int j = 0; j <= numCols; j++)
                    {
                        if (j == 0) { c0Value = "No"; }
                        if (j == 1) { c0Value = "Site"; }
                        // The third heading is the unitName argument, not the label stored in the
                        // removed heading row.
                        if (j == 2) { c0Value = unitName; }
                        if (j < numCols)
                        {

                            if (j == 2)
                            {
                                textLayout.X = leftMargin + ((j - 1) * COL_0_WIDTH)+COL_1_WIDTH + 1;
                            }
                            else { textLayout.X = leftMargin + (j * COL_0_WIDTH) + 1; }

                            // Text is centred vertically on the 15-point row, 7.5 points below its
                            // top edge.
                            textLayout.Y = y + ROW_HEIGHT / 2;
                            leaderboardPage.Graphics.DrawString(c0Value, textAppearance1, textLayout);
                        }
                    }
                    y +=ROW_HEIGHT;
                    // Draw the graphic line at the end of the heading row
                    leaderboardPage.Graphics.DrawLine(penBorder, leftMargin, y, leftMargin + (2 * COL_0_WIDTH) + COL_1_WIDTH, y);
                    isHeaderRow = false;
                    textAppearance1.Font = headerFont;
                }
                //Set Text Postion Inside the rows
                textLayout.Y = y + ROW_HEIGHT / 2;
                //Text Appearance Display Information
                textAppearance2.Font = regularFont;
                //draw the row rectangle
                if (rowIndex == 0 || rowIndex % 2 == 0)
                {
                    // Even row indexes get a light steel blue band and odd ones white. rowIndex
                    // counts across pages, so the striping carries on over a page break instead of
                    // restarting.
                    leaderboardPage.Graphics.DrawRectangle(lightSteelBrush, leftMargin, y, (2 * COL_0_WIDTH) + COL_1_WIDTH, ROW_HEIGHT);
                }
                else { leaderboardPage.Graphics.DrawRectangle(whiteBrush, leftMargin, y, (2 * COL_0_WIDTH) + COL_1_WIDTH, ROW_HEIGHT); }

                for (int k = 0; k <= numCols; k++)
                {
                    // Each row's cells are Rank, SiteName and Value from the display model, all
                    // already formatted as text.
                    if (k == 0) { c1Value = sitesListForPdf[rowIndex].Rank ; }
                    if (k == 1) { c1Value = sitesListForPdf[rowIndex].SiteName ; }
                    if (k == 2) { c1Value = sitesListForPdf[rowIndex].Value ; }
                    if (k < numCols)
                    {
                        textLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;

                        if (k == 2)
                        {
                            textLayout.X = leftMargin + ((k - 1) * COL_0_WIDTH)+COL_1_WIDTH + 1;
                        }
                        else { textLayout.X = leftMargin + (k * COL_0_WIDTH) + 1; }

                        //draw the text inside rows
                        leaderboardPage.Graphics.DrawString(c1Value, textAppearance2, textLayout);
                    }
                }
                y +=ROW_HEIGHT;
                // Draw the bottom line of the table
                leaderboardPage.Graphics.DrawLine(penBorder, leftMargin, y, leftMargin +( 2 * COL_0_WIDTH) +  COL_1_WIDTH , y);
                //Page Break
                if (((y + ROW_HEIGHT) > (leaderboardPage.Height - bottomMargin))&&(rowIndex<(sitesListForPdf.Count-1)))
                {
                    // After each row, the page ends if another 15-point row would cross the page
                    // height less the 25-point bottom margin and rows remain. The page is closed
                    // and a new one starts at y = 150; the last row never triggers a break, so the
                    // footer stays on the final page.
                    leaderboardPage.Graphics.CompressAndClose();
                    leaderboardPage = leaderboardPdf.Pages.Add();
                    y = topMargin;
                    isHeaderRow = true;
                }
            }
            // The footer sits 10 points below the last row's bottom line, on the page where the
            // table ends.
            leaderboardPage.Graphics.DrawString("© " + DateTime.Now.Year.ToString() + " Northwind Energy Co. & Northwind Analytics. All Rights Reserved", footerFont, blackBrush, leftMargin, (y+10));

            //Close the page
            leaderboardPage.Graphics.CompressAndClose();
            // Only the last page is closed just above; earlier pages were closed at each page
            // break.
            return new OutputInfo[]{
                    new OutputInfo(leaderboardPdf, fileName)
                };
        }
    }
}
