/*
 * Serializable record for one Waze traffic jam: identity, place, congestion level, its path as a
 * list of Points, speeds, length, delay, road data and publication time.
 */
using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.DTO
{
    [Serializable]
    public class Jam
    {
        /// <summary>
        /// Unlike Alert, the id is an int, so ToString formats the number, while BlockingAlertUuid
        /// stays a string like Alert.Uuid.
        /// </summary>
        public int Uuid { get; set; }
        public string Country { get; set; }
        public string City { get; set; }
        public int Level { get; set; }
        public List<Point> Line { get; set; }
        public double SpeedKMH { get; set; }
        public int Length { get; set; }
        public string TurnType { get; set; }
        public string Type { get; set; }
        public double Speed { get; set; }
        public string BlockingAlertUuid { get; set; }
        public int RoadType { get; set; }
        public int Delay { get; set; }
        public long PubMillis { get; set; }
        public string Street { get; set; }
        public string EndNode { get; set; }
        public string StartNode { get; set; }

        public override string ToString()
        {
            return Uuid.ToString();
        }
    }
}
