/*
 * XML store that gives a reader and a writer, with read-only and has-data checks and Close.
 */
using System.Xml;

namespace LanraVia.Xml
{
	public interface IXmlSource
	{
		bool IsReadOnly { get; }
		bool HasData { get; }
		XmlReader GetReader();
		XmlWriter GetWriter();
		void Close();
	}
}
