/*
 * Reporting periods numbered 1 to 4; a default value of 0 names none of them.
 */
namespace TorreRa.Models
{
	public enum PeriodType
	{
		Daily = 1,
		Weekly = 2,
		Monthly = 3,
		Yearly = 4
	}
}
