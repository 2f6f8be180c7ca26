/*
 * File kinds as single bits, so a filter can combine them; for example, Dem | Poi is 0x104. The
 * alias names share bits with the base names, so an alias cannot be told apart from its base at
 * run time, and ToString of such a value may return either name.
 */
using System;

namespace LanraVia.Files
{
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
		Video = 0x4000,
		QvfCache = 0x8000,
		OsmandSeed = 0x10000,
		ImportRender = 0x20000,
		OldVectormap = 0x40000,
		Qvroutes = 0x80000,
		// The names the program uses for the kinds above, and for groups of them.
		Pbf = OsmPbf,
		QvPackage = Package,
		Mapsforge = Vectormap,
		Image = Symbol,
		IconPngBmp = Symbol,
		LegacyPhoto = Photo,
		QvDatabase = QvmDb,
		SqliteDatabase = QvmDb,
		QvClouddb = QvmDb,
		Datafile = QvfCache
	}
}
