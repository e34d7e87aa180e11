/*
 * Binds the road-occupation and diversion-plan adapter's settings from the "QproAdapter" section
 * and exposes them read-only through IAdapterConfig. RoConfig maps work type ids to type strings.
 * Its FirstWorkId splits on commas and trims each id. For example, " 12, 7 " with only "7" in
 * Types returns "7", and null input returns null. TdpConfig gives one type string for every plan.
 * QproRestConfig adds the two feature endpoint paths to the REST client settings.
 */
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft.Config;

namespace Braroro.Elvovia.TC.Omnia.QproAdapter.Config
{
    public interface IAdapterConfig
    {
        TimerOptions Timer { get; }
        QproRestConfig QproRest { get; }
        RoConfig Ro { get; }
        TdpConfig Tdp { get; }
        string Source { get; }
        string Delegate { get; }
        string CreatorUser { get; }
        string ValidatorUser { get; }
    }

    [ConfigSection("QproAdapter")]
    public class AdapterConfig : IAdapterConfig
    {
        public TimerOptions Timer { get; set; }
        public QproRestConfig QproRest { get; set; }
        /// <summary>
        /// Ro and Tdp start as empty instances, so readers get an object even when the section
        /// omits them; Timer and QproRest have no default and stay null if absent.
        /// </summary>
        public RoConfig Ro { get; set; } = new RoConfig();
        public TdpConfig Tdp { get; set; } = new TdpConfig();
        public string Source { get; set; }
        public string Delegate { get; set; }
        public string CreatorUser { get; set; }
        public string ValidatorUser { get; set; }
    }

    /// <summary>
    /// Road occupations.
    /// </summary>
    public class RoConfig
    {
        public bool IsValid { get; set; }
        /// <summary>
        /// Keyed by work type id; values are "Type.Subtype.Priority".
        /// </summary>
        public Dictionary<string, string> Types { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The first of the comma-separated work type ids that Types holds, else null.
        /// </summary>
        public string FirstWorkId(string workTypeIds) =>
            workTypeIds?.Split(',').Select(id => id.Trim()).FirstOrDefault(Types.ContainsKey);
    }

    /// <summary>
    /// Diversion plans, all of one type "Type.Subtype.Priority".
    /// </summary>
    public class TdpConfig
    {
        public bool IsReadOnly { get; set; }
        public bool IsValid { get; set; }
        public string Type { get; set; }
    }

    public class QproRestConfig : RestClientConfiguration
    {
        /// <summary>
        /// QproAgent passes both paths unchanged to the REST client's Get.
        /// </summary>
        public string RoEndPoint { get; set; }
        public string TdpEndPoint { get; set; }
    }
}
