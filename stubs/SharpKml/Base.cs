// Stand-in for the SharpKml library (not served here): only the members that HelperKml and
// StyleRepository call, writing KML 2.2.
using System.Globalization;

namespace SharpKml.Base
{
    public class Vector
    {
        public Vector(double latitude, double longitude, double altitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public double Altitude { get; }

        /// <summary>
        /// KML writes a coordinate as lon,lat,alt.
        /// </summary>
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", Longitude, Latitude, Altitude);
    }

    /// <summary>
    /// A colour in KML's aabbggrr order.
    /// </summary>
    public struct Color32
    {
        private readonly byte alpha, blue, green, red;

        public Color32(byte alpha, byte blue, byte green, byte red)
        {
            this.alpha = alpha;
            this.blue = blue;
            this.green = green;
            this.red = red;
        }

        public override string ToString() => $"{alpha:x2}{blue:x2}{green:x2}{red:x2}";
    }
}
