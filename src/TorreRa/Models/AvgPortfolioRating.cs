/*
 * Holds two optional decimal ratings, where null stays distinct from a rating of zero.
 */
namespace TorreRa.Models
{
    public class AvgPortfolioRating
    {
        public decimal? EnergyRating { get; set; }
        public decimal? WaterRating { get; set; }
    }
}
