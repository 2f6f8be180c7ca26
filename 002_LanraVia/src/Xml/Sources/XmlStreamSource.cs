/*
 * Wraps a Stream for XML readers and writers built with their close options off, so disposing them
 * leaves it usable; Close only flushes.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace LanraVia.Xml.Sources
{
    /// <summary>
    /// XML read from or written to a stream. The stream stays open: it belongs to the caller.
    /// </summary>
    public class XmlStreamSource : IXmlSource
    {
        private Stream _stream;

        public XmlStreamSource(Stream stream)
        {
            _stream = stream;
        }

        public bool IsReadOnly => !_stream.CanWrite;

        /// <summary>
        /// A readable non-seekable stream always counts as having data; a seekable one only before
        /// its end, e.g. Position 10 of Length 10 gives false.
        /// </summary>
        public bool HasData => _stream.CanRead && (!_stream.CanSeek || _stream.Length > _stream.Position);

        public XmlReader GetReader()
        {
            return XmlReader.Create(_stream, new XmlReaderSettings { CloseInput = false, DtdProcessing = DtdProcessing.Ignore, IgnoreWhitespace = true });
        }

        public XmlWriter GetWriter()
        {
            // UTF8Encoding(false) writes no byte order mark.
            return XmlWriter.Create(_stream, new XmlWriterSettings { CloseOutput = false, Indent = true, Encoding = new UTF8Encoding(false) });
        }

        public void Close()
        {
            if (_stream.CanWrite)
                _stream.Flush();
        }
    }
}
