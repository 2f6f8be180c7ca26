/*
 * Exposes segments with their styles, a colour lookup by position, and legend pairs of a float
 * value and an int colour.
 */
using LanraVia.Geo;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;

namespace LanraVia.Db.Style
{
	public interface ISegmentColors
	{
		Segments Segments { get; }
		List<SingleStyle> Styles { get; }
		int GetColor1(int pos);
		List<Tuple<float, int>> LegendValueColors { get; }
	}
}
