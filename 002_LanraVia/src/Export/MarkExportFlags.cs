/*
 * Export options as OR-able bits in two blocks, 0x1 to 0x4 and 0x800 to 0x80000; for example, Name
 * | Pos is 0x801.
 */
using System;

namespace LanraVia.Export
{
	[Flags]
	public enum MarkExportFlags
	{
		Name = 0x1,
		Profile = 0x2,
		Summary = 0x4,

		Pos = 0x800,
		PointName = 0x1000,
		Symbol = 0x2000,
		TotalDist = 0x4000,
		PartDist = 0x8000,
		Info = 0x10000,
		Coordinate = 0x20000,
		Time = 0x40000,
		Values = 0x80000
	}
}
