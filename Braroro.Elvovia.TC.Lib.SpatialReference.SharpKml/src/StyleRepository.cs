/*
 * Builds the KML style definitions for icons, paths and polygons, and the relative URIs that point
 * placemarks at them. GetStyles creates nine styles, each Id made by GetId from an enum value. The
 * GetUri overloads pass the same enum value through GetIdUri to GetId, so a returned URI's
 * fragment equals the Id of the matching style. GetIconStyle builds a separate style with no Id,
 * taking its icon from a local file. No state is kept: each call builds new objects.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using System;
using SharpKmlBase = SharpKml.Base;
using SharpKmlDom = SharpKml.Dom;

namespace Braroro.Elvovia.TC.Lib.SpatialReference.SharpKml;

/// <summary>
/// Holds the shared styles and the references to them. A placemark's styleUrl only resolves if its
/// id came from the same GetId.
/// </summary>
public static class StyleRepository
{
    /// <summary>
    /// The trailing slash is needed because the icon paths are appended with no separator, so
    /// "shapes/bus.png" becomes ShapesUrl followed directly by "shapes/bus.png".
    /// </summary>
    public const string ShapesUrl = "http://maps.google.com/mapfiles/kml/";

    /// <summary>
    /// Color32 takes alpha, blue, green, red, matching KML's aabbggrr order. So (255, 0, 255, 255)
    /// is opaque yellow, (255, 0, 0, 255) is red and (255, 255, 0, 0) is blue.
    /// </summary>
    public static SharpKmlDom.Style[] GetStyles()
    {
        // A new array is built on each call, so callers get their own Style objects. It holds four
        // icon styles, three path styles and two polygon styles. The polygon styles have Fill off
        // and Outline on, so only the line colour and width show, over an opaque yellow balloon
        // background.
        return new[]
        {
            new SharpKmlDom.Style
            {
                // The hotspot places pixel (20, 2), counted from the image's lower-left corner, on
                // the coordinate.
                Id = GetId(IconId.Default),
                Icon = new SharpKmlDom.IconStyle
                {
                    Scale = 1,
                    Icon = new SharpKmlDom.IconStyle.IconLink(new Uri(
                        $"{ShapesUrl}pushpin/grn-pushpin.png")),
                    Hotspot = new SharpKmlDom.Hotspot
                    {
                        X = 20,
                        XUnits = SharpKmlDom.Unit.Pixel,
                        Y = 2,
                        YUnits = SharpKmlDom.Unit.Pixel
                    }
                }
            },
            new SharpKmlDom.Style
            {
                Id = GetId(IconId.Circle),
                Icon = new SharpKmlDom.IconStyle
                {
                    Scale = 0.8,
                    Icon = new SharpKmlDom.IconStyle.IconLink(new Uri(
                        $"{ShapesUrl}shapes/placemark_circle.png"))
                },
                Label = new SharpKmlDom.LabelStyle
                {
                    Scale = 0.6
                },
            },
            new SharpKmlDom.Style
            {
                Id = GetId(IconId.Node),
                Icon = new SharpKmlDom.IconStyle
                {
                    Scale = 1,
                    Icon = new SharpKmlDom.IconStyle.IconLink(new Uri(
                        $"{ShapesUrl}shapes/bus.png"))
                },
                Label = new SharpKmlDom.LabelStyle
                {
                    Scale = 0.6
                },
            },
            new SharpKmlDom.Style
            {
                Id = GetId(IconId.Camera),
                Icon = new SharpKmlDom.IconStyle
                {
                    Scale = 1,
                    Icon = new SharpKmlDom.IconStyle.IconLink(new Uri(
                        $"{ShapesUrl}shapes/caution.png"))
                },
                Label = new SharpKmlDom.LabelStyle
                {
                    Scale = 0.6
                },
            },
            new SharpKmlDom.Style
            {
                Id = GetId(PathId.Default),
                Line = new SharpKmlDom.LineStyle
                {
                    Color = new SharpKmlBase.Color32(255, 0, 255, 255),
                    Width = 4
                }
            },
            new SharpKmlDom.Style
            {
                Id = GetId(PathId.BetweenSelectedNodes),
                Line = new SharpKmlDom.LineStyle
                {
                    Color = new SharpKmlBase.Color32(255, 0, 0, 255),
                    Width = 4
                }
            },
            new SharpKmlDom.Style
            {
                Id = GetId(PathId.Between3SelectedNodes),
                Line = new SharpKmlDom.LineStyle
                {
                    Color = new SharpKmlBase.Color32(255, 255, 0, 0),
                    Width = 4
                }
            },
            new SharpKmlDom.Style
            {
                Id = GetId(PolygonId.Default),
                Line = new SharpKmlDom.LineStyle
                {
                    Color = new SharpKmlBase.Color32(255, 0, 0, 255),
                    Width = 2
                },
                Polygon = new SharpKmlDom.PolygonStyle
                {
                    Fill = false,
                    Outline = true
                },
                Balloon = new SharpKmlDom.BalloonStyle
                {
                    BackgroundColor = new SharpKmlBase.Color32(255, 0, 255, 255)
                },
            },
            new SharpKmlDom.Style
            {
                Id = GetId(PolygonId.Second),
                Line = new SharpKmlDom.LineStyle
                {
                    Color = new SharpKmlBase.Color32(255, 255, 0, 0),
                    Width = 2
                },
                Polygon = new SharpKmlDom.PolygonStyle
                {
                    Fill = false,
                    Outline = true
                },
                Balloon = new SharpKmlDom.BalloonStyle
                {
                    BackgroundColor = new SharpKmlBase.Color32(255, 0, 255, 255)
                }
            }
        };
    }

    /// <summary>
    /// Each overload fixes T to its own enum type, so GetId puts that type's name in the fragment.
    /// GetUri(PolygonId.Second) therefore resolves to the style built from GetId(PolygonId.Second),
    /// not to an icon or path style of the same member name.
    /// </summary>
    public static Uri GetUri(PolygonId id)
    {
        return GetIdUri(id);
    }

    /// <summary>
    /// Resolves against the four icon styles, whose Ids come from IconId values.
    /// </summary>
    public static Uri GetUri(IconId id)
    {
        return GetIdUri(id);
    }

    /// <summary>
    /// Resolves against the three line styles, whose Ids come from PathId values.
    /// </summary>
    public static Uri GetUri(PathId id)
    {
        return GetIdUri(id);
    }

    public static SharpKmlDom.Style GetIconStyle(string iconFile, int heading)
    {
        return new SharpKmlDom.Style
        {
            Icon = new SharpKmlDom.IconStyle 
            { 
                Heading = heading, 
                Icon = new SharpKmlDom.IconStyle.IconLink(new Uri($"file:///{iconFile}")),
                Scale = 0.7
            }
        };
    }

    /// <summary>
    /// typeof(T) formats as the full type name, so IconId.Default, PathId.Default and
    /// PolygonId.Default get distinct ids, each "&lt;full type name&gt; Default".
    /// </summary>
    private static string GetId<T>(T id)
    {
        // The enum value formats as its member name, such as "Between3SelectedNodes". A value with
        // no named member formats as its number. The space between type and member is part of the
        // Id, so it must also appear in every URI built from it.
        return string.Format("{0} {1}", typeof(T), id);
    }

    /// <summary>
    /// A fragment-only relative URI points at a style inside the same document.
    /// </summary>
    private static Uri GetIdUri<T>(T id)
    {
        // UriKind.Relative is required because "#..." has no scheme, and the single-argument Uri
        // constructor expects an absolute URI.
        return new Uri($"#{GetId(id)}", UriKind.Relative);
    }
}
