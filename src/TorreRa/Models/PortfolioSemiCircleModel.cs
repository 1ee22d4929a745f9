/*
 * Portfolio totals for the semi-circle view, mapped by Json.NET from keys that match each
 * property. Every field except TargetSavings is typed object, so it holds whatever JSON value
 * arrives, such as a boxed number, a string or null, and callers must convert it themselves.
 * TargetSavings is a double, so a missing key gives 0.
 */
using Newtonsoft.Json;

namespace TorreRa.Models
{
	public partial class PortfolioSemiCircleModel
	{
		[JsonProperty(PropertyName = "SumOfEnergyTgt")]
		public object SumOfEnergyTgt { get; set; }
		[JsonProperty(PropertyName = "SumActualConsumption")]
		public object SumActualConsumption { get; set; }
		[JsonProperty(PropertyName = "TargetSavings")]
		public double TargetSavings { get; set; }
		[JsonProperty(PropertyName = "SumHistoricConsumption")]
		public object SumHistoricConsumption { get; set; }
		[JsonProperty(PropertyName = "Savings")]
		public object Savings { get; set; }
		[JsonProperty(PropertyName = "PercentageSavings")]
		public object PercentageSavings { get; set; }
		[JsonProperty(PropertyName = "ActualConsumptionDisplay")]
		public object ActualConsumptionDisplay { get; set; }
		[JsonProperty(PropertyName = "SavingsDisplay")]
		public object SavingsDisplay { get; set; }
		[JsonProperty(PropertyName = "SumOfEnergyTgtDisplay")]
		public object SumOfEnergyTgtDisplay { get; set; }
		[JsonProperty(PropertyName = "SumHistoricConsumptionDisplay")]
		public object SumHistoricConsumptionDisplay { get; set; }
		[JsonProperty(PropertyName = "SumEnergyTarget")]
		public object SumEnergyTarget { get; set; }
	}
}
