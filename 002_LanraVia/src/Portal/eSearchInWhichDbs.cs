/*
 * Databases to search, as bits. All is 0x7C (124), covering only Wps through Qmvs, so
 * Destinations, Favourites and every bit from Categories up lie outside it.
 */
using System;

namespace LanraVia.Portal
{
	[Flags]
	public enum eSearchInWhichDbs
	{
		None = 0,
		Destinations = 0x01,
		Favourites = 0x02,
		Wps = 0x04,
		Tracks = 0x08,
		Routes = 0x10,
		Maps = 0x20,
		Qmvs = 0x40,
		Categories = 128,
		Projects = 256,
		Dbs = 512,
		Drawings = 1024,
		Photos = 2048,
		All = Wps | Tracks | Routes | Maps | Qmvs
	}
}
