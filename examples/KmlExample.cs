using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Lib.SpatialReference.SharpKml;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Examples
{
    /// <summary>
    /// Reads lines "point|path|polygon;name;lat,lon[,alt] lat,lon ..." and prints the KML document,
    /// or saves it to the second argument.
    /// </summary>
    static class KmlExample
    {
        public static void Run(string[] args)
        {
            var factory = new UnityDependencyFactory();
            factory.UseSpatialReferenceSharpKml();
            var kml = factory.Resolve<IHelperKml>();
            foreach (var line in File.ReadAllLines(args[0]).Where(l => !string.IsNullOrWhiteSpace(l)))
            {
                var parts = line.Split(';');
                var points = parts[2].Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                    .ToArray();
                switch (parts[0])
                {
                    case "point":
                        kml.AddPoint(points[0][0], points[0][1], points[0].Length > 2 ? points[0][2] : 0, parts[1]);
                        break;
                    case "path":
                        kml.AddShape(points, parts[1]);
                        break;
                    case "polygon":
                        kml.AddPolygon(points, parts[1]);
                        break;
                }
            }
            if (args.Length > 1)
            {
                kml.Save(args[1]);
            }
            else
            {
                Console.WriteLine(kml);
            }
        }
    }
}
