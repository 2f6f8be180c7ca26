/*
 * Builds the app's built-in map objects on demand and classifies marks by bits in their Flags
 * value. Each getter creates a new Waypoint, Drawing or MapItem. Where one is used, a default
 * style is applied before the object is wrapped in its extended type. The Is… checks pass a mark's
 * Flags and one constant to HelperX.IsFlagSet, so classification depends only on those bits.
 */
using System;
using LanraVia.Db.Style;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Maps.Projection;

namespace SylaNor.Maps
{
	public class StandardMaps
	{
		/// <summary>
		/// Every constant below includes this sign bit and adds its own bits: 0x84000000 is this
		/// bit plus 0x04000000. DebugInfoFlag, 0xC0000000, is this bit plus 0x40000000.
		/// </summary>
		private const int InternalFlag = int.MinValue;
		private const int StyleCalpointFlag = unchecked((int)0x81000000);
		private const int InternalPointMarkFlag = unchecked((int)0x82000000);
		private const int MyLocationFlag = unchecked((int)0x84000000);
		private const int CursorFlag = unchecked((int)0x88000000);
		private const int EmptyWorldFlag = unchecked((int)0x90000000);
		private const int DebugInfoFlag = unchecked((int)0xC0000000);

		/// <summary>
		/// Each read builds and styles a new waypoint, so a caller must keep the returned instance
		/// to keep one marker. This one and DragButtonInMap are wrapped with Hidden set, unlike the
		/// cursor and location marks.
		/// </summary>
		public static WaypointEx HighlightMarkInMap
		{
			get
			{
				var waypoint = new Waypoint() { Name = "Highlight", Flags = InternalPointMarkFlag, Visible = true };
				DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.HighlightStyle, waypoint);
				return new WaypointEx(waypoint, null) { Hidden = true };
			}
		}

		public static WaypointEx DragButtonInMap
		{
			get
			{
				var waypoint = new Waypoint() { Name = "DragButton", Flags = InternalPointMarkFlag, Visible = true };
				DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.DragButton, waypoint);
				return new WaypointEx(waypoint, null) { Hidden = true };
			}
		}

		public static WaypointEx CursorMarkInMap
		{
			get
			{
				var waypoint = new Waypoint() { Name = "Cursor", Flags = CursorFlag, Visible = true };
				DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.CursorStyle, waypoint);
				return new WaypointEx(waypoint, null);
			}
		}

		public static WaypointEx LocationMarkInMap
		{
			get
			{
				// The name comes from localized resources, so it changes with the app language.
				var waypoint = new Waypoint() { Name = AppResources.MyLocation, Flags = MyLocationFlag, Visible = true };
				DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.MyLocationStyle, waypoint);
				return new WaypointEx(waypoint, null);
			}
		}

		public static bool IsCalpoint(IMark mark)
		{
			return HelperX.IsFlagSet(mark.Flags, StyleCalpointFlag);
		}

		public static bool IsInternal(IMark mark)
		{
			return HelperX.IsFlagSet(mark.Flags, InternalFlag);
		}

		/// <summary>
		/// The result is inverted: it is true when the point-mark flag bits are not set on the
		/// mark.
		/// </summary>
		public static bool InternalIncludePm(IMark mark)
		{
			return !HelperX.IsFlagSet(mark.Flags, InternalPointMarkFlag);
		}

		public static bool IsCursor(IMark mark)
		{
			return HelperX.IsFlagSet(mark.Flags, CursorFlag);
		}

		public static bool IsMyLocation(IMark mark)
		{
			return HelperX.IsFlagSet(mark.Flags, MyLocationFlag);
		}

		public static bool IsEmptyWorld(IMark mark)
		{
			return HelperX.IsFlagSet(mark.Flags, EmptyWorldFlag);
		}

		public static bool IsDebugInfo(IMark mark)
		{
			return HelperX.IsFlagSet(mark.Flags, DebugInfoFlag);
		}

		/// <summary>
		/// The enum value is cast straight to int and used as the flag mask, so InternalLayer
		/// values must be bit patterns that match those stored in Flags.
		/// </summary>
		public static bool IsInternalLayer(IMark mark, EnumsConsts.InternalLayer layer)
		{
			return HelperX.IsFlagSet(mark.Flags, (int)layer);
		}

		public static IMarkEx DebugTileInfo
		{
			get
			{
				// The name is the enum member's text, and layer 10000 is well above the 0 and -10
				// layers used below.
				return new DrawingEx(new Drawing()
				{
					Name = EnumsConsts.InternalLayer.DebugInfo.ToString(),
					Flags = DebugInfoFlag,
					Layer = 10000,
				}, null);
			}
		}

		public static IMarkEx EmptyWorld
		{
			get
			{
				// Covers the whole globe, -180 to 180 longitude and -90 to 90 latitude, at zoom 1
				// to 21. The item needs no calibration and is given ID -1.
				return new MapEx(new MapItem()
				{
					Name = EnumsConsts.InternalLayer.EmptyWorld.ToString(),
					Url = "EmptyWorld",
					Flags = EmptyWorldFlag,
					Layer = 0,
					AreaEast = 180,
					AreaWest = -180,
					AreaNorth = 90,
					AreaSouth = -90,
					MinZoomLevel = 1,
					MaxZoomLevel = 21,

					Calibration = CalibrationInfo.CreateDontNeedThis(),
				}, null)
				{
					ID = -1
				};
			}
		}

		/// <summary>
		/// These test items set no Flags, so they do not carry the constants checked above.
		/// </summary>
		public static IMarkEx TestMapBoxEgypt
		{
			get
			{
				var mapItem = new MapItem()
				{
					Name = "MapBox Egypt",
					Url = "test-egypt.mbtiles",
					AreaEast = 180,
					AreaWest = -180,
					AreaNorth = 90,
					AreaSouth = -90,
					MinZoomLevel = 3,
					MaxZoomLevel = 13,
				};

				return new MapEx(mapItem, null);
			}
		}

		public static IMarkEx TestVecCyterixNamibia_3D
		{
			get
			{
				var mapItem = new MapItem()
				{
					Name = "Namibia_Osm",
					Url = "Namibia_OSM.cyterix",
					Layer = 0,
					AreaEast = 30,
					AreaWest = 10,
					AreaNorth = -15,
					AreaSouth = -30,
					MinZoomLevel = 3,
					MaxZoomLevel = 19,
				};

				return new MapEx(mapItem, null);
			}
		}
		/// <summary>
		/// Identical to the 3D item except for Layer, which is -10 instead of 0.
		/// </summary>
		public static IMarkEx TestVecCyterixNamibia_2D
		{
			get
			{
				var mapItem = new MapItem()
				{
					Name = "Namibia_Osm",
					Url = "Namibia_OSM.cyterix",
					Layer = -10,
					AreaEast = 30,
					AreaWest = 10,
					AreaNorth = -15,
					AreaSouth = -30,
					MinZoomLevel = 3,
					MaxZoomLevel = 19,
				};

				return new MapEx(mapItem, null);
			}
		}
	}
}
