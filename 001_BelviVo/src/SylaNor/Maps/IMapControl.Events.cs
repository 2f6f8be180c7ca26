using OpenTK;
using OpenTK.Graphics.OpenGL4;

using LanraVia;
using QvX.Snippets;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World;
using LanraVia.Maps;
using QvX.Snippets.Funcs;
using QvX.Snippets.log;
using SylaNor.Maps.World.Draw;
using SylaNor.Maps.World.Shape;
using SylaNor.Maps.Dashboard;
using LanraVia.Db;
using SylaNor.Maps.Export;
using SylaNor.Maps.Source;
using SkiaSharp;
using LanraVia.Geo;
using QvX.Task;
using QvX.Directories;
using SylaNor.Maps.Scene;
using Qv7;
using LanraVia.Cyterix;
using LanraVia.Db.Snippets;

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
