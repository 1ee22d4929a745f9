/*
 * Declares an empty class whose no-argument constructor does nothing, so an instance carries no
 * state or behaviour.
 */
namespace TorreRa.PortfolioGraph
{
    public class PortfolioGraphBL
    {
        public PortfolioGraphBL()
        {

        }
    }
}
