/*
 * Registers the AutoMapper maps that turn alarm data models into the REST DTOs. A collection maps
 * its Items to Alarms, each alarm maps its fields to the DTO names, with start and end times
 * written as UTC strings, and each parameter maps its Key to Parameter. Once an alarm's parameters
 * are mapped, an after-map step numbers them in list order.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Mapping.AutoMapper;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Rest.Alarms
{
    public class AlarmMappings : MapperConfigBase
    {
        protected override void OnRegisterMappings()
        {
            CreateMap<Parameter, AlarmParameterDto>()
                .ForMember(m => m.Parameter, opt => opt.MapFrom(src => src.Key));

            CreateMap<Alarm, AlarmDto>()
                .ForMember(m => m.GUID, opt => opt.MapFrom(src => src.Uid))
                .ForMember(m => m.Code, opt => opt.MapFrom(src => src.Code))
                .ForMember(m => m.StartTime, opt => opt.MapFrom(src => src.StartTime.ToStringUtc()))
                .ForMember(m => m.EndTime, opt => opt.MapFrom(src => src.EndTime.ToStringUtc()))
                .ForMember(m => m.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(m => m.Acknowledged, opt => opt.MapFrom(src => src.IsAcknowledged))
                .ForMember(m => m.Blocked, opt => opt.MapFrom(src => src.IsBlocked))
                .ForMember(m => m.AlarmParameters, opt => opt.MapFrom(src => src.Parameters))
                .AfterMap((src, dest) => SetProgressId(dest.AlarmParameters));

            CreateMap<AlarmCollection, AlarmCollectionDto>()
                .ForMember(m => m.Alarms, opt => opt.MapFrom(src => src.Items));
        }


        /// <summary>
        /// Numbers the mapped parameters from 1 in list order, so a list of three gets ProgressId
        /// 1, 2 and 3.
        /// </summary>
        private static void SetProgressId(
            List<AlarmParameterDto> parameters)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                parameters[i].ProgressId = i + 1;
            }
        }
    }
}
