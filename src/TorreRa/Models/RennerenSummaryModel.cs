/*
 * Summary of one alert at a portfolio and site: threshold, diagnosis date and period, use and
 * value of the issue, and a text field. The numbers and date can be null.
 */
using System;

namespace TorreRa.Models
{
	public partial class RennerenSummaryModel
	{
		public int AlertId { get; set; }
		public Nullable<double> Threshold { get; set; }
		public string siteRefNo { get; set; }
		public int PortfolioId { get; set; }
		public Nullable<System.DateTime> DiagnosisDate { get; set; }
		public Nullable<double> DiagnosisPeriod { get; set; }
		public Nullable<double> UseOfIssue { get; set; }
		public Nullable<double> ValueOfIssue { get; set; }
		public string HenceCaused { get; set; }
	}
}
