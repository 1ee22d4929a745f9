using TorreRa.Models;
using Newtonsoft.Json;
using System.Net.Http;
using Android.Util;

namespace TorreRa.PortfolioGraph
{
    /// <summary>
    /// Holds no state; the constructor takes no arguments and sets nothing up.
    /// </summary>
    public class PortfolioGraphBL
    {
        public PortfolioGraphBL()
        {

        }
    }
}
