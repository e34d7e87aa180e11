using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public class Alarm
    {
        public string Uid { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public bool IsAcknowledged { get; set; }
        public bool IsBlocked { get; set; }
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
    }

    public class AlarmCollection
    {
        public List<Alarm> Items { get; set; }
    }

    public class Parameter
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public enum AssetType
    {
        ControllerUnit,
        Detection,
        DetectionUnit,
        Camera,
        Display,
        ParkingUnit,
        WeatherUnit,
        VBidUnit,
        LprUnit
    }

    /// <summary>
    /// A device of the status map.
    /// </summary>
    public class Asset
    {
        public string Uid { get; set; }
        public AssetType Type { get; set; }
    }
}
