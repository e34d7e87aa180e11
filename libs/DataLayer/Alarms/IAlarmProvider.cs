using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Libs.DataModels;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Alarms
{
    public interface IAlarmProvider
    {
        /// <summary>
        /// Each group holds the alarms of the device whose uid is its key.
        /// </summary>
        bool Insert(IEnumerable<IGrouping<string, Alarm>> value);
    }
}
