/*
 * Holds the name that enables the REST data layer in the database use configuration, and the table
 * that maps each asset type to the path segment used in REST endpoints, such as ControllerUnit to
 * trafficlightcontrollers. Insert skips alarms for any asset type that isn't in this table.
 */
using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.DataModels;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Rest
{
    public static class Constants
    {
        public const string Database = "REST";
        public static Dictionary<AssetType, string> RestAssetType { get; } = new Dictionary<AssetType, string>()
        {
            { AssetType.ControllerUnit, "trafficlightcontrollers" },
            { AssetType.Detection, "detectors" },
            { AssetType.DetectionUnit, "detectionunits" },
            { AssetType.Camera, "cameras" },
            { AssetType.Display, "variablemessagesigns" },
            { AssetType.ParkingUnit, "parkinghouses" },
            { AssetType.WeatherUnit, "environmentsensors" },
            { AssetType.VBidUnit, "vbidunits" },
            { AssetType.LprUnit, "lprunits" }
        };
    }
}
