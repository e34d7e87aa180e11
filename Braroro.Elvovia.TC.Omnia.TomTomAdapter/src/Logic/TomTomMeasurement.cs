using System;

namespace Braroro.Elvovia.TC.Omnia.TomTomAdapter.Logic
{
    /// <summary>
    /// The measurement of one arc from a segment's speed.
    /// </summary>
    public class TomTomMeasurement
    {
        public uint IdArc { get; set; }
        public DateTime Time { get; set; }
        /// <summary>
        /// Travel time in seconds.
        /// </summary>
        public float TTime { get; set; }
        /// <summary>
        /// Km/h.
        /// </summary>
        public float Speed { get; set; }

        public TomTomMeasurement Clone() => (TomTomMeasurement)MemberwiseClone();
    }
}
