// Stand-in for the SharpKml library (not served here): only the members that HelperKml calls.
using System.IO;
using System.Xml.Linq;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    public class KmlFile
    {
        private readonly Element root;

        private KmlFile(Element root)
        {
            this.root = root;
        }

        public static KmlFile Create(Element root, bool duplicates) => new KmlFile(root);

        /// <summary>
        /// Writes the whole KML 2.2 document; the stream stays open.
        /// </summary>
        public void Save(Stream stream)
        {
            new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(Element.Kml + "kml", root.ToXml()))
                .Save(stream);
        }
    }
}
