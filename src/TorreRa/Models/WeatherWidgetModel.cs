using System.Collections.Generic;

namespace TorreRa.Models
{
    /// <summary>
    /// Structure of top grid rows
    /// </summary>
    public class WeatherWidgetModel
    {
        /// <summary>
        /// Values are strings so they can be shown as already formatted. Parse them before doing
        /// any arithmetic.
        /// </summary>
        public string RefPeriodData { get; set; }
        public string CurrentPeriodData { get; set; }
        public string ParameterName { get; set; }
        public string Unit { get; set; }
        public string WeatherStationNumber { get; set; }
        /// <summary>
        /// HighestNumber is a string, so comparing it as text does not order numbers correctly.
        /// </summary>
        public string HighestNumber { get; set; }
        public string stationName { get; set; }
		public string RefPeriodTime { get; set; }
		public string CurrentTime { get; set; }
		/// <summary>
		/// bomParameterId identifies the weather parameter by number, while ParameterName carries
		/// its label.
		/// </summary>
		public int bomParameterId { get; set; }
    }

    /// <summary>
    /// Weather Display model - holding the equivalent Display model for Weather Widget
    /// </summary>
    public class WeatherDisplayModel
    {
        public string StationName { get; set; }
        public string WeatherStationNumber { get; set; }
        public IList<WeatherDisplayTopGridListModel> topGridModel { get; set; }
        /// <summary>
        /// This holds the other stations, each as one OtherStationsModel row with its own headings
        /// and values.
        /// </summary>
        public IList<OtherStationsModel> scrollListModel { get; set; }
    }

    /// <summary>
    /// The Display model for top grid list
    /// </summary>
    public class WeatherDisplayTopGridListModel
    {
        public string ParameterName { get; set; }
        public string RefValue { get; set; }
        public string CurrentValue { get; set; }
    }

    /// <summary>
    /// Model class containing the data for other weather stations
    /// </summary>
    public class OtherStationsModel
    {
        public string StationName { get; set; }
        public string WeatherStationNumber { get; set; }
        /// <summary>
        /// Heading1 labels RefValue and Heading2 labels CurrentValue, so the labels travel with the
        /// data.
        /// </summary>
        public string Heading1 { get; set; }
        public string RefValue { get; set; }
        public string Heading2 { get; set; }
        public string CurrentValue { get; set; }
        public string ParameterName { get; set; }
    }

}
