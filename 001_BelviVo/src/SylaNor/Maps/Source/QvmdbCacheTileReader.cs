/*
 * Serves a SQLite tile cache as a Mercator tile map source. ParseTablenames recognizes such a
 * database by two required tables. LoadMapInfo queries the zoom range and tile extent to build
 * MapInfo, and Init installs a WebTileManager over the same connection as the tile loader.
 * Connection must be set before LoadMapInfo or Init is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using kG;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using LanraVia.Tiles;
using BelviVo;
using SylaNor.Maps;
using SylaNor.Maps.Source;
using SylaNor.Maps.World;

namespace SylaNor.Maps.Source
{
	public class QvmdbCacheTileReader : MercatorTileMapSource, SylaNor.Maps.Source.Sqlite.ISqliteMapType
	{
	    public SQLite.SQLiteConnectionEx Connection { private get; set; }

		public MapItem MapInfo { get; private set; }


		
		public void LoadMapInfo()
		{
			var minZ = Connection.ExecuteScalar<int>(lyn.QeBC(6978));
			var maxZ = Connection.ExecuteScalar<int>(lyn.QeBC(7034));

			var area = LocationArea.World;
			// At minZ 2 or below the area stays the whole world; otherwise the tile range at minZ
			// sets the bounds.
			if (minZ > 2)
			{
				var minX = Connection.ExecuteScalar<int>(lyn.QeBC(7090) + minZ);
				var maxX = Connection.ExecuteScalar<int>(lyn.QeBC(7164) + minZ);
				var minY = Connection.ExecuteScalar<int>(lyn.QeBC(7238) + minZ);
				var maxY = Connection.ExecuteScalar<int>(lyn.QeBC(7312) + minZ);
				double lat1, lon1, lat2, lon2;
				WebTiles.FromXyToLatLon(minX, minY, minZ, out lat1, out lon1);
				// Tile indices name top-left corners, so adding 1 gives the far edge. With tiles x
				// 10..12, the edges lie at 10 and 13.
				WebTiles.FromXyToLatLon(maxX + 1, maxY + 1, minZ, out lat2, out lon2);
				area = new LocationArea(new CoordinateList{new Coordinate(lat1,lon1),new Coordinate(lat2,lon2)});
			}

			var mapItem = new MapItem
			{
				Name = System.IO.Path.GetFileNameWithoutExtension(Connection.DatabasePath),
				Url = Connection.DatabasePath,
				MinZoomLevel = minZ,
				MaxZoomLevel = maxZ,
				Calibration = CalibrationInfo.CreateDontNeedThis(),
				Layer = 10,
				AreaNorth = area.North,
				AreaSouth = area.South,
				AreaEast = area.East,
				AreaWest = area.West
			};

			// The ViewModel is disposed as soon as the description text is built.
			using (var tp = new ViewModel(Connection))
			{
				mapItem.Info = DateTime.Now + lyn.QeBC(5766) + GetDescription(tp);
			}

			// Appends the minimum and maximum zoom to Info using the same format string.
			mapItem.Info += string.Format(lyn.QeBC(7386), lyn.QeBC(7410), mapItem.MinZoomLevel);
			mapItem.Info += string.Format(lyn.QeBC(7386), lyn.QeBC(7438), mapItem.MaxZoomLevel);
			MapInfo = mapItem;
		}

		public static string GetDescription(ViewModel vm, bool isPoi = false)
		{
			// isPoi decides both the count shown and its label.
			var cnt = isPoi ? vm.CountPois : vm.CountTiles;
			var fp = QvxApp.FileOperations.GetFileProperties(vm.Path);
			return string.Format(lyn.QeBC(7466),
				vm.Path,
				Units.FormatSizeMem(fp.SizeBytes),
				Units.FormatInt1000(cnt),
				isPoi ? lyn.QeBC(7520) : lyn.QeBC(7506)
			);
		}

	    public bool ParseTablenames(List<SQLite.TableItem> tables)
	    {
	        // With fewer than two tables the result is false without any search.
	        if (tables.Count >= 2)
	        {
	            return tables.Any(t => t.name == lyn.QeBC(171362)) && tables.Any(t => t.name == lyn.QeBC(171380));
            }

	        return false;
	    }

        public override void Init(IMarkEx markEx, IMapControlQvx1 mcrt, ReportProgressDelegate reportProgress)
		{
			var imagecache = new WebTileManager(Connection);
			// The loader must be set before base.Init runs.
			SetTileLoader(imagecache);
			base.Init(markEx, mcrt, reportProgress);
		}
	}
}
