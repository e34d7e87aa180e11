/*
 * Holds the alarms that are serialized together as one REST request body.
 */
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Rest.Alarms
{
    public class AlarmCollectionDto
    {
        public List<AlarmDto> Alarms { get; set; }
    }
}
