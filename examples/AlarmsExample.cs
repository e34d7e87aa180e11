/*
 * Command-line example that reads alarms per device from the JSON file named by the first
 * argument. It inserts them through the single alarm provider registered by the REST data layer
 * and prints the insert result.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.DataLayer.Alarms;
using Braroro.Elvovia.TC.Libs.DataLayer.Rest;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis.Framework;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft.Config;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Examples
{
    sealed class AlarmsFactory : DependencyFactoryBase<AlarmsFactory>
    {
        protected override void OnInitialize()
        {
            this.RegisterConfig<RestClientConfiguration, RestClientConfiguration>();
            this.UseDataLayerRest();
        }
    }

    /// <summary>
    /// Reads {"device uid": [alarm, ...], ...} and inserts each device's alarms over REST.
    /// </summary>
    static class AlarmsExample
    {
        public static void Run(string[] args)
        {
            var devices = JsonConvert.DeserializeObject<Dictionary<string, List<Alarm>>>(File.ReadAllText(args[0]));
            // Single throws unless exactly one provider is registered.
            var provider = AlarmsFactory.Instance.Resolve<IEnumerable<IAlarmProvider>>().Single();
            // Flattens to (device, alarm) pairs and regroups them by device, so a device with an
            // empty list forms no group.
            var groups = devices.SelectMany(d => d.Value.Select(alarm => (d.Key, alarm))).GroupBy(x => x.Key, x => x.alarm);
            Console.WriteLine($"Insert: {provider.Insert(groups)}");
        }
    }
}
