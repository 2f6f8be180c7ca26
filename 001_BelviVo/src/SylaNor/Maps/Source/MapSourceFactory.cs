/*
 * Turns map files into MapItem records, and MapItem records into renderer layers. ImportMap picks
 * a reader by the lower-cased file extension, falling back to SQLite and DEM content checks, then
 * stores the path through Rootfolder.ToQvmPath and resets Id. At display time CheckMapAvailable
 * applies account checks and rewrites a local item's Url to its resolved real path.
 * CreateMapControl tests that Url with File.Exists, chooses a renderer by the same kind of
 * dispatch and calls Init on it with the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Dems;
using LanraVia.Files;
using LanraVia.Localization;
using LanraVia.Cyterix;
using BelviVo;
using SylaNor.Maps.Dems;
using SylaNor.Maps.Source.Cal;
using SylaNor.Maps.Source.Sqlite;
using SQLite;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Path = System.IO.Path;
using MessageBoxType = Eto.Forms.MessageBoxType;
using IMapControl = kG.IMapRenderer;

namespace SylaNor.Maps.Source
{
	public class MapSourceFactory
	{
		public enum Capabilities
		{
			GlobeMainMap = 1
		}

		/// <summary>
		/// Runs ImportMap on a thread-pool thread, so reportprogress is invoked off the caller's
		/// thread and any import exception surfaces at the await.
		/// </summary>
		public static async Task<MapItem> ImportMapAsync(string mapfile, ReportProgressDelegate reportprogress)
		{
			MapItem newmap = null;
			await Task.Run(() => newmap = MapSourceFactory.ImportMap(mapfile, reportprogress));
			return newmap;
		}

		/// <summary>
		/// Lists the files on disk that make up a map. For online maps that is the tile cache file;
		/// otherwise it is files found beside the resolved map path. An empty list means nothing
		/// was found.
		/// </summary>
		public static List<string> GetMapFiles(IMarkEx markEx)
		{
			List<string> list = new List<string>();
			IFileOperations fileOperations = QvxApp.FileOperations;
			MapItem mapItem = markEx.Mark as MapItem;
			if (mapItem.IsOnlineMap)
			{
				string text = QvxApp.DatabaseFactory.GetTileCacheName(mapItem);
				if (fileOperations.FileExists(text))
				{
					list.Add(text);
				}
			}
			else
			{
				string path = mapItem.GetRealPath(out var _);
				if (!string.IsNullOrEmpty(path))
				{
					string directory = Path.GetDirectoryName(path);
					string directoryName = Path.GetDirectoryName(directory);
					string extension = Path.GetExtension(path).ToLower();
					string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
					if (!fileOperations.DirectoryExists(directory))
					{
						return list;
					}
					if (!fileOperations.FileExists(path))
					{
						return list;
					}
					// For this extension, and for maps whose folder sits directly in the package
					// root, the whole folder belongs to the map. Otherwise only files in that
					// folder matching the base name plus a fixed pattern are taken.
					if (extension == kG.lyn.QeBC(10720))
					{
						list.Add(directory);
					}
					else if (directoryName.EqualCaseInvariant(QvxApp.PackageRoot))
					{
						list.Add(directory);
					}
					else
					{
						IEnumerable<string> collection = from f in fileOperations.GetFiles(directory, fileNameWithoutExtension + kG.lyn.QeBC(12584), false, false)
							select f.LocalPathFile;
						list.AddRange(collection);
					}
				}
			}
			return list;
		}

		public static MapItem ImportMap(string mapfile, ReportProgressDelegate reportprogress)
		{
			try
			{
				MapItem result;
				string extension = Path.GetExtension(mapfile).ToLower();
				// Progress is reported at 0, naming the file, before any reader runs.
				reportprogress(kG.lyn.QeBC(12592) + mapfile, eReportStatus.Info, 0);
				if (extension == kG.lyn.QeBC(12620))
				{
					result = new QmzReader().Import(mapfile, reportprogress);
				}
				else if (extension == kG.lyn.QeBC(12632))
				{
					result = MapsforgeHelpers.Import(mapfile);
				}
				else if (extension == kG.lyn.QeBC(12644))
				{
					// Opens the file only to take the MapItem held in VectorMap.Map; the using
					// block disposes the VectorMap afterwards.
					using (VectorMap vectorMap = new VectorMap(new SQLiteConnectionEx(mapfile, true, false)))
					{
						vectorMap.OpenForRead(null, null);
						result = vectorMap.Map;
						result.Id = 0;
					}
				}
				else if (extension == kG.lyn.QeBC(10720))
				{
					result = CalConverter.LoadMapItem(mapfile);
					new QbrMapReader().CreateMapItem(mapfile, result);
					// Raster formats share one path: calibration from the converter, details from
					// the format reader, an uncalibrated image's world and .prj files, then Layer 10.
					result.ApplyCalibrationFiles();
					result.Layer = 10;
				}
				else if (extension == kG.lyn.QeBC(12656))
				{
					result = CalConverter.LoadMapItem(mapfile);
					new EcwMapReader(mapfile).CreateMapItem(result);
					result.ApplyCalibrationFiles();
					result.Layer = 10;
				}
				else if (extension == kG.lyn.QeBC(12680) || extension == kG.lyn.QeBC(12692))
				{
					result = CalConverter.LoadMapItem(mapfile);
					// The TIFF reader is disposed as soon as it has filled the item, before
					// calibration side files are applied.
					using (TiffMapReader tiffMapReader = new TiffMapReader(mapfile))
					{
						tiffMapReader.CreateMapItem(result);
					}
					result.ApplyCalibrationFiles();
					result.Layer = 10;
				}
				else if (extension == kG.lyn.QeBC(12668) || extension == kG.lyn.QeBC(3430) || extension == kG.lyn.QeBC(3338) || extension == kG.lyn.QeBC(12706))
				{
					result = CalConverter.LoadMapItem(mapfile);
					new StandardRasterMapReader(mapfile, 0).AutoCalibrate(result);
					result.ApplyCalibrationFiles();
					result.Layer = 10;
				}
				else
				{
					result = null;
					// Unknown extensions are tested by content, SQLite before DEM. If neither
					// yields an item, an exception naming the extension is thrown.
					if (SqliteMapManager.IsSqliteFile(mapfile))
					{
						result = SqliteMapManager.OpenMapInfo(mapfile, reportprogress);
					}
					else if (DemTools.IsDem(mapfile))
					{
						result = DemManager.FillDemInfos(mapfile, reportprogress);
					}
					if (result == null)
					{
						throw new Exception(kG.lyn.QeBC(12718) + extension + kG.lyn.QeBC(12816));
					}
				}
				// Every format ends here: Url is stored through Rootfolder.ToQvmPath and Id is
				// reset to 0.
				result.Url = Rootfolder.ToQvmPath(mapfile);
				result.Id = 0;
				if (result.NeedOnlineActivation)
				{
					result.GetModuleId();
				}
				return result;
			}
			catch (Exception)
			{
				throw;
			}
		}

		public static bool CheckMapsAvailable(Selection selection, out string message)
		{
			message = string.Empty;
			// Only MapEx entries are checked. The first unavailable map stops the loop, and its
			// message is returned.
			foreach (IMarkEx item in selection)
			{
				if (item is MapEx && !MapSourceFactory.CheckMapAvailable(item.Mark as MapItem, out message))
				{
					return false;
				}
			}
			return true;
		}

		public static bool CheckMapAvailable(MapItem mapItem, out string message)
		{
			message = string.Empty;
			// Order matters here. The account module check runs first and can reject even online
			// maps; folder, online POI, http and internal maps then pass without any file check.
			string moduleId = mapItem.GetModuleId();
			if (!string.IsNullOrEmpty(moduleId) && QvxApp.AccountManager != null && !QvxApp.AccountManager.lXV(moduleId, mapItem.Name))
			{
				return false;
			}
			if (mapItem.IsUrlFolder)
			{
				return true;
			}
			if (mapItem.IsOnlinePoiLayer)
			{
				return true;
			}
			if (mapItem.Url.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
			if (StandardMaps.IsInternal(mapItem))
			{
				return true;
			}
			if (mapItem.IsDem && !QvxApp.AccountManager.VXE(kG.Feature.DemShader))
			{
				return false;
			}
			string text = mapItem.GetRealPath(out string error);
			if (string.IsNullOrEmpty(text))
			{
				message = error;
				return false;
			}
			// On success the item's Url is overwritten with the resolved local path, so later code
			// such as CreateMapControl's File.Exists test sees that path.
			mapItem.Url = text;
			return true;
		}

		/// <summary>
		/// Returns an initialised layer, or null after a message box for a missing or unsupported
		/// file. Any exception, including the one for a null Url, is logged without a message box
		/// and also yields null.
		/// </summary>
		public static IMapControl CreateMapControl(MapEx mapEx, IMapControlQvx1 mapHost)
		{
			MapItem mapItem = (MapItem)mapEx.Mark;
			try
			{
				IMapControl mapControl = null;
				ReportProgressDelegate reportProgress = mapHost.ReportProgress;
				if (mapItem.Url == null)
				{
					throw new Exception(kG.lyn.QeBC(12854));
				}
				if (mapItem.IsOnlinePoiLayer)
				{
					mapControl = new OnlinePoisLayer();
					mapControl.Init(mapEx, mapHost, null);
					return mapControl;
				}
				if (mapItem.Url.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
				{
					// http Urls containing ".vector." get the vector tile reader; all others get
					// the web tile reader.
					if (mapItem.Url.Contains(".vector."))
					{
						mapControl = new MapboxVectorTileReader();
					}
					else
					{
						mapControl = new WebTileReader();
					}
					mapControl.Init(mapEx, mapHost, reportProgress);
					return mapControl;
				}
				if (StandardMaps.IsInternal(mapItem))
				{
					if (StandardMaps.IsEmptyWorld(mapItem))
					{
						mapControl = new EmptyWorld();
					}
					mapControl.Init(mapEx, mapHost, null);
					return mapControl;
				}
				if (mapItem.IsUrlFolder)
				{
					// A tile folder whose part before '{' does not exist shows a not-found box and
					// yields no layer.
					if (!mapItem.IsAvailable(out var _))
					{
						Helper.ShowMessageBox(AppResources.MessageFileNotFound + ": " + mapItem.Url, MessageBoxType.Information);
						return null;
					}
					mapControl = new LocalWebTileReader();
					mapControl.Init(mapEx, mapHost, reportProgress);
					return mapControl;
				}
				string text = mapItem.Url;
				if (!File.Exists(text))
				{
					Helper.ShowMessageBox(AppResources.MessageFileNotFound + ": " + mapItem.Url, MessageBoxType.Information);
					return null;
				}
				string extension = Path.GetExtension(text).ToLower();
				if (extension == kG.lyn.QeBC(12644))
				{
					VectorMap vectorMap = new VectorMap(new SQLiteConnectionEx(text, true, false));
					vectorMap.OpenForRead(mapItem, reportProgress);
					// SQLite vector maps share one ICyterixReader layer on the host. Each map
					// becomes a CyterixReaderChild that is opened into it.
					IMapControl multiReader = mapHost.Layer.Find((IMapControl x) => x is ICyterixReader);
					// A map on layer 0 replaces the existing multi-reader through RemoveLayers, so a new
					// multi-reader is created for it.
					if (multiReader != null && mapItem.Layer == 0)
					{
						mapHost.RemoveLayers(new IMapControl[] { multiReader });
						multiReader = null;
					}
					CyterixReaderChild childReader = new CyterixReaderChild(vectorMap, mapEx, mapHost);
					childReader.Init(mapEx, mapHost, reportProgress);
					// A newly created multi-reader is returned as the layer. When one already
					// exists, the child is returned instead. Either way the child is passed to
					// OpenMapIfRequired.
					if (multiReader == null)
					{
						multiReader = new CyterixReaderMultiSkia();
						// The multi-reader is initialised with a null MapEx, unlike the child.
						multiReader.Init(null, mapHost, reportProgress);
						mapControl = multiReader;
					}
					else
					{
						mapControl = childReader;
					}
					((ICyterixReader)multiReader).OpenMapIfRequired(childReader);
					return mapControl;
				}
				if (extension == kG.lyn.QeBC(3430) || extension == kG.lyn.QeBC(3338) || extension == kG.lyn.QeBC(12706))
				{
					mapControl = new StandardRasterMapReader(text, 0);
				}
				else if (extension == kG.lyn.QeBC(12680) || extension == kG.lyn.QeBC(12692))
				{
					mapControl = TiffMapReader.Create(text);
				}
				else if (extension == kG.lyn.QeBC(12632))
				{
					mapControl = new MapsforgeMapVectorMapSource();
				}
				else if (extension == kG.lyn.QeBC(12922))
				{
					mapControl = new MapsforgePoisVectorMapSource();
				}
				else if (extension == kG.lyn.QeBC(12656))
				{
					mapControl = new EcwMapReader(text);
				}
				else if (extension == kG.lyn.QeBC(10720))
				{
					mapControl = new QbrMapReader();
				}
				else if (extension == kG.lyn.QeBC(12620))
				{
					mapControl = new QmzReader();
				}
				else if (SqliteMapManager.IsSqliteFile(text))
				{
					mapControl = SqliteMapManager.OpenMapLayer(mapItem);
				}
				else if (DemTools.IsDem(text))
				{
					mapControl = new DemShadingLayer();
				}
				// Every reader chosen above, including the SQLite and DEM content fallbacks, is
				// initialised here with the item, host and progress callback.
				if (mapControl != null)
				{
					mapControl.Init(mapEx, mapHost, reportProgress);
					return mapControl;
				}
				Helper.ShowMessageBox(string.Format(AppResources.MapNotSupported, mapItem.Url), MessageBoxType.Warning);
				return null;
			}
			catch (Exception ex)
			{
				Helper.LogException(ex, showmessage: false, kG.lyn.QeBC(12934) + mapItem.Url);
			}
			return null;
		}
	}
}
