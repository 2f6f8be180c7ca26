/*
 * Keeps a static list of local elevation models and answers elevation requests from the first one
 * flagged active, falling back to BingElevation when none is active. Grid helpers sample a tile
 * into a flat row-major altitude array through an IDemReader, either evenly in degrees or evenly
 * in Web Mercator space. All lookups share the static _lastError, which each lookup clears on
 * entry and LastError later appends to the error text of whichever source is currently active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps.Projection;

namespace LanraVia.Dems
{
	public class DemTools
	{
		static private List<LocalDem> localDems = null;

		static public List<LocalDem> LocalDems
		{
			get => localDems;
			set => localDems = value;
		}

		static public LocalDem ActiveDem
		{
			get
			{
				var dems = LocalDems;
				if (dems == null) return null;
				return dems.FirstOrDefault(d => d.Active);
			}
		}

		/// <summary>
		/// Rewrites every model's flag, so the one whose Uid matches becomes active and all others
		/// are cleared.
		/// </summary>
		static public void SetActive(LocalDem active)
		{
			if (LocalDems == null) return;
			foreach (var d in LocalDems)
				d.Active = (d.Uid == active?.Uid);
		}

		/// <summary>
		/// Only the ".gmg" extension yields a reader; other extensions, or any exception such as
		/// from a null filename, give null.
		/// </summary>
		static public IDemReader CreateDemReader(string filename)
		{
			try
			{
				var ext = System.IO.Path.GetExtension(filename).ToLower();
				switch (ext)
				{
					case ".gmg":
						return new Gmg.DemGMG(filename);
					default:
						return null;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Samples cell centres from the south-west corner, row by row northward, at index
		/// y*segmentsx+x. Example: Width 1 and segmentsx 4 give a 0.25 spacing and a first
		/// longitude of West+0.125. Counts are truncated for the loops but the raw doubles set the
		/// spacing. Without a reader the result is all zeros.
		/// </summary>
		public static float[] CalcElevations(LocationArea _tile, double _segmentsx, double _segmentsy, IDemReader _localdem)
		{
			int segmentsx = (int)_segmentsx;
			int segmentsy = (int)_segmentsy;
			int count = segmentsx * segmentsy;

			float[] altitude = new float[count];

			if (_localdem != null)
			{
				float[] latitude = new float[count];
				float[] longitude = new float[count];

				double segmentsizex = _tile.Width / _segmentsx;
				double segmentsizey = _tile.Height / _segmentsy;
				double segmenthy = (double)segmentsizey / 2;
				double segmenthx = (double)segmentsizex / 2;

				int i = 0;
				for (int y = 0; y < segmentsy; y++)
				{
					double lat = _tile.South + y * segmentsizey + segmenthy;

					for (int x = 0; x < segmentsx; x++)
					{
						double lon = _tile.West + x * segmentsizex + segmenthx;

						latitude[i] = (float)lat;
						longitude[i] = (float)lon;
						altitude[i] = 0;
						i++;
					}
				}

				_localdem.GetAlt(latitude, longitude, ref altitude);
			}
			return altitude;
		}

		static IMapProjection Mercator = new WebMercator(16);
		/// <summary>
		/// Unlike CalcElevations, this samples cell corners evenly in projected coordinates, so
		/// latitude spacing follows the projection. Each point is converted back to latitude and
		/// longitude before the lookup.
		/// </summary>
		public static float[] CalcElevationsMercator(LocationArea _tile, double _segmentsx, double _segmentsy, IDemReader _localdem)
		{
			int segmentsx = (int)_segmentsx;
			int segmentsy = (int)_segmentsy;
			int count = segmentsx * segmentsy;

			float[] altitude = new float[count];

			// Mercator projection

			Mercator.LatLon2XY(_tile.North, _tile.West, out double left, out double up);
			Mercator.LatLon2XY(_tile.South, _tile.East, out double right, out double down);
			var tile = new LocationArea(up, left, down, right);

			if (_localdem != null)
			{
				float[] latitude = new float[count];
				float[] longitude = new float[count];

				double segmentsizex = tile.Width / _segmentsx;
				double segmentsizey = tile.Height / _segmentsy;

				int i = 0;
				for (int y = 0; y < segmentsy; y++)
				{
					// Rows advance by subtracting from the projected tile.South value.
					double mercy = tile.South - y * segmentsizey;

					for (int x = 0; x < segmentsx; x++)
					{
						double mercx = tile.West + x * segmentsizex;

						var coord = Mercator.XY2LatLon(mercx, mercy);

						latitude[i] = (float)coord.Latitude;
						longitude[i] = (float)coord.Longitude;
						altitude[i] = 0;
						i++;
					}
				}

				_localdem.GetAlt(latitude, longitude, ref altitude);
			}
			return altitude;
		}

		/// <summary>
		/// The trackpoints are flattened in segment order, and that order is the index order used
		/// when heights are copied back.
		/// </summary>
		public static async Task<bool> GetElevations(Segments segments)
		{
			// returns true if ok.
			if (ActiveDem == null)
			{
				return await BingElevation.GetElevation(segments);
			}

			var trackpoints = segments.SelectMany(s => s);
			var coordinates = trackpoints.Select(p => p.Coordinate).ToArray();
			var ok = await GetElevations(coordinates);

			// Heights are copied back by index, so GetPoint(i) must return the same point that
			// the segments hold at position i.
			for (int i = 0; i < coordinates.Length; i++)
			{
				var tp = segments.GetPoint(i);
				tp.Alt = coordinates[i].Altitude;
			}

			return ok;
		}

		/// <summary>
		/// Returns true even when some points had no data. Those points keep their old altitude and
		/// leave the NO_ELEVATION_VALUE marker for LastError.
		/// </summary>
		public static async Task<bool> GetElevations(Coordinate[] coordinates)
		{
			_lastError = "";
			var localdem = ActiveDem?.Reader;
			if (localdem == null) return await BingElevation.GetElevation(coordinates);

			var lat = coordinates.Select(c => (float)c.Latitude).ToArray();
			var lon = coordinates.Select(c => (float)c.Longitude).ToArray();

			float[] alt = new float[lat.Length];

			localdem.GetAlt(lat, lon, ref alt);

			for (int i = 0; i < coordinates.Length; i++)
			{
				// The reader's sentinel value is compared exactly to detect missing data.
				if (alt[i] != localdem.NO_ELEVATION_VALUE)
					coordinates[i].Altitude = alt[i].ToDouble();
				else
					SetNoElevationError();
			}

			return true;
		}

		public static async Task<bool> GetElevation(Coordinate coordinate)
		{
			return await GetElevations(new[] { coordinate });
		}

		public static async Task<bool> GetElevationIfZero(Coordinate coordinate)
		{
			// A nonzero altitude skips the lookup and returns false.
			if (coordinate.Altitude != 0) return false;

			return await GetElevations(new[] { coordinate });
		}

		/// <summary>
		/// Returns true for any point mark, even when the lookup was skipped or failed, and copies
		/// the coordinate's altitude back either way.
		/// </summary>
		public static async Task<bool> GetElevationIfZero(IMark mark)
		{
			if (mark is IMarkPoint mapPoint)
			{
				var ele = mapPoint.Coordinate;
				await GetElevationIfZero(ele);
				mapPoint.Alt = ele.Altitude;

				return true;
			}

			return false;
		}

		static string _lastError;

		/// <summary>
		/// When the reader is null, this returns 0 with valid false and sets no error text.
		/// </summary>
		public static double GetSingleAlt(double lat, double lon, IDemReader demreader, out bool valid)
		{
			_lastError = "";

			if (demreader != null)
			{
				var alt = demreader.GetAlt(lat, lon);
				if (alt != demreader.NO_ELEVATION_VALUE)
				{
					valid = true;
					return alt.ToDouble();
				}
				SetNoElevationError();
			}
			valid = false;
			return 0;
		}

		/// <summary>
		/// The source is chosen by the active model at call time, so changing the active model
		/// after a lookup reports the other source's error.
		/// </summary>
		public static string LastError()
		{
			var ele = ActiveDem?.Reader;
			if (ele != null) return ele.LastError + _lastError;
			return BingElevation.LastError + _lastError;
		}

		private static void SetNoElevationError()
		{
			_lastError = "NO_ELEVATION_VALUE";
		}

		public static bool IsDem(LanraVia.Db.IMark mark)
		{
			return (mark is LanraVia.Db.MapItem) && IsDem((mark as LanraVia.Db.MapItem).Url);
		}

		public static bool IsDem(string filename)
		{
			return LanraVia.Files.Filetypes.MatchContent(filename, LanraVia.Files.Subtype.Dem);
		}
	}
}
