// Replacement for SharpKml: writing the elements KmlManager builds as KML 2.2 text, with
// System.Xml.Linq.
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SharpKml.Base;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    /// <summary>
    /// Writes only the element kinds the parser reads, unlike SharpKml's serializer, which handles
    /// all of KML. Output is KML 2.2 with each element in the KML namespace. A geometry of another
    /// kind is written as a copy of the XML it was read from.
    /// </summary>
    internal static class KmlWriter
    {
        private static readonly XNamespace Ns = "http://www.opengis.net/kml/2.2";

        public static XDocument Write(Element root)
        {
            XElement xml = root is Kml kml ? new XElement(Ns + "kml", kml.Feature == null ? null : WriteFeature(kml.Feature)) : WriteFeature((Feature)root);
            return new XDocument(new XDeclaration("1.0", "utf-8", null), xml);
        }

        private static XElement WriteFeature(Feature feature)
        {
            string name = feature is Placemark ? "Placemark" : feature is Document ? "Document" : "Folder";
            XElement e = new XElement(Ns + name);
            if (feature.Name != null)
            {
                e.Add(new XElement(Ns + "name", feature.Name));
            }
            if (feature.Description?.Text != null)
            {
                e.Add(new XElement(Ns + "description", feature.Description.Text));
            }
            if (feature.StyleUrl != null)
            {
                e.Add(new XElement(Ns + "styleUrl", feature.StyleUrl.OriginalString));
            }
            foreach (StyleSelector style in feature.Styles)
            {
                e.Add(WriteStyle(style));
            }
            if (feature is Placemark placemark && placemark.Geometry != null)
            {
                e.Add(WriteGeometry(placemark.Geometry));
            }
            if (feature is Container container)
            {
                e.Add(container.Features.Select(WriteFeature));
            }
            return e;
        }

        private static XElement WriteStyle(StyleSelector selector)
        {
            if (selector is StyleMapCollection map)
            {
                return new XElement(Ns + "StyleMap", Id(map),
                    map.Select(p => new XElement(Ns + "Pair", p.StyleUrl == null ? null : new XElement(Ns + "styleUrl", p.StyleUrl.OriginalString))));
            }
            Style style = (Style)selector;
            XElement e = new XElement(Ns + "Style", Id(style));
            if (style.Icon != null)
            {
                e.Add(new XElement(Ns + "IconStyle",
                    style.Icon.Color == null ? null : new XElement(Ns + "color", style.Icon.Color.Value.ToString()),
                    style.Icon.Icon?.Href == null ? null : new XElement(Ns + "Icon", new XElement(Ns + "href", style.Icon.Icon.Href.OriginalString))));
            }
            if (style.Line != null)
            {
                e.Add(new XElement(Ns + "LineStyle",
                    style.Line.Color == null ? null : new XElement(Ns + "color", style.Line.Color.Value.ToString()),
                    style.Line.Width == null ? null : new XElement(Ns + "width", Number(style.Line.Width.Value))));
            }
            return e;
        }

        private static XAttribute Id(StyleSelector style)
        {
            return style.Id == null ? null : new XAttribute("id", style.Id);
        }

        private static XElement WriteGeometry(Geometry geometry)
        {
            switch (geometry)
            {
                case Point point:
                    return new XElement(Ns + "Point", new XElement(Ns + "coordinates", point.Coordinate == null ? "" : Tuple(point.Coordinate)));
                case LineString line:
                    return new XElement(Ns + "LineString",
                        line.Tessellate == null ? null : new XElement(Ns + "tessellate", line.Tessellate.Value ? "1" : "0"),
                        new XElement(Ns + "coordinates", line.Coordinates == null ? "" : string.Join(" ", line.Coordinates.Select(Tuple))));
                case MultipleGeometry multi:
                    return new XElement(Ns + "MultiGeometry", multi.Geometry.Select(WriteGeometry));
                default:
                    // A geometry with no kept XML gives null, and XContainer.Add ignores null, so
                    // nothing is written for it.
                    return geometry.Source == null ? null : new XElement(geometry.Source);
            }
        }

        private static string Tuple(Vector v)
        {
            return Number(v.Longitude) + "," + Number(v.Latitude) + (v.Altitude.HasValue ? "," + Number(v.Altitude.Value) : "");
        }

        private static string Number(double d)
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
