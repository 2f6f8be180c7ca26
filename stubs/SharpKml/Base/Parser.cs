// Replacement for SharpKml: reading KML text into the elements KmlManager uses (documents,
// folders, placemarks with point, line and multi geometries, styles and style maps), with
// System.Xml.Linq.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SharpKml.Dom;

namespace SharpKml.Base
{
    /// <summary>
    /// Reads only part of KML, unlike SharpKml's parser, which reads all of it. It keeps
    /// placemarks, folders and documents; point, line and multi geometries; and styles and style
    /// maps. A polygon, ring, model or track becomes a bare Geometry that holds its source XML. Any
    /// other element is dropped, and a kml root keeps only its first feature.
    /// </summary>
    public class Parser
    {
        internal static readonly XNamespace Kml22 = "http://www.opengis.net/kml/2.2";

        private bool _namespaces;

        /// <summary>
        /// The root element read by the last ParseString: a Kml for a &lt;kml&gt; document, the
        /// feature for a document that starts with one, else null.
        /// </summary>
        public Element Root { get; private set; }

        /// <summary>
        /// Reads a KML text. With namespaces set, only elements in the KML 2.2 namespace are
        /// read; without, elements are matched by their local name in any namespace (older KML
        /// versions, files without a namespace).
        /// </summary>
        public void ParseString(string xml, bool namespaces)
        {
            _namespaces = namespaces;
            XElement root = XDocument.Parse(xml).Root;
            if (Is(root, "kml"))
            {
                Root = new Kml { Feature = root.Elements().Select(ReadFeature).FirstOrDefault(f => f != null) };
            }
            else
            {
                Root = ReadFeature(root);
            }
        }

        private bool Is(XElement e, string name)
        {
            return e.Name.LocalName == name && (!_namespaces || e.Name.Namespace == Kml22);
        }

        private XElement Child(XElement e, string name)
        {
            return e.Elements().FirstOrDefault(c => Is(c, name));
        }

        private Feature ReadFeature(XElement e)
        {
            Feature feature;
            if (Is(e, "Placemark"))
            {
                Placemark placemark = new Placemark();
                placemark.Geometry = e.Elements().Select(ReadGeometry).FirstOrDefault(g => g != null);
                feature = placemark;
            }
            else if (Is(e, "Folder") || Is(e, "Document"))
            {
                Container container = Is(e, "Folder") ? new Folder() : new Document();
                foreach (XElement c in e.Elements())
                {
                    Feature child = ReadFeature(c);
                    if (child != null)
                    {
                        container.AddFeature(child);
                    }
                }
                feature = container;
            }
            else
            {
                return null;
            }

            feature.Name = Child(e, "name")?.Value;
            XElement description = Child(e, "description");
            if (description != null)
            {
                feature.Description = new Description { Text = description.Value };
            }
            feature.StyleUrl = ToUri(Child(e, "styleUrl")?.Value);
            foreach (XElement c in e.Elements())
            {
                StyleSelector style = ReadStyleSelector(c);
                if (style != null)
                {
                    feature.AddStyle(style);
                }
            }
            return feature;
        }

        private Geometry ReadGeometry(XElement e)
        {
            if (Is(e, "Point"))
            {
                return new Point { Coordinate = ReadCoordinates(Child(e, "coordinates")).FirstOrDefault() };
            }
            if (Is(e, "LineString"))
            {
                string tessellate = Child(e, "tessellate")?.Value.Trim();
                return new LineString
                {
                    Tessellate = tessellate == null ? (bool?)null : tessellate == "1" || tessellate == "true",
                    Coordinates = ReadCoordinates(Child(e, "coordinates"))
                };
            }
            if (Is(e, "MultiGeometry"))
            {
                MultipleGeometry multi = new MultipleGeometry();
                foreach (XElement c in e.Elements())
                {
                    Geometry child = ReadGeometry(c);
                    if (child != null)
                    {
                        multi.AddGeometry(child);
                    }
                }
                return multi;
            }
            if (Is(e, "Polygon") || Is(e, "LinearRing") || Is(e, "Model") || e.Name.LocalName == "Track" || e.Name.LocalName == "MultiTrack")
            {
                return new Geometry { Source = e };
            }
            return null;
        }

        /// <summary>
        /// "lon,lat[,alt]" tuples separated by white space.
        /// </summary>
        private CoordinateCollection ReadCoordinates(XElement e)
        {
            CoordinateCollection coordinates = new CoordinateCollection();
            if (e == null)
            {
                return coordinates;
            }
            string text = Regex.Replace(e.Value, @"\s*,\s*", ",");
            foreach (string tuple in text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = tuple.Split(',');
                if (parts.Length >= 2
                    && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon)
                    && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat))
                {
                    double? alt = null;
                    if (parts.Length >= 3 && double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double a))
                    {
                        alt = a;
                    }
                    coordinates.Add(new Vector(lat, lon, alt));
                }
            }
            return coordinates;
        }

        /// <summary>
        /// Of a style, only the icon colour, the icon href, the line colour and the line width are
        /// read. Label, polygon and balloon styles, icon scale and each pair's key are dropped,
        /// while SharpKml's parser keeps them.
        /// </summary>
        private StyleSelector ReadStyleSelector(XElement e)
        {
            string id = e.Attribute("id")?.Value;
            if (Is(e, "Style"))
            {
                Style style = new Style { Id = id };
                XElement icon = Child(e, "IconStyle");
                if (icon != null)
                {
                    string href = Child(icon, "Icon") is XElement link ? Child(link, "href")?.Value.Trim() : null;
                    style.Icon = new IconStyle
                    {
                        Color = Color32.Parse(Child(icon, "color")?.Value),
                        Icon = href == null ? null : new IconStyle.IconLink(ToUri(href))
                    };
                }
                XElement line = Child(e, "LineStyle");
                if (line != null)
                {
                    double? width = null;
                    if (double.TryParse(Child(line, "width")?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double w))
                    {
                        width = w;
                    }
                    style.Line = new LineStyle { Color = Color32.Parse(Child(line, "color")?.Value), Width = width };
                }
                return style;
            }
            if (Is(e, "StyleMap"))
            {
                StyleMapCollection map = new StyleMapCollection { Id = id };
                foreach (XElement pair in e.Elements().Where(c => Is(c, "Pair")))
                {
                    map.Add(new Pair { StyleUrl = ToUri(Child(pair, "styleUrl")?.Value) });
                }
                return map;
            }
            return null;
        }

        private static Uri ToUri(string text)
        {
            text = text?.Trim();
            return !string.IsNullOrEmpty(text) && Uri.TryCreate(text, UriKind.RelativeOrAbsolute, out Uri uri) ? uri : null;
        }
    }
}
