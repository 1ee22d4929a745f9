/*
 * Turns MARS summary rows into widget display models and renders site and item rows into a PDF.
 * ConvertMarsSummaryWidgetObject totals the rows the caller passes in: savings, item counts and
 * comment shares. ConvertMarSummaryWidgetObjectSiteWise turns the same rows into one formatted row
 * per site. ConvertMarsSiteInfoModel awaits MarsAPI for item rows and formats their dates and
 * amounts. OutputInfoMARS only places these ready-made strings into table cells. It reads
 * sitesList.Count, but the site converter returns null for null or empty input, so a caller
 * handles that case before rendering.
 */
using TorreRa.Helpers;
using TorreRa.Models;
using System;
using System.Collections.Generic;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using System.Linq;
using System.Globalization;

namespace TorreRa.Mars
{
    /// <summary>
    /// The methods read no instance fields. Each works only from its arguments, a fresh MarsAPI or
    /// a fresh PDF document.
    /// </summary>
    public class MarsWidgetBL
    {
        private WebApiCall objWebApi = new WebApiCall();

        /// <summary>
        /// Convert the MARS summary object into actual object that be used to display data in widget
        /// </summary>
        /// <param name="marsSummary"></param>
        /// <returns></returns>
        public MarsWidgetDataModel ConvertMarsSummaryWidgetObject(IList<usp_EDGE4_GetPortfolioMARSSummaryInfo_Result> marsSummary)
        {
            double providerComments = 0, clientComments = 0;
            // Both counts are summed over every row before any share is worked out, so the two
            // percentages describe the whole portfolio.
            providerComments = Convert.ToDouble(marsSummary.Sum(p => p.TotalEPTComments));
            clientComments = Convert.ToDouble(marsSummary.Sum(p => p.TotalClientComments));
            double totalcomments = providerComments + clientComments;
            // Math.Round uses its default midpoint-to-even rule. For example, 1 provider and 7
            // client comments give 12.5 → 12 and 87.5 → 88.
            double providerPercent = Math.Round((providerComments / totalcomments) * 100);
            double clientPercent = Math.Round((clientComments / totalcomments) * 100);
            List<MarsComments> commentList = new List<MarsComments>();
            commentList.Add(new MarsComments { CommentBy = "RALRORO (" + providerPercent + "%)", Count = Convert.ToInt32(providerComments) });
            // The client count is forced to 0 whenever its rounded share is 0. With 299 provider
            // and 1 client comment, 0.33% rounds to 0, so the label reads "Client (0%)" with Count
            // 0 and the provider shows 100%.
            commentList.Add(new MarsComments { CommentBy = "Client (" + clientPercent + "%)", Count = clientPercent == 0 ? 0 : Convert.ToInt32(clientComments) });
            // Only the first row's currency is read. Rows are summed as one amount and prefixed
            // with it, and an empty list yields the type's default.
            var currency = marsSummary.Select(p => p.SavingsCurrency).FirstOrDefault();
            // if all 4 numbers (compared to 0.00) are equal to 0, dont show anything
            bool dataAvailable = (marsSummary.Sum(p => p.ItemOpenSavingsTotal) <= 0.00 && marsSummary.Sum(p => p.ItemCloseSavingsTotal) <= 0.00 &&
                marsSummary.Sum(p => p.ItemCloseCountSavings) <= 0 && marsSummary.Sum(p => p.ItemOpenCountSavings) <= 0) ? false : true;

            // This flag is independent of dataAvailable. Rows with comments but no savings give
            // IsDataAvailable false and IsMarsCommentsDataAvailable true.
            bool dataCommentsAvailable = (providerComments > 0 || clientComments > 0);

            // Each total is summed again here. Amounts go through ConvertToDisplayCost, so an open
            // total of 1234.5 becomes currency + "1,234", while counts are converted to strings
            // unformatted.
            return new MarsWidgetDataModel
            {
                SavingsPendingTotal = currency + (ConvertToDisplayCost(Convert.ToDouble(marsSummary.Sum(p => p.ItemOpenSavingsTotal)))),
                OpenItemsCount = Convert.ToString(marsSummary.Sum(p => p.ItemOpenCountSavings)),
                SavingsAchievedTotal = currency + (ConvertToDisplayCost(Convert.ToDouble(marsSummary.Sum(p => p.ItemCloseSavingsTotal)))),
                ClosedItemsCount = Convert.ToString(marsSummary.Sum(p => p.ItemCloseCountSavings)),
                CommentsList = commentList,
                IsDataAvailable = dataAvailable,
                IsMarsCommentsDataAvailable = dataCommentsAvailable,
            };
        }

        /// <summary>
        /// populate the model with site wise data
        /// </summary>
        /// <param name="marsSummary"></param>
        /// <returns></returns>
        public IList<MarsWidgetDataSitesModel> ConvertMarSummaryWidgetObjectSiteWise(IList<usp_EDGE4_GetPortfolioMARSSummaryInfo_Result> marsSummary)
        {
            IList<MarsWidgetDataSitesModel> marsWidgetDataSitesModel = new List<MarsWidgetDataSitesModel>();
            // The currency is taken from the first row and prefixed to every site's amounts.
            var currency = marsSummary != null ? marsSummary.Select(p => p.SavingsCurrency).FirstOrDefault() : null;
            if (marsSummary != null && marsSummary.Count > 0)
            {
                foreach (var singleRecord in marsSummary)
                {
                    // Convert.ToInt32 rounds each amount to a whole number, midpoint to even
                    // (1234.5 → 1234, 1235.5 → 1236), so the ".##" part of the format never shows.
                    // Amounts beyond the Int32 range throw OverflowException.
                    marsWidgetDataSitesModel.Add(new MarsWidgetDataSitesModel
                    {
                        SiteName = singleRecord.sitename,
                        SavingsPendingTotal = currency + string.Format("{0:#,###,##0.##}", Convert.ToInt32(singleRecord.ItemOpenSavingsTotal)),
                        OpenItemsCount = Convert.ToString(singleRecord.ItemOpenCountSavings),
                        SavingsAchievedTotal = currency + string.Format("{0:#,###,##0.##}", Convert.ToInt32(singleRecord.ItemCloseSavingsTotal)),
                        ClosedItemsCount = Convert.ToString(singleRecord.ItemCloseCountSavings),
                    });
                }
            }
            else
            {
                // Null or empty input returns null rather than an empty list, so callers must test
                // for null.
                marsWidgetDataSitesModel = null;
            }
            return marsWidgetDataSitesModel;
        }

        /// <summary>
        /// Convert the MARS site info summary object into actual object that be used to display data in widget
        /// </summary>
        /// <param name="dateOfInterest"></param>
        /// <param name="loginId"></param>
        /// <param name="siterefno"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<IList<MARSSiteInfoDisplayModel>> ConvertMarsSiteInfoModel(string dateOfInterest, int loginId, string siterefno)
        {
            IList<MARSSiteInfoDisplayModel> returnObj = new List<MARSSiteInfoDisplayModel>();
            MarsAPI mars = new MarsAPI();
            // Results are mapped in the order the call returns them, one display row per item.
            IList<MARSSiteInfoModel> marstempInfo = await mars.MarsSummarySiteInfoCall(dateOfInterest, loginId, siterefno);
            foreach (var mdf in marstempInfo)
            {
                // The issue date is turned into a string and parsed back with the current culture,
                // so both steps must agree on that culture's date format.
                DateTime dt = Convert.ToDateTime(Convert.ToString(mdf.dateOfIssue));
                returnObj.Add(new MARSSiteInfoDisplayModel
                {
                    MARSItemId = Convert.ToString(mdf.itemid),
                    CategoryID = Convert.ToString(mdf.categoryid),
                    Category = mdf.categoryName,
                    Description = mdf.itemDescription,
                    SavingsPotential = mdf.SavingsCurrency + Math.Round(Convert.ToDecimal(mdf.OpenItemSavingsTotal), 2).ToString("N", CultureInfo.CurrentCulture),
                    SavingsType = mdf.SavingsType,
                    Currency = mdf.SavingsCurrency,
                    DateIssued = dt.ToString("dd MMM yyyy hh:mm tt")
                });
            }
            return returnObj;
        }

        /// <summary>
        /// The cost is rounded to a whole number first, midpoint to even (2.5 → "2", 3.5 → "4"), so
        /// the ".##" never prints. The trailing 0 placeholder makes zero show as "0", and grouping
        /// follows the current culture.
        /// </summary>
        public static string ConvertToDisplayCost(Double cost)
        {
            return string.Format("{0:#,###,##0.##}", Math.Round(cost));
        }

        /// <summary>
        /// Generate the PDF for Mars widget
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="sitesList"></param>
        /// <param name="portfolioName"></param>
        /// <param name="dateOfInterest"></param>
        /// <param name="MARSSiteInfoDisplayModels"></param>
        /// <returns></returns>
        public OutputInfo[] OutputInfoMARS(string fileName, IList<MarsWidgetDataSitesModel> sitesList, string portfolioName, string dateOfInterest, List<MARSSiteInfoDisplayModel> MARSSiteInfoDisplayModels = null)
        {
            // Pages are added one at a time, and each is closed with CompressAndClose before the
            // next is added.
            PdfFixedDocument doc = new PdfFixedDocument();
            // A row is only drawn if it ends above page.Height minus bottomPosition, which is the
            // page-break limit both tables use.
            double marginLeft = 18, marginTop = 18, bottomPosition = 25;
            // In the summary table the site column is 212 wide and the other four columns 90 each.
            // That gives 4 * 90 + 212 = 572, so the table runs from x = 18 to 590.
            double col0Width = 90, col1Width = 90, col1TitleWidth = 212;
            // i is shared by every column loop, and columnCount is reset before the second table.
            int columnCount = 5, i = 0;
            double lineHeight = 15;

            string pdfString = string.Empty, strData = string.Empty;
                       
            PdfStandardFont footerFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 7);
            PdfStandardFont boldFontS = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 9);
            PdfStandardFont boldFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
            PdfStandardFont rowFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            PdfStandardFont f1 = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            PdfStandardFont titleFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 13);           
            PdfPen borderPen = new PdfPen(PdfRgbColor.SlateBlue, 0.5);
            PdfBrush blackBrush = new PdfBrush();
            PdfBrush darkGrayBrush = new PdfBrush(PdfRgbColor.SlateGray);
            PdfBrush whiteBrush = new PdfBrush(PdfRgbColor.White);
            PdfBrush lightsteelBlue = new PdfBrush(PdfRgbColor.LightSteelBlue);          

            //***********************MARS Summary*********************
            PdfPage page = doc.Pages.Add();
            page.Graphics.DrawString("MARS Summary", titleFont, blackBrush, marginLeft, 50);
            page.Graphics.DrawString("Portfolio: ", boldFontS, darkGrayBrush, marginLeft, 80);
            page.Graphics.DrawString(portfolioName, boldFontS, blackBrush, marginLeft + 50, 80);
            // The "/" in the format is replaced by the current culture's date separator, and the x
            // position of 502 is fixed.
            page.Graphics.DrawString("Report Date: " + DateTime.Now.Date.ToString("dd/MM/yyyy"), f1, blackBrush, 502, 80);
            DateTime dt = Convert.ToDateTime(dateOfInterest);
            // The month abbreviation uses the invariant culture, while dateOfInterest itself was
            // parsed with the current culture.
            string month = dt.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture);
            string year = dt.Year.ToString();            
            page.Graphics.DrawString("Report Criteria: ", boldFontS, darkGrayBrush, marginLeft, 100);
            page.Graphics.DrawString(String.Format("As of {0} {1}",month,year), boldFontS, blackBrush, marginLeft + 80, 100);
            // y = 130 is where the table starts on the first page, and it is also the reset point
            // after every page break.
            double top = 130;

            //**********************************Table headers & data*************************************
            double tableTop = top;
            // markerAppearance draws header text and textAppearance draws row text. layoutOptions
            // is shared and mutated in place: X is set per cell and Y per row.
            PdfStringAppearanceOptions markerAppearance = new PdfStringAppearanceOptions() { Brush = darkGrayBrush };
            PdfStringAppearanceOptions textAppearance = new PdfStringAppearanceOptions() { Brush = darkGrayBrush };
            // With vertical middle alignment, Y is set to row top + 7.5, which centres text in
            // each 15-high row.
            PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions() { VerticalAlign = PdfStringVerticalAlign.Middle };
            bool markedHeaders = true;

            // With an empty sitesList no table is drawn, and the footer lands at y = 140 on the
            // first page.
            for (int j = 0; j < sitesList.Count; j++)
            {
                // The header block runs for the first row and again after each page break, when
                // markedHeaders is set back to true.
                if (markedHeaders)
                {
                    tableTop = top;
                    markerAppearance.Font = boldFont;
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    page.Graphics.DrawLine(borderPen, marginLeft, tableTop, marginLeft + (4 * col0Width) + col1TitleWidth, tableTop);

                    // The loop runs from 0 to columnCount (5), but only indices below it are drawn.
                    // This gives the five columns 0 to 4, and index 5 draws nothing.
                    for (i = 0; i <= columnCount; i++)
                    {
                        if (i == 0)
                        {
                            pdfString = "Site Name";
                        }
                        if (i == 1)
                        {
                            pdfString = "Savings Pending";
                        }
                        if (i == 2)
                        {
                            pdfString = "Open Items";
                        }
                        if (i == 3)
                        {
                            pdfString = "Savings Achieved";
                        }
                        if (i == 4)
                        {
                            pdfString = "Closed Items";
                        }

                        if (i < columnCount)
                        {
                            if (i < 2)
                            {
                                // The first two columns step by the site-column width: x = 19 for
                                // Site Name and 231 for Savings Pending.
                                layoutOptions.X = marginLeft + (i * col1TitleWidth) + 1;
                            }
                            else
                            {
                                // Later columns step by 90 after the 212-wide site column: x =
                                // 321, 411 and 501 for i = 2, 3 and 4.
                                layoutOptions.X = marginLeft + ((i - 1) * col0Width) + col1TitleWidth + 1;
                            }
                            layoutOptions.Y = tableTop + lineHeight / 2;
                            page.Graphics.DrawString(pdfString, markerAppearance, layoutOptions);
                        }
                    }
                    tableTop += lineHeight;

                    page.Graphics.DrawLine(borderPen, marginLeft, tableTop, marginLeft + (4 * col0Width) + col1TitleWidth, tableTop);
                    markedHeaders = false;
                    // The header font is reset to boldFont at the start of every header block, so
                    // switching to boldFontS here does not change later headers.
                    markerAppearance.Font = boldFontS;
                }
                layoutOptions.Y = tableTop + lineHeight / 2;
                textAppearance.Font = rowFont;
                // Shading follows the overall row index j, not the position on the page. A new
                // page can therefore start with a white row when j is odd.
                if (j == 0 || j % 2 == 0)
                {
                    // The background is filled before the cell text is drawn, so the text stays on
                    // top of it.
                    page.Graphics.DrawRectangle(lightsteelBlue, marginLeft, tableTop, (4 * col0Width) + col1TitleWidth, lineHeight);
                }
                else
                {
                    page.Graphics.DrawRectangle(whiteBrush, marginLeft, tableTop, (4 * col0Width) + col1TitleWidth, lineHeight);
                }


                for (i = 0; i <= columnCount; i++)
                {
                    if (i == 0)
                    {
                        strData = sitesList[j].SiteName;
                    }
                    if (i == 1)
                    {
                        strData = sitesList[j].SavingsPendingTotal;
                    }
                    if (i == 2)
                    {
                        strData = sitesList[j].OpenItemsCount;
                    }
                    if (i == 3)
                    {
                        strData = sitesList[j].SavingsAchievedTotal;
                    }
                    if (i == 4)
                    {
                        strData = sitesList[j].ClosedItemsCount;
                    }

                    if (i < columnCount)
                    {
                        layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        if (i < 2)
                        {
                            layoutOptions.X = marginLeft + (i * col1TitleWidth) + 1;
                        }
                        else
                        {
                            layoutOptions.X = marginLeft + ((i - 1) * col0Width) + col1TitleWidth + 1;
                        }

                        page.Graphics.DrawString(strData, textAppearance, layoutOptions);
                    }
                }

                tableTop += lineHeight;
                page.Graphics.DrawLine(borderPen, marginLeft, tableTop, marginLeft + (4 * col0Width) + col1TitleWidth, tableTop);

                // A new page is started only when the next row would cross page.Height - 25 and
                // rows remain, so no empty page follows the last row. Later pages start at y = 130
                // with the header repeated but without the title block.
                if (((tableTop + lineHeight) > (page.Height - bottomPosition)) && (j < sitesList.Count - 1))
                {
                    page.Graphics.CompressAndClose();
                    page = doc.Pages.Add();
                    tableTop = top;
                    markedHeaders = true;
                }
            }


            //*******************MARS Item Info*********************
            if (MARSSiteInfoDisplayModels != null)
            {
                markedHeaders = true;
                // In the second table Item Id is 60 wide, Description 248 and the other three
                // columns 88 each. That gives 3 * 88 + 60 + 248 = 572, the same width as the
                // summary table.
                col0Width = 88;
                col1Width = 60;
                col1TitleWidth = 248;
                columnCount = 5;
                // The open-items section continues on the page where the summary table ended, one
                // line below its last row, unless its heading, header and first row would cross
                // page.Height - 25; then it starts on a new page.
                if ((tableTop + 4 * lineHeight) > (page.Height - bottomPosition))
                {
                    page.Graphics.CompressAndClose();
                    page = doc.Pages.Add();
                    tableTop = top;
                }
                // The heading sits one line below the last summary row, or at 145 on a fresh page.
                tableTop += lineHeight;
                page.Graphics.DrawString("Open Items Summary: ", boldFontS, darkGrayBrush, marginLeft, tableTop);
                for (int j = 0; j < MARSSiteInfoDisplayModels.Count; j++)
                {
                    if (markedHeaders)
                    {
                        // The header starts one line further down, below the heading. After a page
                        // break tableTop is reset to 130 and advanced here, so headers on later
                        // pages start at 145.
                        tableTop += lineHeight;
                        markerAppearance.Font = boldFont;
                        layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        page.Graphics.DrawLine(borderPen, marginLeft, tableTop, marginLeft + 3 * col0Width + col1Width + col1TitleWidth, tableTop);

                        for (i = 0; i <= columnCount; i++)
                        {
                            if (i == 0)
                            {
                                pdfString = "Item Id";
                            }
                            if (i == 1)
                            {
                                pdfString = "Date Issued";
                            }
                            if (i == 2)
                            {
                                pdfString = "Category";
                            }
                            if (i == 3)
                            {
                                pdfString = "Description";
                            }
                            if (i == 4)
                            {
                                pdfString = "Potential Savings";
                            }

                            if (i < columnCount)
                            {
                                if (i == 0)
                                {
                                    // Item Id sits at x = 19, the first cell of the row.
                                    layoutOptions.X = marginLeft + 1;
                                }
                                else if (i < 4)
                                {
                                    // Date Issued and Category sit at x = 79 and 167, and
                                    // Description at 255.
                                    layoutOptions.X = marginLeft + ((i - 1) * col0Width) + col1Width + 1;
                                }
                                else
                                {
                                    // Potential Savings sits at x = 503, after the 248-wide
                                    // Description column. The row ends at 590.
                                    layoutOptions.X = marginLeft + ((i - 2) * col0Width) + col1Width + col1TitleWidth + 1;
                                }

                                layoutOptions.Y = tableTop + lineHeight / 2;
                                page.Graphics.DrawString(pdfString, markerAppearance, layoutOptions);
                            }
                        }
                        tableTop += lineHeight;

                        page.Graphics.DrawLine(borderPen, marginLeft, tableTop, marginLeft + 3 * col0Width + col1Width + col1TitleWidth, tableTop);
                        markedHeaders = false;
                        markerAppearance.Font = boldFontS;
                    }
                    layoutOptions.Y = tableTop + lineHeight / 2;
                    textAppearance.Font = rowFont;
                    if (j == 0 || j % 2 == 0)
                    {
                        page.Graphics.DrawRectangle(lightsteelBlue, marginLeft, tableTop, 3 * col0Width + col1Width + col1TitleWidth, lineHeight);
                    }
                    else
                    {
                        page.Graphics.DrawRectangle(whiteBrush, marginLeft, tableTop, 3 * col0Width + col1Width + col1TitleWidth, lineHeight);
                    }

                    for (i = 0; i <= columnCount; i++)
                    {
                        if (i == 0)
                        {
                            strData = MARSSiteInfoDisplayModels[j].MARSItemId;
                        }
                        if (i == 1)
                        {
                            strData = MARSSiteInfoDisplayModels[j].DateIssued;
                        }
                        if (i == 2)
                        {
                            strData = MARSSiteInfoDisplayModels[j].Category;
                        }
                        if (i == 3)
                        {
                            // Descriptions longer than 53 characters are cut to their first 50
                            // plus "...", which is 53 in all. A 54-character text gets this
                            // treatment, while one of 53 is shown whole.
                            if (MARSSiteInfoDisplayModels[j].Description.Length > 53)
                            {
                                strData = string.Format("{0}...", MARSSiteInfoDisplayModels[j].Description.Substring(0, 50));
                            }
                            else
                            {
                                strData = MARSSiteInfoDisplayModels[j].Description;
                            }
                        }
                        if (i == 4)
                        {
                            strData = MARSSiteInfoDisplayModels[j].SavingsPotential;
                        }

                        if (i < columnCount)
                        {
                            layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;

                            if (i == 0)
                            {
                                layoutOptions.X = marginLeft + 1;
                            }
                            else if (i < 4)
                            {
                                layoutOptions.X = marginLeft + ((i - 1) * col0Width) + col1Width + 1;
                            }
                            else
                            {
                                layoutOptions.X = marginLeft + ((i - 2) * col0Width) + col1Width + col1TitleWidth + 1;
                            }

                            page.Graphics.DrawString(strData, textAppearance, layoutOptions);
                        }
                    }

                    tableTop += lineHeight;
                    page.Graphics.DrawLine(borderPen, marginLeft, tableTop, marginLeft + 3 * col0Width + col1Width + col1TitleWidth, tableTop);

                    // This is the same page-break rule as the summary table, applied to the item
                    // rows.
                    if (((tableTop + lineHeight) > (page.Height - bottomPosition)) && (j < MARSSiteInfoDisplayModels.Count - 1))
                    {
                        page.Graphics.CompressAndClose();
                        page = doc.Pages.Add();
                        tableTop = top;
                        markedHeaders = true;
                    }
                }
            }

            //*****************Footer**********************
            var year1 = DateTime.Now.Year.ToString();
            // The footer is drawn 10 below the last row on the final page, using the current year.
            page.Graphics.DrawString("© " + year1 + " RALRORO Pty Ltd & RALRORO Analytics. All Rights Reserved", footerFont, blackBrush, marginLeft, tableTop + 10);

            // The last page is closed here, before the document is handed back.
            page.Graphics.CompressAndClose();

            // The finished document and fileName are returned as a single-element array.
            return new OutputInfo[] { new OutputInfo(doc, fileName) };
        }
    }

}
