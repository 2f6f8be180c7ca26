using OpenTK;
using OpenTK.Graphics.OpenGL4;

using LanraVia;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World;
using LanraVia.Maps;
using SylaNor.Maps.World.Draw;
using SylaNor.Maps.World.Shape;
using SylaNor.Maps.Dashboard;
using LanraVia.Db;
using SylaNor.Maps.Export;
using SylaNor.Maps.Source;
using SkiaSharp;
using LanraVia.Geo;
using SylaNor.Maps.Scene;
using Qv7;
using LanraVia.Cyterix;

namespace SylaNor.Maps
{
	/// <summary>
	/// The content has been changed
	/// </summary>
	public delegate void MapControlContentChangedDelegate();

	public partial interface IMapControlQvx1
	{
		/// <summary>
		/// Maps, POIs, tracks, drawings, routes or waypoints has been added/changed/deleted
		/// </summary>
		event MapControlContentChangedDelegate OnContentChanged;
	}
}
