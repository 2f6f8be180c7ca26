using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using LanraVia.Tiles;
using SQLite;

namespace SylaNor.Maps.Source.Sqlite
{
	/// <summary>
	/// Raster tiles from an MBTiles database: a "metadata" table of name and value pairs and a
	/// "tiles" table of zoom_level, tile_column, tile_row and tile_data, the rows counted from
	/// the south (TMS), the tiles in web Mercator.
	/// </summary>
	public class MapboxRasterTileReader : MercatorTileMapSource, ISqliteMapType
	{
		public SQLiteConnectionEx Connection { private get; set; }

		public MapItem MapInfo { get; private set; }

		public bool ParseTablenames(List<TableItem> tables)
		{
			return tables.Any(t => t.name == "metadata") && tables.Any(t => t.name == "tiles");
		}

		/// <summary>
		/// Name, zoom range and area from the metadata; where the metadata leaves them out, the
		/// zoom range from the stored tiles and the whole Mercator world.
		/// </summary>
		public void LoadMapInfo()
		{
			var metadata = Connection.Query<Metadata>("SELECT name, value FROM metadata")
				.Where(m => m.name != null)
				.GroupBy(m => m.name)
				.ToDictionary(g => g.Key, g => g.First().value);

			int minZ = ReadInt(metadata, "minzoom") ?? Connection.ExecuteScalar<int>("SELECT MIN(zoom_level) FROM tiles");
			int maxZ = ReadInt(metadata, "maxzoom") ?? Connection.ExecuteScalar<int>("SELECT MAX(zoom_level) FROM tiles");

			var area = WebMercator.World;
			if (metadata.TryGetValue("bounds", out var bounds) && !string.IsNullOrEmpty(bounds))
			{
				// left, bottom, right, top in degrees
				var v = bounds.Split(',').Select(s => double.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
				if (v.Length == 4)
					area = new LocationArea(v[3], v[0], v[1], v[2]);
			}

			metadata.TryGetValue("name", out var name);
			if (string.IsNullOrEmpty(name))
				name = Path.GetFileNameWithoutExtension(Connection.DatabasePath);

			var info = string.Join(Environment.NewLine, metadata
				.Where(m => m.Key == "description" || m.Key == "attribution" || m.Key == "format" || m.Key == "version")
				.Select(m => m.Key + ": " + m.Value));

			MapInfo = new MapItem
			{
				Name = name,
				Url = Connection.DatabasePath,
				Info = info,
				MinZoomLevel = minZ,
				MaxZoomLevel = maxZ,
				Calibration = CalibrationInfo.CreateDontNeedThis(),
				Layer = 10,
				AreaNorth = area.North,
				AreaSouth = area.South,
				AreaEast = area.East,
				AreaWest = area.West
			};
		}

		public override void Init(IMarkEx markEx, IMapControlQvx1 mapControl, ReportProgressDelegate reportProgress)
		{
			// The tiles must be readable before the base initialisation starts loading them.
			SetTileLoader(new TileLoader(Connection, markEx.Mark as MapItem, reportProgress));
			base.Init(markEx, mapControl, reportProgress);
		}

		private static int? ReadInt(Dictionary<string, string> metadata, string key)
		{
			if (metadata.TryGetValue(key, out var value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i))
				return i;
			return null;
		}

		private class Metadata
		{
			public string name { get; set; }
			public string value { get; set; }
		}

		private class TileData
		{
			public byte[] tile_data { get; set; }
		}

		/// <summary>
		/// Reads one tile at a time from the tiles table; a tile the database lacks is null.
		/// </summary>
		private class TileLoader : ITileLoader
		{
			private readonly SQLiteConnectionEx _connection;
			private readonly object _lock = new object();

			public TileLoader(SQLiteConnectionEx connection, MapItem mapInfo, ReportProgressDelegate reportProgress)
			{
				_connection = connection;
				MapInfo = mapInfo;
				ReportProgress = reportProgress;
			}

			public MapItem MapInfo { get; private set; }
			public ReportProgressDelegate ReportProgress { get; private set; }
			public string LastError { get; private set; }
			public string LastTileInfo { get; private set; }

			public Task<byte[]> GetTile(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false)
			{
				return Task.Run(() => GetTileBlocking(x, y, zoom, cancellationtoken, fillcachemode), cancellationtoken);
			}

			public byte[] GetTileBlocking(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false)
			{
				if (cancellationtoken.IsCancellationRequested)
					return null;
				// Web tile rows count from the north, MBTiles rows from the south.
				int row = (1 << zoom) - 1 - y;
				LastTileInfo = zoom + "/" + x + "/" + y;
				try
				{
					lock (_lock)
					{
						return _connection.Query<TileData>("SELECT tile_data FROM tiles WHERE zoom_level = ? AND tile_column = ? AND tile_row = ?", zoom, x, row)
							.FirstOrDefault()?.tile_data;
					}
				}
				catch (Exception ex)
				{
					LastError = ex.Message;
					return null;
				}
			}

			public void Dispose()
			{
				_connection?.Dispose();
			}
		}
	}
}
