using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorreRa.Helpers;
using TorreRa.Leaderboard;
using TorreRa.Mars;
using TorreRa.Models;
using UglyToad.PdfPig;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>The PDF exports, built by the core's own classes, saved and read back with PdfPig.</summary>
    public class PdfExportTests
    {
        /// <summary>Saves the one document as the app does and returns the words of each page.</summary>
        private static List<string> PagesText(OutputInfo[] output)
        {
            MemoryStream stream = new MemoryStream();
            Assert.Single(output).Document.Save(stream);
            Assert.True(stream.CanWrite);
            using (PdfDocument pdf = PdfDocument.Open(stream.ToArray()))
            {
                return pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))).ToList();
            }
        }

        private static EcoAlertsDataModel Alert(string site, string title, string message, int day) => new EcoAlertsDataModel
        {
            SiteName = site,
            SetupName = title,
            AlertEmailMessage = message,
            AlertDate = new DateTime(2026, 3, day, 14, 30, 0)
        };

        [Fact]
        public void EcoAlertsPortfolioReportListsEachSiteAndAlert()
        {
            List<EcoAlertsDataModel> alerts = new List<EcoAlertsDataModel>
            {
                Alert("Harbour Tower", "Night Load High", "Base load exceeded threshold overnight", 3),
                Alert("Airport Depot", "Chiller Fault", "Chiller running outside schedule", 4)
            };
            string text = string.Join(" ", PagesText(EcoAlertsTable.Run("alerts.pdf", alerts, "Northwind Estate", true)));

            Assert.Contains("Eco Alerts", text);
            Assert.Contains("Portfolio: Northwind Estate", text);
            Assert.Contains("Date Alert Title Description", text);
            Assert.Contains("Airport Depot " + alerts[1].AlertDate.ToString("dd/MM/yy hh:mm tt") + " Chiller Fault Chiller running outside schedule", text);
            Assert.Contains("Harbour Tower " + alerts[0].AlertDate.ToString("dd/MM/yy hh:mm tt") + " Night Load High Base load exceeded", text);
            Assert.Contains("(c) " + DateTime.Now.Year, text);
        }

        [Fact]
        public void EcoAlertsLongSiteReportRunsOntoFurtherPages()
        {
            List<EcoAlertsDataModel> alerts = Enumerable.Range(1, 60)
                .Select(i => Alert("Harbour Tower", "Alert" + i, "Consumption above the expected profile for the whole of the afternoon period, check the plant settings now", 1 + i % 28))
                .ToList();
            List<string> pages = PagesText(EcoAlertsTable.Run("alerts.pdf", alerts, "", false));

            Assert.True(pages.Count > 1);
            Assert.Contains("Site: Harbour Tower", pages[0]);
            Assert.Contains("Alert1 ", pages[0]);
            Assert.DoesNotContain("Alert60 ", pages[0]);
            Assert.Contains("Alert60 ", pages[pages.Count - 1]);
            Assert.Equal(60, pages.Sum(p => p.Split(' ').Count(w => System.Text.RegularExpressions.Regex.IsMatch(w, "^Alert[0-9]+$"))));
        }

        [Fact]
        public void EcoSavingsReportListsEachParameter()
        {
            List<EcoSavingsModel> savings = new List<EcoSavingsModel>
            {
                new EcoSavingsModel { ParameterName = "Electricity", CurrentPeriodConsumptionValue = 1200, SavingsValue = 150, ConsumptionUnit = "kWh", EquivalentNumberOfObjects = 12, ObjectDescription = "Trees planted" },
                new EcoSavingsModel { ParameterName = "Water", CurrentPeriodConsumptionValue = 80, SavingsValue = 9, ConsumptionUnit = "kL", EquivalentNumberOfObjects = 3, ObjectDescription = "Swimming pools" }
            };
            string text = string.Join(" ", PagesText(EcoSavingsTable.Run("savings.pdf", savings, "Northwind Estate", "Harbour Tower")));

            Assert.Contains("Eco Savings", text);
            Assert.Contains("Portfolio: Northwind Estate", text);
            Assert.Contains("Site: Harbour Tower", text);
            Assert.Contains(string.Format("Electricity {0:#,##0.##} kWh 150 kWh 12 Trees planted", 1200.0), text);
            Assert.Contains("Water 80 kL 9 kL 3 Swimming pools", text);
        }

        [Fact]
        public void MarsReportListsSitesAndOpenItems()
        {
            MarsWidgetBL marsBL = new MarsWidgetBL();
            IList<MarsWidgetDataSitesModel> sites = marsBL.ConvertMarSummaryWidgetObjectSiteWise(new List<usp_EDGE4_GetPortfolioMARSSummaryInfo_Result>
            {
                new usp_EDGE4_GetPortfolioMARSSummaryInfo_Result { sitename = "Harbour Tower", ItemOpenSavingsTotal = 500, ItemOpenCountSavings = 2, ItemCloseSavingsTotal = 300, ItemCloseCountSavings = 1, SavingsCurrency = "£" }
            });
            List<MARSSiteInfoDisplayModel> items = new List<MARSSiteInfoDisplayModel>
            {
                new MARSSiteInfoDisplayModel { MARSItemId = "M-17", DateIssued = "02/03/2026", Category = "Lighting", Description = "Replace foyer lamps with LED fittings", SavingsPotential = "£250" }
            };
            string text = string.Join(" ", PagesText(marsBL.OutputInfoMARS("mars.pdf", sites, "Northwind Estate", "2026-03-15", items)));

            Assert.Contains("MARS Summary", text);
            Assert.Contains("Portfolio: Northwind Estate", text);
            Assert.Contains("As of Mar 2026", text);
            Assert.Contains("Site Name Savings Pending Open Items Savings Achieved Closed Items", text);
            Assert.Contains("Harbour Tower £500 2 £300 1", text);
            Assert.Contains("M-17 02/03/2026 Lighting Replace foyer lamps with LED fittings £250", text);
        }

        [Fact]
        public void LeaderboardReportListsRankedSites()
        {
            LeaderboardBL leaderboardBL = new LeaderboardBL();
            LeaderboardDisplayModel model = leaderboardBL.ConvertToLeaderboardWidgetObject(new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>
            {
                new usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result { siterefno = "S1", SiteName = "Harbour Tower", Consumptionvalue = 900, UnitName = "Energy (kWh)", IsRefPeriod = false },
                new usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result { siterefno = "S2", SiteName = "Airport Depot", Consumptionvalue = 400, UnitName = "Energy (kWh)", IsRefPeriod = false }
            }, "Consumption", null);
            string text = string.Join(" ", PagesText(leaderboardBL.OutputInfoLeaderBoardPDF("leaderboard.pdf", model.SiteData, "Northwind Estate", "2026-03-15", "Consumption", "kWh")));

            Assert.Contains("LEADERBOARD", text);
            Assert.Contains("Porfolio: Northwind Estate", text);
            Assert.Contains("CONSUMPTION No Site kWh", text);
            Assert.Contains("1. Airport Depot 400 2. Harbour Tower 900", text);
        }
    }
}
