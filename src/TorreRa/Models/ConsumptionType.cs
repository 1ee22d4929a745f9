/*
 * Consumption categories numbered from 0: energy, emission and water.
 */
namespace TorreRa.Models
{
	public enum ConsumptionType
	{
		Energy = 0,
		Emission = 1,
		Water = 2,
	}
}
