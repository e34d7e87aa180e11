/*
 * Registers two AutoMapper maps, from a detailed segment to a measurement and from a measurement
 * to the collected DTO. Members not configured here are left to AutoMapper's same-name matching.
 */
using Braroro.Elvovia.TC.Libs.DataLayer.Mistic.Measuring;
using Braroro.Elvovia.TC.Libs.MapMatching.TomTom;
using Braroro.Elvovia.TC.Libs.Mapping.AutoMapper;
using Braroro.Elvovia.TC.Omnia.TomTomAdapter.Logic;

namespace Braroro.Elvovia.TC.Omnia.TomTomAdapter {
    /// <summary>
    /// Segment to measurement, measurement to the stored form.
    /// </summary>
    internal class MapperConfig : MapperConfigBase {
        protected override void OnRegisterMappings() {
            // The segment's CurrentSpeed fills Speed, which the measurement keeps in km/h.
            CreateMap<DetailedSegment, TomTomMeasurement>()
                .ForMember(m => m.Speed, opt => opt.MapFrom(src => src.CurrentSpeed));
            // TTime is routed to TravelTime by hand because the names differ.
            CreateMap<TomTomMeasurement, MeasurementCollectedDto>()
                .ForMember(m => m.TravelTime, opt => opt.MapFrom(src => src.TTime));
        }
    }
}
