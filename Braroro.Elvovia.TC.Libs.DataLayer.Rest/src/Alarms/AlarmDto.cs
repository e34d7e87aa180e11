/*
 * Carries one alarm in the shape sent to the REST service; AlarmMappings fills it from an Alarm,
 * with start and end times turned into UTC strings by ToStringUtc and the parameters numbered by
 * position.
 */
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Rest.Alarms
{
    public class AlarmDto
    {
        public string GUID { get; set; }
        public string Severity { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }
        public string StartTime { get; set; }
        public string UpdateTime { get; set; }
        public string EndTime { get; set; }
        public string Description { get; set; }
        public List<AlarmParameterDto> AlarmParameters { get; set; }
        public bool Acknowledged { get; set; }
        public bool Blocked { get; set; }
    }
}
