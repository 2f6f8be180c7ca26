using System;
using System.Xml;
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx
{
    /// <summary>
    /// A GPX document over an IXmlSource. A source with data is read on construction into a
    /// v1_0.gpx or v1_1.gpxType, as the namespace of the root element says; Save writes Gpx back.
    /// </summary>
    public class GpxDocument
    {
        private IXmlSource _source;
        private object _gpx;

        public GpxDocument(IXmlSource source)
        {
            _source = source ?? throw new ArgumentNullException(nameof(source));
            if (_source.HasData)
                Load();
        }

        public GpxVersion Version { get; private set; }

        /// <summary>
        /// The root object; setting a v1_0.gpx or v1_1.gpxType sets Version with it.
        /// </summary>
        public object Gpx
        {
            get => _gpx;
            set
            {
                _gpx = value;
                Version = value is v1_1.gpxType ? GpxVersion.Gpxv1_1 : value is v1_0.gpx ? GpxVersion.Gpxv1_0 : GpxVersion.Unknown;
            }
        }

        private void Load()
        {
            using (XmlReader reader = _source.GetReader())
            {
                reader.MoveToContent();
                if (reader.LocalName != "gpx")
                    throw new InvalidOperationException("No gpx document, root element: " + reader.LocalName);
                switch (reader.NamespaceURI)
                {
                    case v1_0.gpx.GpxNamespace:
                        Gpx = new XmlSerializer(typeof(v1_0.gpx)).Deserialize(reader);
                        break;
                    case v1_1.gpxType.GpxNamespace:
                        Gpx = new XmlSerializer(typeof(v1_1.gpxType)).Deserialize(reader);
                        break;
                    default:
                        throw new InvalidOperationException("Unknown gpx namespace: " + reader.NamespaceURI);
                }
            }
        }

        public void Save()
        {
            if (_source == null)
                throw new InvalidOperationException("The document is closed.");
            if (_gpx == null)
                throw new InvalidOperationException("No gpx to save.");
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", Version == GpxVersion.Gpxv1_0 ? v1_0.gpx.GpxNamespace : v1_1.gpxType.GpxNamespace);
            using (XmlWriter writer = _source.GetWriter())
            {
                new XmlSerializer(_gpx.GetType()).Serialize(writer, _gpx, namespaces);
            }
        }

        /// <summary>
        /// Lets go of the source; the source itself is closed by its owner.
        /// </summary>
        public void Close()
        {
            _source = null;
        }
    }
}
