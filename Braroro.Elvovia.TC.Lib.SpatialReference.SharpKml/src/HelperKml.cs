/*
 * Builds a KML document in memory from points, lines and polygons, then writes it to a stream, a
 * file or a string. All state lives in one document field. Reset replaces it with an empty
 * document that carries the repository styles, each Add call appends one placemark, and placemarks
 * accumulate until the next Reset. Placemarks refer to styles by URI, so they rely on Reset having
 * added those styles. Saving does not clear the document, so it can be saved repeatedly.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpKmlBase = SharpKml.Base;
using SharpKmlDom = SharpKml.Dom;
using SharpKmlEngine = SharpKml.Engine;

namespace Braroro.Elvovia.TC.Lib.SpatialReference.SharpKml;

public class HelperKml : IHelperKml
{
    private SharpKmlDom.Document document;

    public HelperKml()
    {
        // Calling Reset here ensures the document exists before any Add or Save call.
        Reset();
    }

    public void Reset()
    {
        document = new SharpKmlDom.Document();

        // The repository styles are copied into each new document so that the StyleUrl values set
        // by the Add methods point to styles inside the same output.
        StyleRepository.GetStyles().ToList().ForEach(x => document.AddStyle(x));
    }

    public void AddPoint(double latitude, double longitude, string description)
    {
        AddPoint(latitude, longitude, 0, description, IconId.Default);
    }

    public void AddPoint(double latitude, double longitude, double elevation, string description)
    {
        AddPoint(latitude, longitude, elevation, description, IconId.Default);
    }

    public void AddPoint(double latitude, double longitude, string description, IconId icon)
    {
        AddPoint(latitude, longitude, 0, description, icon);
    }

    /// <summary>
    /// The three shorter overloads forward here, with elevation 0 and/or IconId.Default filled in.
    /// </summary>
    public void AddPoint(double latitude, double longitude, double elevation, string description, IconId icon)
    {
        var placemark = new SharpKmlDom.Placemark
        {
            Geometry = new SharpKmlDom.Point
            {
                Coordinate = new SharpKmlBase.Vector(latitude, longitude, elevation)
            }
        };
        placemark.Description = new SharpKmlDom.Description();
        placemark.Name = description;
        placemark.Visibility = true;
        placemark.StyleUrl = StyleRepository.GetUri(icon);
        document.AddFeature(placemark);
    }

    public void AddPoint(double latitude, double longitude, double elevation, string description, string icon, int heading)
    {
        var placemark = new SharpKmlDom.Placemark
        {
            Geometry = new SharpKmlDom.Point
            {
                Coordinate = new SharpKmlBase.Vector(latitude, longitude, elevation)
            }
        };
        placemark.Name = description;
        placemark.Visibility = true;
        // This overload always points at the default icon style. When an icon string is given, it
        // also attaches an inline style, built from that icon and the heading, to the placemark
        // itself.
        placemark.StyleUrl = StyleRepository.GetUri(IconId.Default);
        if (!string.IsNullOrWhiteSpace(icon))
        {
            placemark.AddStyle(StyleRepository.GetIconStyle(icon, heading));
        }
        document.AddFeature(placemark);
    }

    public void AddShape(double[][] path, string description)
    {
        AddShape(path, description, PathId.Default);
    }

    public void AddShape(double[][] path, string description, PathId pathId)
    {
        // A null path adds nothing, while an empty array still adds a placemark with no
        // coordinates.
        if (path == null)
        {
            return;
        }
        var coordinates = new List<SharpKmlBase.Vector>();
        for (var i = 0; i < path.Length; i++)
        {
            // Each entry needs at least latitude and longitude, or the indexing throws. A third
            // element is taken as elevation, otherwise 0, so {10.5, 20.25} becomes (10.5, 20.25,
            // 0).
            coordinates.Add(new SharpKmlBase.Vector(path[i][0], path[i][1], path[i].Length > 2 ? path[i][2] : 0));
        }

        var placemark = new SharpKmlDom.Placemark
        {
            Geometry = new SharpKmlDom.LineString
            {
                Coordinates = new SharpKmlDom.CoordinateCollection(coordinates)
            }
        };
        placemark.Name = description;
        placemark.StyleUrl = StyleRepository.GetUri(pathId);
        document.AddFeature(placemark);
    }

    public void AddPolygon(double[][] polygon, string description)
    {
        AddPolygon(polygon, description, PolygonId.Second);
    }

    public void AddPolygon(double[][] polygon, string description, PolygonId polygonId)
    {
        if (polygon == null)
        {
            return;
        }
        var coordinates = new List<SharpKmlBase.Vector>();
        for (var i = 0; i < polygon.Length; i++)
        {
            // Points follow the same rule as AddShape and form the outer ring in the order given.
            coordinates.Add(new SharpKmlBase.Vector(polygon[i][0], polygon[i][1], polygon[i].Length > 2 ? polygon[i][2] : 0));
        }

        var placemark = new SharpKmlDom.Placemark
        {
            Geometry = new SharpKmlDom.Polygon
            {
                OuterBoundary = new SharpKmlDom.OuterBoundary
                {
                    LinearRing = new SharpKmlDom.LinearRing
                    {
                        Coordinates = new SharpKmlDom.CoordinateCollection(coordinates)
                    }
                },
                Extrude = true
            }
        };
        placemark.Name = description;
        placemark.StyleUrl = StyleRepository.GetUri(polygonId);
        document.AddFeature(placemark);
    }

    public void Save(Stream stream)
    {
        SharpKmlEngine.KmlFile.Create(document, false).Save(stream);
    }

    public void Save(string path)
    {
        // GetDirectoryName is empty for a bare name such as "out.kml", so a directory is created
        // only when the path names one.
        if (!string.IsNullOrWhiteSpace(Path.GetDirectoryName(path)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }
        using (var stream = new FileStream(path, FileMode.Create))
        {
            Save(stream);
        }
    }

    public override string ToString()
    {
        using (var memoryStream = new MemoryStream())
        {
            Save(memoryStream);
            // Save leaves the position at the end of the data, so the stream is rewound before the
            // reader returns the full text.
            memoryStream.Seek(0, SeekOrigin.Begin);
            using (var reader = new StreamReader(memoryStream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
