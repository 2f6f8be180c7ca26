using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OpenTK;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Maps.Projection;
using SylaNor.Maps.Export;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World;
using SylaNor.Maps.World.Draw;
using SylaNor.Maps.World.Shape;
using Internals;
using MapLayer = kG.IMapRenderer;

// MapControl only, basic interface
namespace SylaNor.Maps
{
	public partial interface IMapControlQvx1
	{
		/// <summary>
		/// Layers currently held by the map control.
		/// </summary>
		Layers Layer { get; }

		/// <summary>
		/// Current tile level of the view.
		/// </summary>
		int Level { get; }

		/// <summary>
		/// The params arrays allow one or several layers or marks per call; an empty call passes an
		/// empty array.
		/// </summary>
		void AddLayers(params MapLayer[] layers);
		void RemoveLayers(params MapLayer[] oldlayers);
		void UpdateLayers(WhatsChanging topic, Selection selection);
		void OnSelectedLayerChanging(MapLayer selectedLayer);
		void AddPois(params LanraVia.Db.IMarkEx[] pois);
		void RemovePois(params LanraVia.Db.IMarkEx[] pois);
		void AddMaps(params LanraVia.Db.IMarkEx[] maps);
		void RemoveMaps(params LanraVia.Db.IMarkEx[] maps);
		/// <summary>
		/// Marks already loaded into the map, filtered by data type.
		/// </summary>
		List<IMarkEx> GetLoadedMarks(EnumsConsts.eDatatypes type);
		void Dispose();
		/// <summary>
		/// Registers an object to be disposed together with the map control.
		/// </summary>
		void AddDisposable(IDisposable ball);
		LanraVia.ReportProgressDelegate ReportProgress { get; }

#pragma warning disable 0618
		void RenderLoopController(eRenderLoopFlags flags);
#pragma warning restore 0618

		/// <summary>
		/// Requests render loop work given as eRenderLoopFlags, together with the current mouse and
		/// key state.
		/// </summary>
		void RenderLoopController(eRenderLoopFlags flags, CurrentMouseKeysStatus mouse);

		/// <summary>
		/// Render picture and save it
		/// </summary>
		/// <param name="parameter">The destination specified parameter, eg. path to map, some options</param>
		/// <param name="directSave">Directly background saving or first to gui</param>
		Task ExportMap(MapExportParameter parameter, bool directSave);

		/// <summary>
		/// Draw manager handling interactive drawing in the map.
		/// </summary>
		SylaNor.Maps.World.Draw.DrawManager DrawInMap { get; }
		IWorldShape WorldShape { get; }
		Worldmodes Worldmode { get; set; }
		bool Active { get; set; }
		float Zoom { get; set; }
		float AltWorld { get; set; }
		Coordinate Center { get; set; }
		/// <summary>
		/// GeoCursor, GeoMouse and MyLocation are separate positions; MyLocation is write only.
		/// </summary>
		Coordinate GeoCursor { get; set; }
		Coordinate GeoMouse { get; set; }
		Coordinate MyLocation { set; }
		LocationArea CurrentMapDetail { get; set; }
		/// <summary>
		/// Both resolutions depend on the current zoom and viewport.
		/// </summary>
		double ResolutionMeterPerPixel { get; }
		double ResolutionDegreePerPixel { get; }
		float ViewDirection { get; set; }

		/// <summary>
		/// Show the given area
		/// </summary>
		/// <param name="la">coordinate top =  north, bottom = south, left = west, right = east</param>
		void SetMapView(LocationArea la);

		/// <summary>
		/// Converts between world space and screen pixels; ScreenToWorld takes integer pixel
		/// positions.
		/// </summary>
		Vector2 WorldToScreen(Vector3 world);
		Vector3 ScreenToWorld(int x, int y);

		int UniqueId { get; }

		/// <summary>
		/// Viewport size in pixels.
		/// </summary>
		Vector2 ViewportSize { get; }

		void SetFocus();
	}
}
