/*
 * A Flat3DNoAlt that adds no behaviour of its own beyond construction.
 */
using LanraVia.Maps;
using LanraVia.Geo;
using BelviVo;

namespace SylaNor.Maps.World.Shape
{
	public class FlatOrtho : Flat3DNoAlt
	{
		public FlatOrtho (WorldMap2 m) : base (m)
		{
		}
	}
}
