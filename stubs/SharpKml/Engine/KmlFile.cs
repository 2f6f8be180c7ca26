// Replacement for SharpKml: a KML document as KmlManager creates, reads and saves it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SharpKml.Base;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    public class KmlFile
    {
        private KmlFile(Element root)
        {
            Root = root;
        }

        public Element Root { get; }

        /// <summary>
        /// Every style and style map with an id, anywhere in the document.
        /// </summary>
        public IEnumerable<StyleSelector> Styles
        {
            get
            {
                Feature top = Root is Kml kml ? kml.Feature : Root as Feature;
                return Features(top).SelectMany(f => f.Styles).Where(s => !string.IsNullOrEmpty(s.Id)).ToList();
            }
        }

        /// <summary>
        /// With duplicate set, the file holds its own copy of the element tree.
        /// </summary>
        public static KmlFile Create(Element root, bool duplicate)
        {
            if (duplicate && root != null)
            {
                Parser parser = new Parser();
                parser.ParseString(KmlWriter.Write(root).ToString(), false);
                root = parser.Root;
            }
            return new KmlFile(root);
        }

        public void Save(Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, CloseOutput = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                KmlWriter.Write(Root).Save(writer);
            }
        }

        private static IEnumerable<Feature> Features(Feature feature)
        {
            if (feature == null)
            {
                yield break;
            }
            yield return feature;
            if (feature is Container container)
            {
                foreach (Feature child in container.Features.SelectMany(Features))
                {
                    yield return child;
                }
            }
        }
    }
}
