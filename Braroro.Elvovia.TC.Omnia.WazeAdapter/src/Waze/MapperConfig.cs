/*
 * Registers AutoMapper maps that turn Waze alerts and jams into events. Both maps start from
 * Common, which sets status, read-only flag, source and the creator and validator users, and then
 * add their own description, start time, location, category, classification and parameters.
 * Category and classification come from dictionaries of TypeResolver that are built once at
 * registration from the configured alert types and jam levels. A record whose category or level is
 * missing there throws KeyNotFoundException during mapping. The IsValid extensions reject such
 * records, so filtering with them before mapping avoids the exception.
 */
using AutoMapper;
using Braroro.Elvovia.TC.Libs.Mapping.AutoMapper;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Config;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.DTO;
using Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze.Mapping;
using Braroro.Italia.TC.Libs.GeoJson;
using OmniaServer.DataLayer.Events;
using OmniaServer.DataLayer.V3.Events;
using OmniaServer.DataLayer.V5.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using Type = OmniaServer.DataLayer.V3.Events.Type;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze
{
    /// <summary>
    /// Maps alerts and jams to events.
    /// </summary>
    internal class MapperConfig : MapperConfigBase
    {
        /// <summary>
        /// The config is read in two ways. Types, levels and the read-only and valid flags are read
        /// once at registration, while delegate, source and user names are read inside the lambdas
        /// each time a record is mapped.
        /// </summary>
        private readonly IAdapterConfig config;

        public MapperConfig(IAdapterConfig config)
        {
            // A null config would otherwise fail only later, when OnRegisterMappings or a mapping
            // lambda dereferences it.
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        protected override void OnRegisterMappings()
        {
            // Alerts are typed by their category, jams by their level; IsValid keeps only the
            // configured ones.
            var alertTypes = config.Alert.Types.ToDictionary(x => x.Key, x => new TypeResolver(x.Value));
            // ToDictionary copies the key sets at this point, so keys added to Types or Levels
            // afterwards are not seen by these maps.
            var jamLevels = config.Jam.Levels.ToDictionary(x => x.Key, x => new TypeResolver(x.Value));

            // IsReadOnly and IsValid are passed as bool values, so their effect is fixed at
            // registration. Location is dereferenced without a null check. For example, Longitude
            // 12.5 and Latitude 41.9 become the point [12.5, 41.9], longitude first as GeoJSON
            // requires.
            Common(CreateMap<Alert, Event>(), config.Alert.IsReadOnly, config.Alert.IsValid)
                .ForMember(m => m.Description, opt => opt.MapFrom(src => $"City:{src.City}, Street:{src.Street}"))
                .ForMember(m => m.StartTime, opt => opt.MapFrom(src => new StartTime(FromUnixMs(src.PubMillis))))
                .ForMember(m => m.Location, opt => opt.MapFrom(src => new Location
                {
                    Type = LocationType.POINT.ToString(),
                    Geometry = new GeoPoint(new List<double> { src.Location.Longitude, src.Location.Latitude })
                }))
                .ForMember(m => m.Category, opt => opt.MapFrom(src => ToCategory(alertTypes[src.Category])))
                .ForMember(m => m.Classification, opt => opt.MapFrom(src => new Classification { Id = alertTypes[src.Category].Priority }))
                .ForMember(m => m.Parameters, opt => opt.MapFrom(src => GetParams(src.Uuid, nameof(Alert))));

            // The numeric jam Uuid is turned into text both for Event.Uuid and for the Uuid
            // parameter, so 1234 gives "1234" in both. Every point in Line goes into the line
            // string in order, and a null Line makes Select throw.
            Common(CreateMap<Jam, Event>(), config.Jam.IsReadOnly, config.Jam.IsValid)
                .ForMember(m => m.Uuid, opt => opt.MapFrom(src => src.Uuid.ToString()))
                .ForMember(m => m.Description, opt => opt.MapFrom(src => $"City:{src.City}, Street:{src.Street}"))
                .ForMember(m => m.StartTime, opt => opt.MapFrom(src => new StartTime(FromUnixMs(src.PubMillis))))
                .ForMember(m => m.Location, opt => opt.MapFrom(src => new Location
                {
                    Type = "Geometry",
                    Geometry = new GeoLineString(src.Line.Select(p => new List<double> { p.Longitude, p.Latitude }).ToList())
                }))
                .ForMember(m => m.Category, opt => opt.MapFrom(src => ToCategory(jamLevels[src.Level])))
                .ForMember(m => m.Classification, opt => opt.MapFrom(src => new Classification { Id = jamLevels[src.Level].Priority }))
                .ForMember(m => m.Parameters, opt => opt.MapFrom(src => GetParams(src.Uuid.ToString(), nameof(Jam))));
        }

        /// <summary>
        /// What alerts and jams share: status, read-only flag, source and users.
        /// </summary>
        IMappingExpression<TSource, Event> Common<TSource>(IMappingExpression<TSource, Event> map, bool isReadOnly, bool isValid) => map
            .ForMember(m => m.Status, opt => opt.MapFrom(src => new Status { Id = "A" }))
            .ForMember(m => m.IsReadOnly, opt => opt.MapFrom(src => isReadOnly))
            .ForMember(m => m.Source, opt => opt.MapFrom(src => new Source
            {
                Delegate = config.Delegate ?? "Unassigned",
                Processor = config.Source
            }))
            .ForMember(m => m.CreatorUserName, opt => opt.MapFrom(src => config.CreatorUser))
            .ForMember(m => m.ValidatorUserName, opt => opt.MapFrom(src => isValid ? config.ValidatorUser : null));

        /// <summary>
        /// Priority is not used here; each map sets Classification from the same resolver
        /// separately.
        /// </summary>
        static Category ToCategory(TypeResolver type) => new Category
        {
            Type = new Type { Id = type.Type },
            Subtype = new Subtype { Id = type.SubType }
        };

        /// <summary>
        /// The managed parameters: the feed's uuid and whether it came from an alert or a jam.
        /// </summary>
        static List<Parameter> GetParams(string uuid, string origin) => new List<Parameter>
        {
            new Parameter("Uuid", uuid),
            new Parameter("Origin", origin)
        };

        /// <summary>
        /// Zero or negative values give a null StartTime value. For example, 1000 ms gives
        /// 1970-01-01 00:00:01 UTC.
        /// </summary>
        static DateTime? FromUnixMs(long ms) =>
            ms > 0 ? DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime : null;
    }
}
