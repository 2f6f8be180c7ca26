/*
 * Keeps XML text in memory: readers parse the current Xml; a writer fills a fresh buffer, so its
 * output shows in Xml only once the writer is flushed and Close runs.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace LanraVia.Xml.Sources
{
    /// <summary>
    /// XML held in a string. What is written replaces Xml when the source is closed.
    /// </summary>
    public class XmlStringSource : IXmlSource
    {
        private StringBuilder _written;

        public XmlStringSource(string xml)
        {
            Xml = xml;
        }

        public string Xml { get; private set; }

        public bool IsReadOnly => false;

        public bool HasData => !string.IsNullOrEmpty(Xml);

        public XmlReader GetReader()
        {
            // StringReader rejects null, so this needs Xml to be set.
            return XmlReader.Create(new StringReader(Xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreWhitespace = true });
        }

        public XmlWriter GetWriter()
        {
            _written = new StringBuilder();
            return XmlWriter.Create(_written, new XmlWriterSettings { Indent = true });
        }

        public void Close()
        {
            // Without a GetWriter since the last Close, Xml stays unchanged.
            if (_written != null)
            {
                Xml = _written.ToString();
                _written = null;
            }
        }
    }
}
