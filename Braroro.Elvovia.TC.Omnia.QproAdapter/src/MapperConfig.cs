/*
 * Registers AutoMapper maps that turn RoFeature and TdpFeature records, each a geometry plus an
 * attribute object, into Event records. A feature map fills status, source, users and read-only
 * flag from IAdapterConfig. It builds the location from the first ring converted to WGS84, and a
 * WKT text from all rings left unconverted. Its after-map steps then call Map with the attributes
 * and the same event, and finally MapParameters. The attribute maps supply description, times,
 * category and a starting Parameters list, which MapParameters extends with one string parameter
 * per further non-blank attribute whose key is not yet present.
 */
using AutoMapper;
using OmniaServer.DataLayer.V3.Events;
using OmniaServer.DataLayer.V4.Events;
using OmniaServer.DataLayer.V5.Events;
using Braroro.Italia.TC.Libs.GeoJson;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.Mapping.AutoMapper;
using Braroro.Elvovia.TC.Omnia.QproAdapter.Config;
using Braroro.Elvovia.TC.Omnia.QproAdapter.Qpro.DTO;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.Mapping;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Type = OmniaServer.DataLayer.V3.Events.Type;


namespace Braroro.Elvovia.TC.Omnia.QproAdapter.Qpro.Mapping
{
    /// <summary>
    /// The mapping lambdas capture this instance, so config values are read each time an event is
    /// mapped. The exception is the type lookups, which are built once when the mappings are
    /// registered.
    /// </summary>
    internal class MapperConfig : MapperConfigBase
    {
        /// <summary>
        /// Read inside the mapping lambdas for source, users, validity flags and the Ro and TDP
        /// type settings.
        /// </summary>
        public readonly IAdapterConfig config;
        /// <summary>
        /// Used only by ToPoints to bring the first ring into WGS84; ToWktPolygon does not use it.
        /// </summary>
        private readonly ICoordinateConverter converter;


        /// <summary>
        /// Both dependencies are required, and a null for either throws ArgumentNullException
        /// before any mapping is registered.
        /// </summary>
        public MapperConfig(IAdapterConfig config, ICoordinateConverter converter)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.converter = converter ?? throw new ArgumentNullException(nameof(converter));
        }


        /// <summary>
        /// Register src-dest mappings
        /// </summary>
        protected override void OnRegisterMappings()
        {
            // Built once from config.Ro.Types, keyed the same way, so each lookup during mapping
            // reuses the TypeResolver made here. ToDictionary throws if two entries share a key.
            Dictionary<string, TypeResolver> roTypes = config.Ro.Types.ToDictionary(x => x.Key, x => new TypeResolver(x.Value));

            // The two AfterMap steps run in the order registered. Map with the attributes comes
            // first, and MapParameters then needs dest.Parameters to be a list; of the maps shown,
            // only the attribute maps assign Parameters. Passing null as the TDP argument makes
            // MapParameters take only its Ro branch.
            CreateMap<RoFeature, Event>()
                .ForMember(m => m.Status, opt => opt.MapFrom(src => new Status { Id = "A" }))
                .ForMember(m => m.IsReadOnly, opt => opt.MapFrom(src => config.Tdp.IsReadOnly))
                .ForMember(m => m.Location, opt => opt.MapFrom(src => new Location
                {
                    Type = "Geometry",
                    Geometry = new GeoLineString(ToPoints(src.Geometry))
                }))
                .ForMember(m => m.WktGeometry, opt => opt.MapFrom(src => ToWktPolygon(src.Geometry)))
                .ForMember(m => m.Source, opt => opt.MapFrom(src => new Source
                                                                    {
                                                                        Delegate = config.Delegate ?? "Unassigned",
                                                                        Processor = config.Source
                                                                    }))
                .ForMember(m => m.CreatorUserName, opt => opt.MapFrom(src => config.CreatorUser))
                .ForMember(m => m.ValidatorUserName, opt => opt.MapFrom(src => config.Ro.IsValid ? config.ValidatorUser : null))
                .ForMember(m => m.IncidentAttributes, opt => opt.MapFrom(src => new OmniaServer.DataLayer.V4.Events.Situation()))
                .AfterMap((src, dest) => Map(src.Attributes, dest))
                .AfterMap((src, dest) => MapParameters(src.Attributes, null, dest))
            ;

            // The description joins district and road, so "North" and "Main" give "City:North,
            // Street:Main", and a null name leaves its slot empty. FirstWorkId is called up to
            // twice per member. A null result gives a null classification and type and subtype 0,
            // while a non-null key missing from roTypes makes the indexer throw
            // KeyNotFoundException.
            CreateMap<RoAttributes, Event>()
                .ForMember(m => m.Description, opt => opt.MapFrom(src => $"City:{src.DistrictName}, Street:{src.RoadName}"))
                .ForMember(m => m.StartTime, opt => opt.MapFrom(src => new StartTime(FromUnixMs(src.StartDate))))
                .ForMember(m => m.EndTime, opt => opt.MapFrom(src => new EndTime(FromUnixMs(src.EndDate))))
                .ForMember(m => m.Classification, opt => opt
                    .MapFrom(src => new Classification
                    {
                        Id = config.Ro.FirstWorkId(src.WorkTypeId) != null ? roTypes[config.Ro.FirstWorkId(src.WorkTypeId)].Priority : null
                    }))
                .ForMember(m => m.Category, opt => opt
                    .MapFrom(src => new Category
                    {
                        Type = new Type { Id = config.Ro.FirstWorkId(src.WorkTypeId) != null ? roTypes[config.Ro.FirstWorkId(src.WorkTypeId)].Type : 0 },
                        Subtype = new Subtype { Id = config.Ro.FirstWorkId(src.WorkTypeId) != null ? roTypes[config.Ro.FirstWorkId(src.WorkTypeId)].SubType : 0 },
                    }))
                .ForMember(m => m.Parameters, opt => opt.MapFrom(src => GetParamsRo(src)))
            ;

            // Resolved once from config.Tdp.Type, so every TDP event gets the same type, subtype
            // and priority, whatever its attributes hold.
            var tdpType = new TypeResolver(config.Tdp.Type);
            // Mirrors the Ro feature map, except that category and classification come from the
            // single tdpType. MapParameters receives the attributes in its second argument, so
            // only its TDP branch runs.
            CreateMap<TdpFeature, Event>()
                .ForMember(m => m.Status, opt => opt.MapFrom(src => new Status { Id = "A" }))
                .ForMember(m => m.IsReadOnly, opt => opt.MapFrom(src => config.Tdp.IsReadOnly))
                .ForMember(m => m.Location, opt => opt.MapFrom(src => new Location
                {
                    Type = "Geometry",
                    Geometry = new GeoLineString(ToPoints(src.Geometry))
                }))
                .ForMember(m => m.WktGeometry, opt => opt.MapFrom(src => ToWktPolygon(src.Geometry)))
                .ForMember(m => m.Source, opt => opt.MapFrom(src => new Source
                                                                    {
                                                                        Delegate = config.Delegate ?? "Unassigned",
                                                                        Processor = config.Source
                                                                    }))
                .ForMember(m => m.CreatorUserName, opt => opt.MapFrom(src => config.CreatorUser))
                .ForMember(m => m.ValidatorUserName, opt => opt.MapFrom(src => config.Tdp.IsValid ? config.ValidatorUser : null))
                .ForMember(m => m.Category, opt => opt.MapFrom(src => new Category
                {
                    Type = new Type { Id = tdpType.Type },
                    Subtype = new Subtype { Id = tdpType.SubType }
                }))
                .ForMember(m => m.Classification, opt => opt.MapFrom(src => new Classification { Id = tdpType.Priority }))
                .AfterMap((src, dest) => Map(src.Attributes, dest))
                .AfterMap((src, dest) => MapParameters(null, src.Attributes, dest))
            ;

            // LanesBitmask holds one '1' per lane, so 3 lanes give "111" and 0 lanes give an empty
            // string. A negative count makes the string constructor throw
            // ArgumentOutOfRangeException.
            CreateMap<TdpAttributes, Event>()
                .ForMember(m => m.Description, opt => opt.MapFrom(src => src.WorkDescription))
                .ForMember(m => m.StartTime, opt => opt.MapFrom(src => new StartTime(FromUnixMs(src.StartDate))))
                .ForMember(m => m.EndTime, opt => opt.MapFrom(src => new EndTime(FromUnixMs(src.EndDate))))
                .ForMember(m => m.IncidentAttributes, opt => opt.MapFrom(src =>
                    new OmniaServer.DataLayer.V4.Events.Situation { LanesBitmask = new string('1', src.NoOfLanes) }))
                .ForMember(m => m.Parameters, opt => opt.MapFrom(src => GetParams(src)))
            ;
        }
 
        /// <summary>
        /// Exactly one of the two attribute arguments is expected to be non-null; if both were
        /// given, the Ro keys would be added first and the shared TDP keys skipped. Values are
        /// turned into text here, and AddParameter decides which of them are kept.
        /// </summary>
        void MapParameters(RoAttributes roAttributes, TdpAttributes tdpAttributes, Event dest)
        {
            // Keys already set by GetParamsRo, such as ObjectId and RoCode, are skipped by
            // AddParameter, so their first values stand. A nullable value with no value yields
            // null or an empty string and is dropped. StartDate and EndDate are stored as the raw
            // millisecond numbers, not as converted times.
            if (roAttributes != null)
            {
                AddParameter(dest.Parameters, "ObjectId", roAttributes.ObjectId.ToString());
                AddParameter(dest.Parameters, "RoCode", roAttributes.RoCode.ToString());
                AddParameter(dest.Parameters, "Color", roAttributes.Color.ToString());
                AddParameter(dest.Parameters, "DistrictName", roAttributes.DistrictName);
                AddParameter(dest.Parameters, "DistrictNO", roAttributes.DistrictNO?.ToString());
                AddParameter(dest.Parameters, "MunicipalArea", roAttributes.MunicipalArea);
                AddParameter(dest.Parameters, "MunicipalNO", roAttributes.MunicipalNO.ToString());
                AddParameter(dest.Parameters, "RoadName", roAttributes.RoadName);
                AddParameter(dest.Parameters, "StreetNO", roAttributes.StreetNO.ToString());
                AddParameter(dest.Parameters, "ZoneNO", roAttributes.ZoneNO.ToString());
                AddParameter(dest.Parameters, "Draft", roAttributes.Draft?.ToString());
                AddParameter(dest.Parameters, "AgencyId", roAttributes.AgencyId.ToString());
                AddParameter(dest.Parameters, "CompanyId", roAttributes.CompanyId.ToString());
                AddParameter(dest.Parameters, "RequestStatusId", roAttributes.RequestStatusId.ToString());
                AddParameter(dest.Parameters, "RequestStatus", roAttributes.RequestStatus.ToString());
                AddParameter(dest.Parameters, "RequestColor", roAttributes.RequestColor.ToString());
                AddParameter(dest.Parameters, "StatusName", roAttributes.StatusName);
                AddParameter(dest.Parameters, "RequestTypeId", roAttributes.RequestTypeId.ToString());
                AddParameter(dest.Parameters, "DesignenReview", roAttributes.DesignenReview?.ToString());
                AddParameter(dest.Parameters, "WorkTypeId", roAttributes.WorkTypeId);
                AddParameter(dest.Parameters, "UserId", roAttributes.UserId.ToString());
                AddParameter(dest.Parameters, "AppliedBy", roAttributes.AppliedBy.ToString());
                AddParameter(dest.Parameters, "ProjectNatureId", roAttributes.ProjectNatureId?.ToString());
                AddParameter(dest.Parameters, "ProjectId", roAttributes.ProjectId.ToString());
                AddParameter(dest.Parameters, "StartDate", roAttributes.StartDate.ToString());
                AddParameter(dest.Parameters, "EndDate", roAttributes.EndDate.ToString());
                AddParameter(dest.Parameters, "ShrParentSharedRoId", roAttributes.ShrParentSharedRoId);
                AddParameter(dest.Parameters, "ProjectNumber", roAttributes.ProjectNumber);
                AddParameter(dest.Parameters, "ProjectStartDate", roAttributes.ProjectStartDate.ToString());
                AddParameter(dest.Parameters, "ProjectEndDate", roAttributes.ProjectEndDate.ToString());
                AddParameter(dest.Parameters, "AgencyName", roAttributes.AgencyName);
                AddParameter(dest.Parameters, "CompanyName", roAttributes.CompanyName);
            }

            // As in the Ro branch, ObjectId and TdpId from GetParams win over the values here.
            // AppliedOn is added only when it has a value, and a false boolean still appears as
            // "False" because that text is not blank.
            if (tdpAttributes != null)
            {
                AddParameter(dest.Parameters, "ObjectId", tdpAttributes.ObjectId.ToString());
                AddParameter(dest.Parameters, "TdpId", tdpAttributes.TdpId.ToString());
                AddParameter(dest.Parameters, "TdpNumber", tdpAttributes.TdpNumber);
                AddParameter(dest.Parameters, "TdpType", tdpAttributes.TdpType);
                AddParameter(dest.Parameters, "DataClassification", tdpAttributes.DataClassification);
                AddParameter(dest.Parameters, "Label", tdpAttributes.Label);
                AddParameter(dest.Parameters, "ParentTdpNumber", tdpAttributes.ParentTdpNumber);
                AddParameter(dest.Parameters, "GenericTdpNumber", tdpAttributes.GenericTdpNumber);
                AddParameter(dest.Parameters, "TdpStatus", tdpAttributes.TdpStatus);
                AddParameter(dest.Parameters, "StatusId", tdpAttributes.StatusId.ToString());
                AddParameter(dest.Parameters, "AppliedOn", tdpAttributes.AppliedOn.HasValue ? tdpAttributes.AppliedOn.Value.ToString() : null);
                AddParameter(dest.Parameters, "ProjectName", tdpAttributes.ProjectName);
                AddParameter(dest.Parameters, "AgencyName", tdpAttributes.AgencyName);
                AddParameter(dest.Parameters, "AppTitle", tdpAttributes.AppTitle);
                AddParameter(dest.Parameters, "StartDate", tdpAttributes.StartDate.ToString());
                AddParameter(dest.Parameters, "EndDate", tdpAttributes.EndDate.ToString());
                AddParameter(dest.Parameters, "RoId", tdpAttributes.RoId);
                AddParameter(dest.Parameters, "WorkDescription", tdpAttributes.WorkDescription);
                AddParameter(dest.Parameters, "RoadType", tdpAttributes.RoadType);
                AddParameter(dest.Parameters, "NoOfLanes", tdpAttributes.NoOfLanes.ToString());
                AddParameter(dest.Parameters, "IsRouteInfoCentOffice", tdpAttributes.IsRouteInfoCentOffice.ToString());
                AddParameter(dest.Parameters, "ExistingSpeedKmHr", tdpAttributes.ExistingSpeedKmHr.ToString());
                AddParameter(dest.Parameters, "WorkingHrsStartTime", tdpAttributes.WorkingHrsStartTime);
                AddParameter(dest.Parameters, "WorkingHrsEndTime", tdpAttributes.WorkingHrsEndTime);
                AddParameter(dest.Parameters, "AdvanceSingingSize", tdpAttributes.AdvanceSingingSize);
                AddParameter(dest.Parameters, "RepeaterSingingSize", tdpAttributes.RepeaterSingingSize);
                AddParameter(dest.Parameters, "TrafficFlowVehHr", tdpAttributes.TrafficFlowVehHr.ToString());
                AddParameter(dest.Parameters, "IsTempSpeedLimitProposed", tdpAttributes.IsTempSpeedLimitProposed.ToString());
                AddParameter(dest.Parameters, "ProposedSppedLimitKmHh", tdpAttributes.ProposedSppedLimitKmHh.ToString());
                AddParameter(dest.Parameters, "IsDivRouteReq", tdpAttributes.IsDivRouteReq.ToString());
                AddParameter(dest.Parameters, "WillRemoveRoadMarks", tdpAttributes.WillRemoveRoadMarks.ToString());
                AddParameter(dest.Parameters, "RelTdpNumber", tdpAttributes.RelTdpNumber);
                AddParameter(dest.Parameters, "ApplicantName", tdpAttributes.ApplicantName);
                AddParameter(dest.Parameters, "ShapeSTArea", tdpAttributes.ShapeSTArea.ToString());
                AddParameter(dest.Parameters, "ShapeSTLength", tdpAttributes.ShapeSTLength.ToString());
            }
        }

        /// <summary>
        /// Key matching is an exact, case-sensitive comparison, and each call scans the whole list,
        /// so the cost grows with the number of parameters already added.
        /// </summary>
        void AddParameter(List<Parameter> parameters, string key, string value)
        {
            // Blank values are dropped so that a key is present only when it carries something, and
            // a key already present is not added again. The list must already exist, because this
            // method never creates it.
            if (!string.IsNullOrWhiteSpace(value) && !parameters.Any(p => p.Key == key))
            {
                parameters.Add(new Parameter { Key = key, Value = value });
            }
        }

        /// <summary>
        /// Starts the TDP event's parameter list with the identifying keys that MapParameters later
        /// leaves untouched. The Uuid joins the type name and object id, so ObjectId 42 gives
        /// "TdpFeature:42".
        /// </summary>
        List<Parameter> GetParams(TdpAttributes src)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("ObjectId", src.ObjectId.ToString()),
                new Parameter("TdpId", src.TdpId.ToString()),
                new Parameter("Uuid", $"{nameof(TdpFeature)}:{src.ObjectId}")
            };
            // A blank label is left out, which lets MapParameters skip it too, since it drops
            // blank values itself.
            if (!string.IsNullOrWhiteSpace(src.Label))
            {
                parameters.Add(new Parameter("Label", src.Label));
            }
            return parameters;
        }

        /// <summary>
        /// Same scheme for Ro events: ObjectId 42 gives the Uuid "RoFeature:42". RoId is taken only
        /// from here, because MapParameters has no RoId entry in its Ro branch.
        /// </summary>
        List<Parameter> GetParamsRo(RoAttributes src)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("ObjectId", src.ObjectId.ToString()),
                new Parameter("RoCode", src.RoCode.ToString()),
                new Parameter("Uuid", $"{nameof(RoFeature)}:{src.ObjectId}")
            };
            // RoId is optional, and whitespace-only text is treated as absent.
            if (!string.IsNullOrWhiteSpace(src.RoId))
            {
                parameters.Add(new Parameter("RoId", src.RoId));
            }
            return parameters;
        }

        public List<List<double>> ToPoints(Geometry geometry)
        {
            // Every vertex of the first ring is passed as X, Y; the converter is expected to return
            // a flat sequence that alternates X and Y, already in WGS84. An empty Rings list
            // throws here before any conversion happens.
            var points = converter.ToWGS84(geometry.Wkid, geometry.Rings[0].SelectMany(p => p.Take(2)).ToArray()).ToList();
            // The flat converter output is regrouped into [x, y] pairs. For example, converted
            // values 24.1, 46.2, 24.3, 46.4 become [[24.1, 46.2], [24.3, 46.4]]. An odd count
            // makes points[i + 1] throw on the last step.
            var res = new List<List<double>>();
            for (int i = 0; i < points.Count; i+=2)
            {
                res.Add(new List<double> {points[i], points[i+1]});
            }
            return res;
        }

        /// <summary>
        /// Writes every ring, outer first, as one polygon inside a MULTIPOLYGON. The coordinates
        /// stay in the spatial reference of geometry.Wkid, because no conversion is applied here.
        /// </summary>
        public string ToWktPolygon(Geometry geometry)
        {
            var rings = new List<string>();
            // Rings after the first become further rings of the same polygon. With no rings at
            // all, the result is "MULTIPOLYGON (())".
            foreach (var ring in geometry.Rings)
            {
                var points = new List<string>();
                foreach (var point in ring)
                {
                    // Only the first two values of a point are written, with five decimals and
                    // invariant culture, so 1.5 and 2 become "1.50000 2.00000" regardless of
                    // machine locale. A point with fewer than two values throws.
                    points.Add($"{point[0].ToString("F5", CultureInfo.InvariantCulture)}"+
                               $" {point[1].ToString("F5", CultureInfo.InvariantCulture)}");
                }
                // One ring of points (1, 2) and (3, 4) gives "(1.00000 2.00000,3.00000 4.00000)",
                // and the return line wraps it as "MULTIPOLYGON (((1.00000 2.00000,3.00000
                // 4.00000)))".
                rings.Add($"({string.Join(",", points)})");
            }
            return $"MULTIPOLYGON (({string.Join(",", rings)}))";
        }


        /// <summary>
        /// Null, zero and negative inputs all give null, because a null compared with 0 is false. A
        /// positive value is read as milliseconds after the Unix epoch and returned as a UTC
        /// DateTime, so 86,400,000 gives exactly one day past the epoch.
        /// </summary>
        static DateTime? FromUnixMs(Int64? ms) =>
            ms > 0 ? DateTimeOffset.FromUnixTimeMilliseconds(ms.Value).UtcDateTime
                   : null;


    }

}
