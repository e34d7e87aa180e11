using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft.Config;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.Logic;

namespace Braroro.Elvovia.TC.Omnia.TomTomAdapter.Config
{
    public interface IAdapterConfig
    {
        TimerOptions Timer { get; }
        TomTomRestConfig TomTomRest { get; }
        /// <summary>
        /// Metres beyond which a shape point matches no arc.
        /// </summary>
        double MaxArcDistance { get; }
        /// <summary>
        /// What each new measurement starts from.
        /// </summary>
        TomTomMeasurement DefaultMeasurement { get; }
    }

    [ConfigSection("TomTomAdapter")]
    public class AdapterConfig : IAdapterConfig
    {
        public TimerOptions Timer { get; set; }
        public TomTomRestConfig TomTomRest { get; set; }
        public double MaxArcDistance { get; set; } = 30;
        public TomTomMeasurement DefaultMeasurement { get; set; } = new TomTomMeasurement();
    }

    public class TomTomRestConfig : RestClientConfiguration
    {
        /// <summary>
        /// The route details endpoints, one a route.
        /// </summary>
        public string[] Routes { get; set; }
    }
}
