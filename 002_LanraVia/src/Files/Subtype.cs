using System;

namespace LanraVia.Files
{
	/// <summary>
	/// Flags, one bit per file kind, so a file or filter can combine several kinds.
	/// </summary>
	[Flags]
	public enum Subtype
	{
		None = 0x0,
		Rastermap = 0x1,
		Vectormap = 0x2,
		Dem = 0x4,
		MarksImport = 0x8,
		Qv5db = 0x10,
		QvmDb = 0x20,
		Package = 0x40,
		Routing = 0x80,
		Poi = 0x100,
		RenderthemeZip = 0x200,
		OsmPbf = 0x400,
		Symbol = 0x800,
		Photo = 0x1000,
		RAW = 0x2000,
		Video = 0x4000
	}
}
