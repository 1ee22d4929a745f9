/*
 * Holds a portfolio's name, paired ACC and MAT values for cost, energy, CO2 and water, and a Time1
 * value, all kept as strings.
 */
namespace TorreRa.SemiCircleBL
{
    class PortfolioSemiCircleModels
    {
    }

    #region PortfolioSemicircle Model
    public class PortfolioSemiCircleModel
    {
        public string PortFolioName { get; set; }
        public string ACCCost { get; set; }
        public string MATCost { get; set; }
        public string ACCEnergy { get; set; }
        public string MATEnergy { get; set; }
        public string ACCCo2 { get; set; }
        public string MATCo2 { get; set; }
        public string ACCWater { get; set; }
        public string MATWater { get; set; }
        public string Time1 { get; set; }

       
    }
    #endregion
}
