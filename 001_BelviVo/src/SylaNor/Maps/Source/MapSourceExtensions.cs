/*
 * Extension helpers for map items and renderer layers. GetRealPath resolves a stored map Url to an
 * existing local file and reports failures through an out message instead of throwing; IsAvailable
 * uses it only after cheaper checks. Other helpers classify a layer by its runtime type or draw
 * order. The rest convert between geographic areas and pixel rectangles, flipping rows as
 * BitmapSizePixel.Height minus y, so pixel-unit areas count rows upward from the bottom edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Geo;
using static LanraVia.Geo.Units;
using LanraVia.Localization;
using LanraVia.Maps.Projection;
using BelviVo;
using SylaNor.Maps.World;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Path = System.IO.Path;
using IMapControl = kG.IMapRenderer;

namespace SylaNor.Maps.Source
{
	public static class MapSourceExtensions
	{
		/// <summary>
		/// Every failure returns an empty string, with message saying why. Online maps return empty
		/// with an empty message. Paths starting with a fixed prefix are returned without an
		/// existence check.
		/// </summary>
		public static string GetRealPath(this MapItem mapItem, out string message)
		{
			message = string.Empty;
			if (mapItem.IsOnlineMap)
			{
				return string.Empty;
			}
			try
			{
				string realPath = Rootfolder.ToRealPath(mapItem.Url);
				string path = realPath;
				if (string.IsNullOrEmpty(path))
				{
					message = kG.lyn.QeBC(12966);
					return string.Empty;
				}
				if (path.StartsWith(kG.lyn.QeBC(1654)))
				{
					return path;
				}
				if (!File.Exists(path))
				{
					// Rewrites ':' and '\\' in the resolved path into this platform's volume and
					// directory separators, so a path stored with Windows separators can still
					// match.
					path = realPath.Replace(':', Path.VolumeSeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
				}
				// Only a bare file name with no folder part falls back to a search under the home
				// directory, which takes the first match.
				if (!File.Exists(path) && string.IsNullOrEmpty(Path.GetDirectoryName(realPath)))
				{
					path = QvxApp.FileOperations.GetFiles(QvxApp.HomeDir, realPath, false, true).FirstOrDefault()?.LocalPathFile;
				}
				if (File.Exists(path))
				{
					return path;
				}
				string directory = Path.GetDirectoryName(path);
				if (!Directory.Exists(directory))
				{
					message = kG.lyn.QeBC(13050) + directory;
					return string.Empty;
				}
				message = AppResources.MessageFileNotFound + kG.lyn.QeBC(13086) + mapItem.Url;
				return string.Empty;
			}
			catch (Exception ex)
			{
				message = ex.Message;
				return string.Empty;
			}
		}

		/// <summary>
		/// A null item is unavailable, with an empty message. Online and internal maps count as
		/// available without touching the disk.
		/// </summary>
		public static bool IsAvailable(this MapItem mapItem, out string message)
		{
			message = string.Empty;
			if (mapItem == null)
			{
				return false;
			}
			if (mapItem.IsOnlineMap || StandardMaps.IsInternal(mapItem))
			{
				return true;
			}
			if (mapItem.IsUrlFolder)
			{
				// The folder is the part of the Url before the first '{', so
				// "/tiles/{z}/{x}/{y}.png" gives "/tiles/". Split always yields at least one
				// element, so for folder items this branch decides the result.
				string folder = mapItem.Url.Split('{').FirstOrDefault();
				if (folder != null)
				{
					return Directory.Exists(folder);
				}
			}
			if (string.IsNullOrEmpty(mapItem.GetRealPath(out message)))
			{
				return false;
			}
			return true;
		}

		public static void ApplyCalibrationFiles(this MapItem mapItem)
		{
			try
			{
				// Only uncalibrated maps read side files: the projection file first, then the
				// world file's calibration points. Any exception is swallowed, leaving whatever
				// was already applied.
				if (!mapItem.Calibration.IsCalibrated)
				{
					PrjReader.ApplyProjFromPrjFile(mapItem);
					Worldfile.ApplyCalPointsFromWorldfile(mapItem);
				}
			}
			catch (Exception)
			{
			}
		}

		public static double GetAspectRatio(this IMapControl layer)
		{
			if (layer == null)
			{
				return 1.0;
			}
			// Uses the first tile area only. A pixel area 600 high and 800 wide gives 0.75, while
			// areas in other units give 1.0.
			LocationArea area = layer.GetTileAreas().First();
			double ratio = area.Height / area.Width;
			if (area.Unit == eUnits.Pixel)
			{
				return Math.Round(ratio, 2);
			}
			return 1.0;
		}

		public static bool IsEmptyWorld(this IMapControl layer)
		{
			return layer is EmptyWorld;
		}

		public static bool IsDemShading(this IMapControl layer)
		{
			return layer is DemShadingLayer;
		}

		public static IMapControl FindBaseLayer(this List<IMapControl> layers)
		{
			return layers.Find((IMapControl l) => l.IsBaseLayer());
		}

		public static bool IsBaseLayer(this IMapControl layer)
		{
			return layer.DrawOrder == 0 && layer.MarkEx.Datatype == EnumsConsts.eDatatypes.Map;
		}

		public static bool IsTileOrVectorSource(this IMapControl layer)
		{
			return layer is MercatorTileMapSource || layer is VectorMapSource;
		}

		/// <summary>
		/// Raster maps, local or web tiles, as against vector sources.
		/// </summary>
		public static bool IsRasterMap(this IMapControl layer)
		{
			return layer is RasterMapSource;
		}

		/// <summary>
		/// Whether the layer is shown in web Mercator, the grid that map tiles are cut on.
		/// </summary>
		public static bool CheckIsMercatorDisplay(this IMapControl layer)
		{
			// A null projection compares as an empty Id and so gives false.
			return layer.ProjectionMap is WebMercator || (layer.ProjectionMap?.Id ?? "").Contains("+proj=merc");
		}

		public static void SetMouseOver(this IMapControl layer, bool isMouseOver)
		{
			// Highlighting is left untouched while PMHighlightSelectedInMap is set, and for
			// DrawingLayerVbo layers.
			if (QvxApp.Settings.Maps.PMHighlightSelectedInMap)
			{
				return;
			}
			if (layer is DrawingLayerVbo)
			{
				return;
			}
			if (layer.RenderObjectScreen != null)
			{
				layer.RenderObjectScreen.IsMouseOver = isMouseOver;
			}
			RenderObjectTools.SetListMouseOver(layer.RenderObjectsWorld, isMouseOver);
		}

		public static bool IsChildOfMark(this IMapControl layer, object mark)
		{
			if (mark is CatEx || mark is FileEx)
			{
				if (layer.MarkEx.IsChildOf(mark as IMarkEx))
				{
					return true;
				}
			}
			return false;
		}

		public static Coordinate PixelToCoordinate(this IMapControl layer, CalibrationInfo.Point point)
		{
			// Flips the top-origin Y into a bottom-origin row, passed as the first Coordinate
			// value. Height 1000 and point (x 200, y 300) give (700, 200) in pixel units.
			return layer.ProjectCoordinate(new Coordinate(layer.BitmapSizePixel.Height - point.Y.Value, point.X.Value, eUnits.Pixel));
		}

		public static LocationArea ToPixelArea(this IMapControl layer, LocationArea area)
		{
			Rectangle rectangle = layer.ToPixelRectangle(area);
			// Converts the top-down rectangle to bottom-up rows: height 1000, Top 100 and Bottom
			// 400 give north 900 and south 600.
			int north = layer.BitmapSizePixel.Height - rectangle.Top;
			int south = layer.BitmapSizePixel.Height - rectangle.Bottom;
			return new LocationArea(north, rectangle.Left, south, rectangle.Right)
			{
				Unit = eUnits.Pixel
			};
		}

		public static Rectangle ToPixelRectangle(this IMapControl layer, LocationArea area)
		{
			// Samples corners and edge midpoints rather than corners alone, since a projected edge
			// may bulge between its corners. The bounding box of all eight points is truncated to
			// integers by the casts.
			float[] xs = new float[8];
			float[] ys = new float[8];
			layer.CoordinateToPixel(area.Northwest, out xs[0], out ys[0]);
			layer.CoordinateToPixel(area.NortCenter, out xs[1], out ys[1]);
			layer.CoordinateToPixel(area.Northeast, out xs[2], out ys[2]);
			layer.CoordinateToPixel(area.WestCenter, out xs[3], out ys[3]);
			layer.CoordinateToPixel(area.EastCenter, out xs[4], out ys[4]);
			layer.CoordinateToPixel(area.Southwest, out xs[5], out ys[5]);
			layer.CoordinateToPixel(area.SouthCenter, out xs[6], out ys[6]);
			layer.CoordinateToPixel(area.Southeast, out xs[7], out ys[7]);
			int minX = (int)xs.Min();
			int maxX = (int)xs.Max();
			int minY = (int)ys.Min();
			int maxY = (int)ys.Max();
			return new Rectangle(minX, minY, maxX - minX, maxY - minY);
		}

		public static LocationArea ToGeoArea(this IMapControl layer, LocationArea area)
		{
			// Only pixel areas are projected, taking the outermost of three points per side. Any
			// other unit returns the same instance unchanged.
			if (area.Unit == eUnits.Pixel)
			{
				Coordinate northwest = layer.ProjectCoordinate(area.Northwest);
				Coordinate southwest = layer.ProjectCoordinate(area.Southwest);
				Coordinate northeast = layer.ProjectCoordinate(area.Northeast);
				Coordinate southeast = layer.ProjectCoordinate(area.Southeast);
				Coordinate northCenter = layer.ProjectCoordinate(area.NortCenter);
				Coordinate southCenter = layer.ProjectCoordinate(area.SouthCenter);
				Coordinate westCenter = layer.ProjectCoordinate(area.WestCenter);
				Coordinate eastCenter = layer.ProjectCoordinate(area.EastCenter);
				LocationArea geoArea = new LocationArea();
				geoArea.North = new List<double> { northwest.Latitude, northeast.Latitude, northCenter.Latitude }.Max();
				geoArea.South = new List<double> { southwest.Latitude, southeast.Latitude, southCenter.Latitude }.Min();
				geoArea.West = new List<double> { northwest.Longitude, southwest.Longitude, westCenter.Longitude }.Min();
				geoArea.East = new List<double> { northeast.Longitude, southeast.Longitude, eastCenter.Longitude }.Max();
				geoArea.Unit = eUnits.Degree;
				geoArea.Level = area.Level;
				return geoArea;
			}
			return area;
		}
	}
}
