using System.IO;

namespace Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference
{
    /// <summary>
    /// Builds one KML document of points, paths and polygons.
    /// </summary>
    public interface IHelperKml
    {
        void Reset();
        void AddPoint(double latitude, double longitude, string description);
        void AddPoint(double latitude, double longitude, double elevation, string description);
        void AddPoint(double latitude, double longitude, string description, IconId icon);
        void AddPoint(double latitude, double longitude, double elevation, string description, IconId icon);
        void AddPoint(double latitude, double longitude, double elevation, string description, string icon, int heading);
        void AddShape(double[][] path, string description);
        void AddShape(double[][] path, string description, PathId pathId);
        void AddPolygon(double[][] polygon, string description);
        void AddPolygon(double[][] polygon, string description, PolygonId polygonId);
        void Save(Stream stream);
        void Save(string path);
    }
}
