/*
 * Serializable record for one Waze alert report: identity, place, rating scores, type and subtype,
 * road data, a Point location and a publication time in milliseconds.
 */
using System;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.DTO
{
    [Serializable]
    public class Alert
    {
        public int? nThumbsUp { get; set; }
        public string Uuid { get; set; }
        public string Country { get; set; }
        public string City { get; set; }
        public int ReportRating { get; set; }
        public int Confidence { get; set; }
        public int Reliability { get; set; }
        public string Type { get; set; }
        public string Subtype { get; set; }
        /// <summary>
        /// Joins Type and Subtype with a dot, and a null, empty or blank Subtype becomes
        /// NO_SUBTYPE, so Type "X" with no subtype gives "X.NO_SUBTYPE".
        /// </summary>
        public string Category => 
            $"{Type}.{(string.IsNullOrWhiteSpace(Subtype) ? "NO_SUBTYPE" : Subtype)}";
        public int RoadType { get; set; }
        public int Magvar { get; set; }
        public string Street { get; set; }
        public string ReportDescription { get; set; }
        public Point Location { get; set; }
        public long PubMillis { get; set; }

        public override string ToString()
        {
            return Uuid;
        }
    }
}
