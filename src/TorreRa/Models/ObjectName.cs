/*
 * Ten object kinds numbered 0 to 9, from houses to aeroplanes.
 */
namespace TorreRa.Models
{
	public enum ObjectName
	{
		Houses = 0,
		LightBulb = 1,
		Fridge = 2,
		Stadiums = 3,
		Can = 4,
		Bottle = 5,
		Pool = 6,
		Cars = 7,
		Buses = 8,
		Aeroplanes = 9
	}
}
