/*
 * Checks that the IHelperKml from UseSpatialReferenceSharpKml builds a KML 2.2 document in which
 * each placemark's styleUrl names a Style in the same document. A point, a path and a polygon are
 * added, and the null shape and polygon add no placemark. Input pairs are latitude, longitude and
 * an optional altitude.
 */
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Lib.SpatialReference.SharpKml;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class KmlTests
    {
        [Fact]
        public void DocumentHoldsPlacemarksWithResolvableStyles()
        {
            var factory = new UnityDependencyFactory();
            factory.UseSpatialReferenceSharpKml();
            var kml = factory.Resolve<IHelperKml>();

            kml.AddPoint(45.5, 9.25, 10, "point", IconId.Camera);
            kml.AddShape(new[] { new[] { 45.0, 9.0 }, new[] { 46.0, 10.0, 5.0 } }, "path");
            kml.AddPolygon(new[] { new[] { 45.0, 9.0 }, new[] { 45.0, 10.0 }, new[] { 46.0, 9.0 } }, "polygon");
            kml.AddShape(null, "no path");
            kml.AddPolygon(null, "no polygon");

            // Elements are looked up in the KML 2.2 namespace, since unqualified names would match
            // nothing.
            XNamespace ns = "http://www.opengis.net/kml/2.2";
            var document = XDocument.Parse(kml.ToString());
            var styleIds = document.Descendants(ns + "Style").Select(s => (string)s.Attribute("id")).ToList();
            var placemarks = document.Descendants(ns + "Placemark").ToList();

            Assert.Equal(new[] { "point", "path", "polygon" }, placemarks.Select(p => p.Element(ns + "name").Value));
            Assert.All(placemarks, p => Assert.Contains(p.Element(ns + "styleUrl").Value.TrimStart('#'), styleIds));
            // Coordinates come out as longitude,latitude,altitude with 0 for a missing altitude:
            // (45.5, 9.25, 10) becomes "9.25,45.5,10". The three-point polygon is written with
            // exactly those three points.
            Assert.Equal(new[] { "9.25,45.5,10", "9,45,0 10,46,5", "9,45,0 10,45,0 9,46,0" },
                document.Descendants(ns + "coordinates").Select(c => c.Value));
        }
    }
}
