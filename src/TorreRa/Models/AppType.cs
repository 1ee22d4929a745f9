/*
 * Application kinds stored as the int values 1 and 2.
 */
namespace TorreRa.Models
{
	public enum AppType : int
	{
		EDGEIntelligentSystem = 1,
		EDGEMobile = 2
	}
}
