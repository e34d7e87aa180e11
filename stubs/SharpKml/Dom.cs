// Stand-in for the SharpKml library (not served here): only the members that HelperKml and
// StyleRepository call, writing KML 2.2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SharpKml.Base;

namespace SharpKml.Dom
{
    public abstract class Element
    {
        internal static readonly XNamespace Kml = "http://www.opengis.net/kml/2.2";

        internal abstract XElement ToXml();

        /// <summary>
        /// An element named name holding the non-null contents; null when every content is null.
        /// </summary>
        internal static XElement Node(string name, params object[] contents)
        {
            var items = contents.Where(c => c != null).Select(c => c is double d ? d.ToString(CultureInfo.InvariantCulture) : c).ToArray();
            return items.Length == 0 ? null : new XElement(Kml + name, items);
        }
    }

    public enum Unit
    {
        Fraction,
        Pixel,
        InsetPixel
    }

    public class Hotspot : Element
    {
        public double X { get; set; }
        public double Y { get; set; }
        public Unit XUnits { get; set; }
        public Unit YUnits { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "hotSpot",
            new XAttribute("x", X.ToString(CultureInfo.InvariantCulture)),
            new XAttribute("y", Y.ToString(CultureInfo.InvariantCulture)),
            new XAttribute("xunits", Units(XUnits)),
            new XAttribute("yunits", Units(YUnits)));

        private static string Units(Unit unit) => unit == Unit.InsetPixel ? "insetPixels" : unit.ToString().ToLowerInvariant() + (unit == Unit.Pixel ? "s" : "");
    }

    public class IconStyle : Element
    {
        public double? Scale { get; set; }
        public double? Heading { get; set; }
        public IconLink Icon { get; set; }
        public Hotspot Hotspot { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "IconStyle",
            Node("scale", Scale), Node("heading", Heading), Node("Icon", Node("href", Icon?.Href)), Hotspot?.ToXml());

        public class IconLink
        {
            public IconLink(Uri href)
            {
                Href = href;
            }

            public Uri Href { get; }
        }
    }

    public class LabelStyle : Element
    {
        public double? Scale { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "LabelStyle", Node("scale", Scale));
    }

    public class LineStyle : Element
    {
        public Color32? Color { get; set; }
        public double? Width { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "LineStyle", Node("color", Color), Node("width", Width));
    }

    public class PolygonStyle : Element
    {
        public bool? Fill { get; set; }
        public bool? Outline { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "PolyStyle", Node("fill", Flag(Fill)), Node("outline", Flag(Outline)));

        internal static string Flag(bool? value) => value.HasValue ? (value.Value ? "1" : "0") : null;
    }

    public class BalloonStyle : Element
    {
        public Color32? BackgroundColor { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "BalloonStyle", Node("bgColor", BackgroundColor));
    }

    public class Style : Element
    {
        public string Id { get; set; }
        public IconStyle Icon { get; set; }
        public LabelStyle Label { get; set; }
        public LineStyle Line { get; set; }
        public PolygonStyle Polygon { get; set; }
        public BalloonStyle Balloon { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "Style",
            Id == null ? null : new XAttribute("id", Id),
            Icon?.ToXml(), Label?.ToXml(), Line?.ToXml(), Polygon?.ToXml(), Balloon?.ToXml());
    }

    public class Description
    {
        public string Text { get; set; }
    }

    public abstract class Geometry : Element
    {
    }

    public class Point : Geometry
    {
        public Vector Coordinate { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "Point", Node("coordinates", Coordinate));
    }

    public class CoordinateCollection : List<Vector>
    {
        public CoordinateCollection(IEnumerable<Vector> points)
            : base(points)
        {
        }

        internal XElement ToXml() => new XElement(Element.Kml + "coordinates", string.Join(" ", this));
    }

    public class LineString : Geometry
    {
        public CoordinateCollection Coordinates { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "LineString", Coordinates?.ToXml());
    }

    public class LinearRing : Geometry
    {
        public CoordinateCollection Coordinates { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "LinearRing", Coordinates?.ToXml());
    }

    public class OuterBoundary : Element
    {
        public LinearRing LinearRing { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "outerBoundaryIs", LinearRing?.ToXml());
    }

    public class Polygon : Geometry
    {
        public OuterBoundary OuterBoundary { get; set; }
        public bool Extrude { get; set; }

        internal override XElement ToXml() => new XElement(Kml + "Polygon",
            Node("extrude", PolygonStyle.Flag(Extrude)), OuterBoundary?.ToXml());
    }

    public abstract class Feature : Element
    {
        private readonly List<Style> styles = new List<Style>();

        public string Name { get; set; }
        public Description Description { get; set; }
        public bool? Visibility { get; set; }
        public Uri StyleUrl { get; set; }

        /// <summary>
        /// In this stub the same Style can be added to several features. SharpKml instead throws
        /// InvalidOperationException when the element already belongs to another parent.
        /// </summary>
        public void AddStyle(Style style)
        {
            styles.Add(style);
        }

        /// <summary>
        /// The feature's own elements in KML's order, then the given children.
        /// </summary>
        internal XElement ToXml(string name, params object[] children) => new XElement(Kml + name,
            Node("name", Name), Node("visibility", PolygonStyle.Flag(Visibility)),
            Description == null ? null : new XElement(Kml + "description", Description.Text),
            Node("styleUrl", StyleUrl?.OriginalString), styles.Select(s => s.ToXml()), children);
    }

    public class Placemark : Feature
    {
        public Geometry Geometry { get; set; }

        internal override XElement ToXml() => ToXml("Placemark", Geometry?.ToXml());
    }

    public class Document : Feature
    {
        private readonly List<Feature> features = new List<Feature>();

        /// <summary>
        /// In this stub a feature that already sits in another document is added again without
        /// complaint. SharpKml throws InvalidOperationException in that case.
        /// </summary>
        public void AddFeature(Feature feature)
        {
            features.Add(feature);
        }

        internal override XElement ToXml() => ToXml("Document", features.Select(f => f.ToXml()));
    }
}
