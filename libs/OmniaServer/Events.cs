namespace OmniaServer.DataLayer.Events
{
    public enum LocationType
    {
        POINT,
        ARC
    }
}

namespace OmniaServer.DataLayer.V3.Events
{
    public class Type
    {
        public int Id { get; set; }
    }

    public class Subtype
    {
        public int Id { get; set; }
    }
}

namespace OmniaServer.DataLayer.V4.Events
{
    using System.Collections.Generic;

    public class Situation
    {
        /// <summary>
        /// One character a lane, '1' for a closed lane.
        /// </summary>
        public string LanesBitmask { get; set; }
    }

    /// <summary>
    /// The server's answer for one event sent.
    /// </summary>
    public class EvtRequestReport
    {
        public string EvtCode { get; set; }
        public string EvtTitle { get; set; }
        public string HttpStatus { get; set; }
        public List<string> Errors { get; set; } = new List<string>();
    }
}
