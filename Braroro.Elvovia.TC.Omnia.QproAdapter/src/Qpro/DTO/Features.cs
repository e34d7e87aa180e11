/*
 * Defines the types that the feature endpoints' JSON is deserialized into. A FeatureSet wraps a
 * list of features, and each road-occupation or diversion-plan feature pairs an attribute record
 * with a polygon geometry. QproAgent reads one FeatureSet per endpoint and returns its Features as
 * an array. Properties absent from the JSON keep their default: null for nullable and reference
 * types, zero or false otherwise.
 */
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.QproAdapter.Qpro.DTO
{
    /// <summary>
    /// A feature endpoint's answer.
    /// </summary>
    public class FeatureSet<T>
    {
        /// <summary>
        /// Starts as an empty list, so an answer without a features member yields zero features
        /// rather than a null that QproAgent's ToArray would fail on.
        /// </summary>
        public List<T> Features { get; set; } = new List<T>();
    }

    /// <summary>
    /// CoordinateConverter accepts a Wkid of 4326, 3857 or 102100 only and throws
    /// NotSupportedException for any other value.
    /// </summary>
    public class Geometry
    {
        /// <summary>
        /// The spatial reference of Rings, e.g. 4326 or 102100.
        /// </summary>
        public int Wkid { get; set; }
        /// <summary>
        /// Rings of x, y points.
        /// </summary>
        public List<List<List<double>>> Rings { get; set; }
    }

    /// <summary>
    /// A road occupation.
    /// </summary>
    public class RoFeature
    {
        /// <summary>
        /// Either member stays null when the JSON feature lacks it.
        /// </summary>
        public RoAttributes Attributes { get; set; }
        public Geometry Geometry { get; set; }
    }

    /// <summary>
    /// Attributes of one road occupation; its WorkTypeId has the comma-separated form that
    /// RoConfig.FirstWorkId takes.
    /// </summary>
    public class RoAttributes
    {
        public long ObjectId { get; set; }
        public long RoCode { get; set; }
        public string RoId { get; set; }
        public int Color { get; set; }
        public string DistrictName { get; set; }
        public int? DistrictNO { get; set; }
        public string MunicipalArea { get; set; }
        public int MunicipalNO { get; set; }
        public string RoadName { get; set; }
        public int StreetNO { get; set; }
        public int ZoneNO { get; set; }
        public bool? Draft { get; set; }
        public long AgencyId { get; set; }
        public long CompanyId { get; set; }
        public int RequestStatusId { get; set; }
        public int RequestStatus { get; set; }
        public int RequestColor { get; set; }
        public string StatusName { get; set; }
        public int RequestTypeId { get; set; }
        public bool? DesignenReview { get; set; }
        /// <summary>
        /// Comma-separated work type ids.
        /// </summary>
        public string WorkTypeId { get; set; }
        public long UserId { get; set; }
        public long AppliedBy { get; set; }
        public int? ProjectNatureId { get; set; }
        public long ProjectId { get; set; }
        /// <summary>
        /// Unix times in milliseconds.
        /// </summary>
        public long? StartDate { get; set; }
        /// <summary>
        /// Same millisecond scale as StartDate; for example, 1000 is one second after the Unix
        /// epoch.
        /// </summary>
        public long? EndDate { get; set; }
        public string ShrParentSharedRoId { get; set; }
        public string ProjectNumber { get; set; }
        public long? ProjectStartDate { get; set; }
        public long? ProjectEndDate { get; set; }
        public string AgencyName { get; set; }
        public string CompanyName { get; set; }
    }

    /// <summary>
    /// A traffic diversion plan.
    /// </summary>
    public class TdpFeature
    {
        /// <summary>
        /// Either member stays null when the JSON feature lacks it.
        /// </summary>
        public TdpAttributes Attributes { get; set; }
        public Geometry Geometry { get; set; }
    }

    /// <summary>
    /// Attributes of one diversion plan; NoOfLanes and StatusId default to zero when absent, while
    /// the nullable members stay null.
    /// </summary>
    public class TdpAttributes
    {
        public long ObjectId { get; set; }
        public long TdpId { get; set; }
        public string TdpNumber { get; set; }
        public string TdpType { get; set; }
        public string DataClassification { get; set; }
        public string Label { get; set; }
        public string ParentTdpNumber { get; set; }
        public string GenericTdpNumber { get; set; }
        public string TdpStatus { get; set; }
        public int StatusId { get; set; }
        public long? AppliedOn { get; set; }
        public string ProjectName { get; set; }
        public string AgencyName { get; set; }
        public string AppTitle { get; set; }
        public long? StartDate { get; set; }
        public long? EndDate { get; set; }
        public string RoId { get; set; }
        public string WorkDescription { get; set; }
        public string RoadType { get; set; }
        public int NoOfLanes { get; set; }
        public bool? IsRouteInfoCentOffice { get; set; }
        public int? ExistingSpeedKmHr { get; set; }
        /// <summary>
        /// Working hours are kept as the provider's text and are not parsed into times.
        /// </summary>
        public string WorkingHrsStartTime { get; set; }
        public string WorkingHrsEndTime { get; set; }
        public string AdvanceSingingSize { get; set; }
        public string RepeaterSingingSize { get; set; }
        public int? TrafficFlowVehHr { get; set; }
        public bool? IsTempSpeedLimitProposed { get; set; }
        public int? ProposedSppedLimitKmHh { get; set; }
        public bool? IsDivRouteReq { get; set; }
        public bool? WillRemoveRoadMarks { get; set; }
        public string RelTdpNumber { get; set; }
        public string ApplicantName { get; set; }
        public double? ShapeSTArea { get; set; }
        public double? ShapeSTLength { get; set; }
    }
}
