/*
 * Longitude and latitude pair whose JSON names are X and Y, as set by the JsonProperty attributes.
 */
using Newtonsoft.Json;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using System;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.DTO
{
    [Serializable]
    public class Point : IGeographyPoint
    {
        [JsonProperty("X")]
        public double Longitude { get; set; }
        [JsonProperty("Y")]
        public double Latitude { get; set; }
    }
}
