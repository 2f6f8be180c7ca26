/*
 * Models an axis-aligned rectangle given by four edges (north, south, west, east) in the unit held
 * by Unit, with the arithmetic a map needs on it. A new area starts as an inverted box whose edges
 * hold opposite double extremes, so IsValid reports it as unset and the first Join copies the
 * joined values in; the coordinate and area list constructors build their result this way. Quads
 * splits an area into four children one Level deeper, and RecursiveFindQuad descends that tree to
 * find the tile holding a point. Most other members grow, snap, clip, scale or format the edges.
 * Where Unit is CoordinateMeterBottomToTop, north/south comparisons are mirrored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Cyterix;
using LanraVia.Tiles;

namespace LanraVia.Geo
{
	public class LocationArea
	{
		//----------------------------------
		private Units.eUnits m_eUnits = Units.eUnits.CoordinateWgs84;

		public Units.eUnits Unit
		{
			get { return m_eUnits; }
			set { m_eUnits = value; }
		}

		/// <summary>
		/// Order here is north, south, west, east, unlike ToArray and the double[] constructor,
		/// which use north, west, south, east. A setter value that is null or not of length 4 is
		/// ignored silently.
		/// </summary>
		public double[] Values4
		{
			get { return new double[] { North, South, West, East }; }
			set
			{
				if (value != null && value.Length == 4)
				{
					North = value[0];
					South = value[1];
					West = value[2];
					East = value[3];
				}
			}
		}
		//----------------------------------
		private double m_factor = 0; // used for Pixel calculations

		public double Factor
		{
			get { return m_factor; }
			set { m_factor = value; }
		}

		/// <summary>
		/// A default area fails this because its sentinel edges make Width = |double.MinValue -
		/// double.MaxValue| overflow to infinity; Universe fails for the same reason.
		/// </summary>
		public bool IsDef
		{
			get { return ((Width < 100000000) && (Height < 100000000)); }
		}

		public bool IsGlobal
		{
			// True only for WGS84 areas spanning more than 359 degrees of longitude and more than
			// 179 of latitude, so World qualifies.
			get { return ((Unit == Units.eUnits.CoordinateWgs84) && (Width > 360 - 1) && (Height > 180 - 1)); }
		}
		//----------------------------------
		private string m_Name;

		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		//----------------------------------
		private bool m_bFullyCovering = false;

		public bool FullyCovering
		{
			get { return m_bFullyCovering; }
			set
			{
				m_bFullyCovering = value;
			}
		}
		//--
		public static bool IsValid(LocationArea area)
		{
			// Each edge is compared against its own starting sentinel, so an area counts as valid
			// once every edge has been moved off its initial extreme.
			return ((area != null) &&
			(area.North != double.MinValue) &&
			(area.South != double.MaxValue) &&
			(area.West != double.MaxValue) &&
			(area.East != double.MinValue));
		}
		//-- test are they having the same coordinates (doesn't matter wp, name and so)
		public bool IsSame(LocationArea area)
		{
			return ((area != null) &&
				(area.North == North) &&
				(area.South == South) &&
				(area.West == West) &&
				(area.East == East));
		}
		//---------------------
		private int _count = 0;

		/// <summary>
		/// Searches from a fresh World, whose Level is 0, down through Quads to the tile at
		/// parentlevel that contains this area's Center.
		/// </summary>
		public LocationArea GetParentTile(int parentlevel)
		{
			// _count is reset per search and incremented on each visited node, so afterwards it
			// holds the number of nodes the last search examined.
			_count = 0;
			var parent = RecursiveFindQuad(LocationArea.World, Center, parentlevel);
			parent.Level = parentlevel;
			return parent;
		}

		/// <summary>
		/// Unlike GetParentTile, this searches beneath this area, so needlevel is measured relative
		/// to this area's own Level.
		/// </summary>
		public LocationArea FindTilePointLevel(Coordinate coo, int needlevel)
		{
			_count = 0;
			var area = RecursiveFindQuad(this, coo, needlevel);
			if (area != null)
				area.Level = needlevel;
			return area;
		}

		/// <summary>
		/// Depth-first descent in Quads order (NW, SW, NE, SE). Because IsPointIn is inclusive, a
		/// point on a shared edge lands in the first matching child in that order. Returns null if
		/// the point is outside or the level is never reached.
		/// </summary>
		private LocationArea RecursiveFindQuad(LocationArea area, Coordinate coo, int level)
		{
			_count++;
			if (area.IsPointIn(coo))
			{
				if (area.Level == level)
					return area;
				foreach (var quad in area.Quads)
				{
					var found = RecursiveFindQuad(quad, coo, level);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		// tilesize_degrees e.g. 1 degrees
		public List<LocationArea> GetTilesAtSize(double sizedegree)
		{   // 1 degr
			// A size of zero returns this same instance in the list, not a copy.
			if (sizedegree == 0)
				return new List<LocationArea> { this };

			// The clone is snapped outward to the size grid before cutting, e.g. N 48.3 W 13.2 S
			// 47.6 E 13.9 at size 1 becomes N 49 W 13 S 47 E 14, yielding two tiles: (47..48) and
			// (48..49) at longitude 13..14.
			var area = this.Clone();
			area.ExpandTile(sizedegree, sizedegree);

			var tiles = new List<LocationArea>();
			for (var lon = area.West; lon < area.East; lon += sizedegree)  // lon, east
			{
				for (var lat = area.South; lat < area.North; lat += sizedegree) // lat north
				{
					tiles.Add(new LocationArea(lat + sizedegree, lon, lat, lon + sizedegree));
				}
			}
			return tiles;
		}

		/// <summary>
		/// MemberwiseClone is a shallow copy, so the clone shares the WebTile reference with this
		/// area.
		/// </summary>
		public LocationArea Clone()
		{
			return this.MemberwiseClone() as LocationArea;
		}

		/// <summary>
		/// Each of these static areas is built anew on every get, so callers may change the
		/// returned instance without affecting later calls.
		/// </summary>
		public static LocationArea MaxPixel
		{
			get
			{
				return new LocationArea(int.MaxValue, 0, 0, int.MaxValue) { Name = "MaxPixel", Unit = Units.eUnits.CoordinatePixel };
			}
		}

		public static LocationArea Universe
		{
			get
			{
				return new LocationArea(double.MaxValue, double.MinValue, double.MinValue, double.MaxValue) { Name = "Universe" };
			}
		}

		public static LocationArea World
		{
			get
			{
				return new LocationArea(90.0, -180.0, -90.0, 180.0) { Name = "World" };
			}
		}

		public static LocationArea Q1
		{
			get
			{
				return new LocationArea(90, 0, 0, 90) { Name = "Europe Hemi" }; ;
			}
		}

		public static LocationArea Calibrating
		{
			get
			{
				return new LocationArea(10, 0, 0, 10) { Name = "Calibrating" };
			}
		}

		public static LocationArea CreateFromPointLevel(Coordinate center, int level)
		{
			var size = WebTiles.GetGroundResolution(level, center.Latitude);
			return new LocationArea(center, size * 1000);
		}
		//----------------------------------
		public double North = double.MinValue;
		public double South = double.MaxValue;
		public double West = double.MaxValue;
		public double East = double.MinValue;

		public LocationArea() { }

		public LocationArea(BoundingBox boundingbox)
		{
			North = boundingbox.Y1;
			South = boundingbox.Y0;
			West = boundingbox.X0;
			East = boundingbox.X1;
		}

		public LocationArea(Coordinate center)
		{
			North = center.Latitude;
			South = center.Latitude;
			West = center.Longitude;
			East = center.Longitude;
		}

		/// <summary>
		/// Radius outside (0, 5,000,000] metres gives the whole world. Otherwise the northwest
		/// corner is the point radius_meter away on course -45 and the southeast corner the point
		/// on course 135, so the box is spanned by its diagonal corners.
		/// </summary>
		public LocationArea(Coordinate center, double radius_meter)
		{
			if (radius_meter > (5 * 1000 * 1000) || (radius_meter <= 0))
			{
				North = 90;
				South = -90;
				West = -180;
				East = 180;
			}
			else
			{
				var n = Calculations.CalcPointDistCourse(center, radius_meter, -45);
				var s = Calculations.CalcPointDistCourse(center, radius_meter, 135);
				North = n.Latitude;
				South = s.Latitude;
				West = n.Longitude;
				East = s.Longitude;
			}
		}

		public int Mx
		{
			get { return m_mx; }
			set { m_mx = value; }
		}

		public int My
		{
			get { return m_my; }
			set { m_my = value; }
		}

		/// <summary>
		/// Expects at least four values in north, west, south, east order.
		/// </summary>
		public LocationArea(double[] values) :
		   this(values[0], values[1], values[2], values[3])
		{
		}

		public LocationArea(double north, double west, double south, double east)
		{
			North = north;
			South = south;
			West = west;
			East = east;
		}

		// "N 48.947466 W 13.086000 S 48.923166 E 13.097637"
		public LocationArea(string n_w_s_e)
		{
			// Needs exactly four semicolon-separated parts in north, west, south, east order; any
			// other count leaves the empty sentinel box.
			var lats = n_w_s_e.Split(';');
			if (lats.Length == 4)
			{
				North = Units.StringToDouble(lats[0]);  // NORTH
				West = Units.StringToDouble(lats[1]);   // WEST
				South = Units.StringToDouble(lats[2]);  // SOUTH
				East = Units.StringToDouble(lats[3]);   // EAST
			}
		}

		public double[] ToArray
		{
			get
			{
				return new double[] { North, West, South, East };
			}
		}

		public override string ToString()
		{
			return ToStringNWSE;
		}

		public string ToStringNWSE
		{
			get
			{
				// Meter units are printed with Units.ToStringCount; every other unit gets five
				// decimals through FormatDouble5US.
				if (this.Unit == Units.eUnits.CoordinateMeter || this.Unit == Units.eUnits.CoordinateMeterBottomToTop)
					return "N " + Units.ToStringCount(North) + " W " + Units.ToStringCount(West) + " S " + Units.ToStringCount(South) + " E " + Units.ToStringCount(East);

				return "N " + Units.FormatDouble5US(North) + " W " + Units.FormatDouble5US(West) + " S " + Units.FormatDouble5US(South) + " E " + Units.FormatDouble5US(East);
			}
		}

		public string ToStringInfo
		{
			get
			{
				return string.Format(AppResources.CoordinatesNorth + " {0}, " + AppResources.CoordinatesWest + " {1}, " + AppResources.CoordinatesSouth + " {2}, " + AppResources.CoordinatesEast + " {3}",
					Units.FormatDouble2US(North),
					Units.FormatDouble2US(West),
					Units.FormatDouble2US(South),
					Units.FormatDouble2US(East));
			}
		}

		public string ToStringOpenLayersBounds
		{
			get
			{
				// Emitted in west, south, east, north order.
				return Units.FormatDouble5US(West) + "," + Units.FormatDouble5US(South) + "," + Units.FormatDouble5US(East) + "," + Units.FormatDouble5US(North);
			}
		}

		public string ToStringNWL
		{
			get
			{
				return Units.FormatDouble5US(North) + "  " + Units.FormatDouble5US(West) + "  " + Level.ToString();
			}
		}

		public string ToStringNWS
		{
			get
			{
				return Units.FormatDouble1US(North) + "_ " + Units.FormatDouble1US(West) + "_ " + Units.FormatDouble1US(Width);
			}
		}

		public string ToStringNWSize
		{
			get
			{
				if (Unit == Units.eUnits.CoordinatePixel)
				{
					return "top=" + North.ToString() + Environment.NewLine +
						"left=" + West.ToString() + Environment.NewLine +
						" lv=" + Level.ToString() + " size=" + Width.ToString("0");
				}
				else
				{
					return "n=" + Units.FormatDouble5US(North) + "  w=" + Units.FormatDouble5US(West) + "  " + Level.ToString() + "  " + WidthInGlViewport.ToString("0") + "  " + HeightInGlViewport.ToString("0");
				}
			}
		}

		public LocationArea(CoordinateList coolist)
		{
			// Unit is taken from the first coordinate; the box then grows point by point through
			// Join.
			if ((coolist == null) || (coolist.Count == 0)) return;
			Unit = coolist[0].Unit;
			foreach (Coordinate coo in coolist)
			{
				Join(coo);
			}
		}

		public LocationArea(params Coordinate[] coolist)
		{
			if ((coolist == null) || (coolist.Length == 0)) return;
			Unit = coolist[0].Unit;
			foreach (Coordinate coo in coolist)
			{
				Join(coo);
			}
		}

		public LocationArea(List<IMarkPoint> pointlist)
		{
			if ((pointlist == null) || (pointlist.Count == 0)) return;
			// If any of the four aggregates throws, the exception is discarded and the edges
			// already assigned keep their values while the rest stay at their sentinels.
			try
			{
				South = pointlist.Min(p => p.Lat);
				North = pointlist.Max(p => p.Lat);
				West = pointlist.Min(p => p.Lon);
				East = pointlist.Max(p => p.Lon);
			}
			catch (Exception)
			{
			}
		}

		public ListLatLon ToListLatLon()
		{
			return new ListLatLon
			{
				new LatLon{Lat=(float)North,Lon=(float)West},
				new LatLon{Lat=(float)North,Lon=(float)East},
				new LatLon{Lat=(float)South,Lon=(float)East},
				new LatLon{Lat=(float)South,Lon=(float)West},
				new LatLon{Lat=(float)North,Lon=(float)West},
				new LatLon{Lat=(float)North,Lon=(float)West},
				new LatLon{Lat=(float)South,Lon=(float)East},
				new LatLon{Lat=(float)South,Lon=(float)West},
				new LatLon{Lat=(float)North,Lon=(float)East},
			};
		}

		/// <summary>
		/// Unit and Level are copied from the first area only; invalid areas in the list are
		/// skipped by Join.
		/// </summary>
		public LocationArea(List<LocationArea> locationarealist)
		{
			if ((locationarealist == null) || (locationarealist.Count == 0)) return;
			Unit = locationarealist[0].Unit;
			Level = locationarealist[0].Level;
			foreach (LocationArea loc in locationarealist)
			{
				Join(loc);
			}
		}

		//from SQM locations to one gps !?
		public LocationArea(ListLatLon pointlist)
		{
			if ((pointlist == null) || (pointlist.Count == 0)) return;
			foreach (LatLon latlon in pointlist)
			{
				Join(latlon.Lat, latlon.Lon);
			}
		}

		public LocationArea Union(LocationArea otherloactionarea)
		{
			// Mismatched units or an invalid other area yield an empty sentinel area instead of a
			// union. The validity of this area itself is not checked.
			if ((Unit != otherloactionarea.Unit) || !IsValid(otherloactionarea))
				return new LocationArea();

			// Larger North and East with smaller South and West give the combined extent of the
			// two areas.
			var n = Math.Max(this.North, otherloactionarea.North);
			var e = Math.Max(this.East, otherloactionarea.East);
			var s = Math.Min(this.South, otherloactionarea.South);
			var w = Math.Min(this.West, otherloactionarea.West);
			return new LocationArea(n, w, s, e) { Unit = Unit };
		}

		public void Join(double lat, double lon)
		{
			// A latitude or longitude of exactly zero makes the whole point be skipped, so points
			// on the equator or prime meridian never widen the box.
			if (lat == 0 || lon == 0) return;
			if (lat > North) North = lat;
			if (lat < South) South = lat;
			if (lon > East) East = lon;
			if (lon < West) West = lon;
		}

		public void Join(Coordinate coo)
		{
			Join(coo.Latitude, coo.Longitude);
		}

		public void Join(LocationArea area)
		{
			if (IsValid(area))
			{
				if (area.North > North) North = area.North;
				if (area.South < South) South = area.South;
				if (area.East > East) East = area.East;
				if (area.West < West) West = area.West;
			}
		}

		/// <summary>
		/// Moves every edge outward by the given amount, so width and height each grow by twice the
		/// value.
		/// </summary>
		public void ExpandDegree(double degree)
		{
			North = North + degree;
			South = South - degree;
			West = West - degree;
			East = East + degree;
		}

		public void ExpandDegree(double horizontal, double vertical)
		{
			North = North + vertical;
			South = South - vertical;
			West = West - horizontal;
			East = East + horizontal;
		}

		/// <summary>
		/// eg. tilesize     ed ns 0.0001
		/// </summary>
		public void ExpandTile(double tilesize_ns, double tilesize_ew)
		{
			// Snaps each edge outward to a multiple of the tile size. (int) truncates toward zero,
			// hence the sign correction: North -10.5 at size 1 gives (-10 + 1) - 1 = -10, and
			// South -10.5 gives -10 - 1 = -11. Edges already on the grid stay put.
			if (North % tilesize_ns != 0)
			{
				var n = (((int)(North / tilesize_ns)) + 1) * tilesize_ns;
				North = North < 0 ? n - tilesize_ns : n;
			}
			if (South % tilesize_ns != 0)
			{
				var s = ((int)(South / tilesize_ns)) * tilesize_ns;
				South = South < 0 ? s - tilesize_ns : s;
			}
			if (East % tilesize_ew != 0)
			{
				var e = (((int)(East / tilesize_ew)) + 1) * tilesize_ew;
				East = East < 0 ? e - tilesize_ew : e;
			}
			if (West % tilesize_ew != 0)
			{
				var w = ((int)(West / tilesize_ew)) * tilesize_ew;
				West = West < 0 ? w - tilesize_ew : w;
			}
			// Only latitude is clamped here; longitude can pass ±180 after snapping.
			if (North > 90) North = 90;
			if (South < -90) South = -90;
		}

		public void Clip(LocationArea otherarea)
		{
			// In this unit North is numerically below South, so the north/south tests are flipped
			// while west/east keep the normal direction.
			if (Unit == Units.eUnits.CoordinateMeterBottomToTop)
			{    // reversed
				if (North < otherarea.North) North = otherarea.North;
				if (South > otherarea.South) South = otherarea.South;
				if (West < otherarea.West) West = otherarea.West;
				if (East > otherarea.East) East = otherarea.East;
			}
			else
			{
				if (North > otherarea.North) North = otherarea.North;
				if (South < otherarea.South) South = otherarea.South;
				if (East > otherarea.East) East = otherarea.East;
				if (West < otherarea.West) West = otherarea.West;
				// Only the normal branch then clamps to WGS84 limits, and that clamp itself acts
				// only when Unit is CoordinateWgs84.
				Clip();
			}
		}

		public void Clip()
		{
			if (Unit == Units.eUnits.CoordinateWgs84)
			{
				if (North > 90) North = 90;
				if (South < -90) South = -90;
				if (East > 180) East = 180;
				if (West < -180) West = -180;
			}
		}

		/// <summary>
		/// Returns a new area grown about its centre: width 2 with factor 1.5 gives a margin of (3
		/// - 2) / 2 = 0.5 on each side. With equalmax the larger of the two margins is used for
		/// both axes. An invalid area or factor 1 returns this same instance.
		/// </summary>
		public LocationArea Scale(double factor, bool equalmax = false)
		{
			if (!IsValid(this)) return this;
			if (factor == 1) return this;
			var lon = (Width * factor - Width) / 2;
			var lat = (Height * factor - Height) / 2;
			if (equalmax)
			{
				var max = Math.Max(lon, lat);
				lon = max;
				lat = max;
			}

			// Flipping the sign keeps north moving away from the centre when north is numerically
			// smaller.
			if (this.Unit == Units.eUnits.CoordinateMeterBottomToTop)
				lat *= -1;

			return new LocationArea(North + lat, West - lon, South - lat, East + lon) { Unit = Unit };
		}

		/// <summary>
		/// In-place variant with separate factors per axis; unlike the other overload it never
		/// returns early for a factor of 1.
		/// </summary>
		public void Scale(double factorx, double factory)
		{
			if (!IsValid(this)) return;

			var lon = (Width * factorx - Width) / 2;
			var lat = (Height * factory - Height) / 2;

			if (this.Unit == Units.eUnits.CoordinateMeterBottomToTop)
				lat *= -1;

			North = North + lat;
			West = West - lon;
			South = South - lat;
			East = East + lon;
		}

		public Coordinate Northeast
		{
			get { return new Coordinate(North, East, Unit); }
		}

		public Coordinate Northwest
		{
			get { return new Coordinate(North, West, Unit); }
		}

		public Coordinate NortCenter
		{
			get { return new Coordinate(North, (East + West) / 2, Unit); }
		}

		public Coordinate Southeast
		{
			get { return new Coordinate(South, East, Unit); }
		}

		public Coordinate Southwest
		{
			get { return new Coordinate(South, West, Unit); }
		}

		public Coordinate SouthCenter
		{
			get { return new Coordinate(South, (East + West) / 2, Unit); }
		}

		public Coordinate WestCenter
		{
			get { return new Coordinate((North + South) / 2, West, Unit); }
		}

		public Coordinate EastCenter
		{
			get { return new Coordinate((North + South) / 2, East, Unit); }
		}

		public Coordinate Center
		{
			get { return new Coordinate((North + South) / 2, (East + West) / 2, Unit); }
			// Shifts all four edges by the offset between the new and current centre, so the size
			// is kept.
			set
			{
				var vx = Center;
				var vlat = value.Latitude - vx.Latitude;
				var vlon = value.Longitude - vx.Longitude;
				North = North + vlat;
				South = South + vlat;
				West = West + vlon;
				East = East + vlon;
			}
		}

		[Obsolete("use Width instead")]
		public double WidthInDegree
		{
			get
			{
				return Math.Abs(East - West);
			}
		}

		[Obsolete("use Width instead")]
		public double HeightInDegree
		{
			get
			{
				return Math.Abs(North - South);
			}
		}

		public double Width
		{
			get
			{
				return Math.Abs(East - West);
			}
		}

		public double Height
		{
			get
			{
				return Math.Abs(North - South);
			}
		}

		private double SignedWidth
		{
			get
			{
				return (East - West);
			}
		}

		private double SignedHeight
		{
			get
			{
				return (North - South);
			}
		}

		public LocationArea QuadNorthWest
		{
			get
			{
				// Each quadrant halves both spans, takes this area's Unit and sits one Level
				// deeper; the four are built from Height and Width, so they assume North above
				// South.
				return new LocationArea(North, West, South + Height / 2, West + Width / 2) { Level = Level + 1, Unit = Unit };

			}
		}

		public LocationArea QuadSouthWest
		{
			get
			{
				return new LocationArea(South + Height / 2, West, South, West + Width / 2) { Level = Level + 1, Unit = Unit };

			}
		}

		public LocationArea QuadNorthEast
		{
			get
			{
				return new LocationArea(North, West + Width / 2, South + Height / 2, East) { Level = Level + 1, Unit = Unit };
			}
		}

		public LocationArea QuadSouthEast
		{
			get
			{
				return new LocationArea(South + Height / 2, West + Width / 2, South, East) { Level = Level + 1, Unit = Unit };
			}
		}

		public List<LocationArea> Quads
		{
			get
			{
				return new List<LocationArea> { QuadNorthWest, QuadSouthWest, QuadNorthEast, QuadSouthEast };
			}

		}

		public string LevelKey
		{
			// Two-digit level plus north and west scaled by 1e7 and rounded: level 5, North 48.5,
			// West 13.25 gives "05_485000000_132500000".
			get { return Level.ToString("00") + "_" + (North * (1E7)).ToString("0") + "_" + (West * (1E7)).ToString("0"); }
		}

		private int m_nLevel;

		public int Level
		{
			get { return m_nLevel; }
			set { m_nLevel = value; }
		}

		private WebTile m_webtile;

		public WebTile WebTile
		{
			get { return m_webtile; }
			set { m_webtile = value; }
		}
		private int m_widthinglviewport;

		public int WidthInGlViewport
		{
			get { return m_widthinglviewport; }
			set { m_widthinglviewport = value; }
		}
		private int m_heightinglviewport;

		public int HeightInGlViewport
		{
			get { return m_heightinglviewport; }
			set { m_heightinglviewport = value; }
		}

		public string ToStringGlSize
		{
			get { return $"{WidthInGlViewport}x{HeightInGlViewport}"; }
		}
		private int m_mx;
		private int m_my;

		public double RadiusInMeter
		{
			get
			{
				// Half of the diagonal computed from the metric width and height, i.e. the
				// distance from centre to a corner.
				return Math.Sqrt(Math.Pow((WidthInMeter / 2), 2) + Math.Pow((HeightInMeter / 2), 2));
			}
		}

		public double DiagonalInMeter
		{
			get
			{
				// Metric sizes are only computed for WGS84; any other unit returns -1.
				if (Unit != Units.eUnits.CoordinateWgs84) return -1;
				return Calculations.CalcDistanceMeter(this.Northwest, this.Southeast);
			}
		}

		public double WidthInMeter
		{
			get
			{
				if (Unit != Units.eUnits.CoordinateWgs84) return -1;
				// Measured along the centre latitude, so the east–west distance reflects that
				// latitude rather than the north or south edge.
				return Calculations.CalcDistanceMeter(new Coordinate(Center.Latitude, West), new Coordinate(Center.Latitude, East));
			}
		}

		public double HeightInMeter
		{
			get
			{
				if (Unit != Units.eUnits.CoordinateWgs84) return -1;
				return Calculations.CalcDistanceMeter(new Coordinate(North, Center.Longitude), new Coordinate(South, Center.Longitude));
			}
		}

		public bool IsSinglePoint
		{
			get { return Width == 0 && Height == 0; }
		}

		public bool IsPointIn(Coordinate coo, double delta = 0)
		{
			// A null coordinate or one failing its IsOk check counts as outside.
			if (coo == null) return false;
			return coo.IsOk && IsPointIn(coo.Latitude, coo.Longitude, delta);
		}

		public bool IsPointIn(double Latitude, double Longitude, double delta = 0)
		{
			// All bounds are inclusive and delta widens every side by the same amount; this test
			// assumes North ≥ South regardless of Unit.
			return (Longitude >= West - delta && Longitude <= East + delta && Latitude >= South - delta && Latitude <= North + delta);
		}

		public bool IsIntersecting(LocationArea otherarea)
		{
			if (otherarea == null) return false;
			// Edges that merely touch count as intersecting because the rejections use strict
			// comparisons.
			if (Unit == Units.eUnits.CoordinateMeterBottomToTop)
			{
				//! reversed
				if (otherarea.South < North) return false;
				if (otherarea.North > South) return false;
			}
			else
			{
				if (otherarea.South > North) return false;
				if (otherarea.North < South) return false;
			}
			if (otherarea.West > East) return false;
			if (otherarea.East < West) return false;
			return true;
		}

		public override bool Equals(object obj)
		{
			var other = obj as LocationArea;
			// Equality looks only at the four edges, the same test as IsSame; Unit, Name and Level
			// are ignored.
			return other != null && (other.North == this.North && other.South == this.South && other.West == this.West && other.East == this.East);
		}

		public bool IsSameSize(int widht, int height)
		{
			// True when both spans differ from the given integers by less than one unit.
			var w = Math.Abs(widht - this.Width);
			var h = Math.Abs(height - this.Height);
			return w < 1 && h < 1;
		}

		public bool IsFullyIn(LocationArea otherarea)
		{
			if (otherarea == null) return false;
			// The mirrored branch is picked from the edge values (South > North) rather than from
			// Unit, unlike Clip and IsIntersecting. Shared edges still count as inside.
			if (TopToBottom)
			{
				//! reversed
				if (South > otherarea.South) return false;
				if (North < otherarea.North) return false;
			}
			else
			{
				if (South < otherarea.South) return false;
				if (North > otherarea.North) return false;
			}
			if (West < otherarea.West) return false;
			if (East > otherarea.East) return false;
			return true;
		}

		public bool TopToBottom
		{
			get { return South > North; }
		}

	}
}
