using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.DataLayer.Topology;
using Braroro.Elvovia.TC.Libs.MapMatching;
using Braroro.Elvovia.TC.Libs.MapMatching.TomTom;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis.Framework;
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace Examples
{
    sealed class MapMatchingFactory : DependencyFactoryBase<MapMatchingFactory>
    {
        protected override void OnInitialize()
        {
            this.UseMapMatching();
        }
    }

    /// <summary>
    /// Loads the network from the database, matches a route-details JSON file and prints the
    /// segment results as XML; the second argument is the maximum arc distance in metres.
    /// </summary>
    static class MapMatchingExample
    {
        public static void Run(string[] args)
        {
            var topology = MapMatchingFactory.Instance.Resolve<ITopologyAgent>();
            var router = MapMatchingFactory.Instance.Resolve<IMapMatchingRouter>();
            router.Load(args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 30, topology.SelectNodes(), topology.SelectArcs());
            var results = router.ResolveTomTom(File.ReadAllText(args[0]));
            new XmlSerializer(typeof(SegmentResult[])).Serialize(Console.Out, results);
            Console.WriteLine();
        }
    }
}
