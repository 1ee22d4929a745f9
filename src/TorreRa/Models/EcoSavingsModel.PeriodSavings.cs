/*
 * One savings row for a portfolio, site and unit. It has actual and historic consumption and
 * savings as floats, percentages and targets, and a reading period with optional from and to dates
 * and a description. It also has averages, gross figures, two visual angles as ints, a status text
 * and a size. Types mix float, double and int, and many are nullable, so any arithmetic across
 * fields must handle null and convert types.
 */
using System;

namespace TorreRa.Models
{
	public partial class EcoSavingsModel
	{
		public int PortfolioID { get; set; }
		public string siteRefNo { get; set; }
		public int UnitId { get; set; }
		public float ActualConsumption { get; set; }
		public float HistoricConsumption { get; set; }
		public float Savings { get; set; }
		public int RennerenCategoryID { get; set; }
		public Nullable<int> PeriodType { get; set; }
		public Nullable<System.DateTime> ReadingPeriod { get; set; }
		public Nullable<double> PercentageSavings { get; set; }
		public double PercentageTarget { get; set; }
		public Nullable<System.DateTime> DateFrom { get; set; }
		public Nullable<System.DateTime> DateTo { get; set; }
		public string PeriodDescription { get; set; }
		public Nullable<double> TargetSavings { get; set; }
		public string LatName { get; set; }
		public Nullable<int> PeriodTypeCount { get; set; }
		public Nullable<double> AverageActual { get; set; }
		public Nullable<double> AverageHistoric { get; set; }
		public Nullable<double> SavingsPerGBPRatio { get; set; }
		public Nullable<double> AverageSavings { get; set; }
		public double GrossActual { get; set; }
		public double GrossInflatedHistoric { get; set; }
		public int GrossActualToHistoricPercentageUsage { get; set; }
		public int GrossActualVisualAngle { get; set; }
		public int GrossInflatedActualVisualAngle { get; set; }
		public string GrossActualStatus { get; set; }
		public float SizeSF { get; set; }
		public double GrossSavings { get; set; }
		public double GrossActualToHistoricPercentageSavings { get; set; }
	}
}
