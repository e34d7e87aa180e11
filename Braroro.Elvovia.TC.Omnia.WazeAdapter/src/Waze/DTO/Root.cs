/*
 * Top-level feed payload: a time window given both in milliseconds and as text, plus the lists of
 * jams and alerts.
 */
using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.DTO
{
    [Serializable]
    public class Root
    {
        public long EndTimeMillis { get; set; }
        public long StartTimeMillis { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public List<Jam> Jams { get; set; }
        public List<Alert> Alerts { get; set; }

        public override string ToString()
        {
            // Either list may be null, so its count prints as <null>, and 4 alerts with no Jams
            // gives Alerts=4 Jams=<null>.
            return $"StartTime='{StartTime}' EndTime='{EndTime}' Alerts={Alerts?.Count.ToString() ?? "<null>"} Jams={Jams?.Count.ToString() ?? "<null>"}";
        }
    }
}
