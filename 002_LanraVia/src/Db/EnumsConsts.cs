using System;

namespace LanraVia.Db
{
    public class EnumsConsts
    {
        [Flags]
        public enum eDatatypes
        {
            /// <summary>
            /// 0
            /// </summary>
            None = 0,
            Unknown = None,
            /// <summary>
            /// Bit 0 is left unassigned, so every real data kind starts at 2.
            /// </summary>
            not_used = 1,
            Waypoint = 1 << 1,
            Route = 1 << 2,
            RouteWP = 1 << 3,
            Track = 1 << 4,
            Trackpoint = 1 << 5,
            Map = 1 << 6,
            Database = 1 << 7,
            MapTile = 1 << 8,
            Record = 1 << 9,
            Poi = 1 << 10,
            Table = 1 << 11,
            Drawing = 1 << 12,
            Categorie = 1 << 13,
            Folder = 1 << 14,
            Project = 1 << 15,
            ProjectItem = 1 << 16,
            Package = 1 << 17,
            CloudFile = 1 << 18,
            MobileDevice = 1 << 19,
            GpsDevice = 1 << 20,
            Connection = 1 << 21,
            ProjParams = 1 << 22,
            SharedLocation = 1 << 23,
            DrawingEntity = 1 << 24,
            Photo = 1 << 25,
            TrackFitness = 1 << 26,
            TrackpointFitness = 1 << 27,
            DbFolderDrawerSubcategorie = 1 << 28,
            /// <summary>
            /// Files to import: a map file (the kind a maps table imports), routing data.
            /// </summary>
            QV9 = Map,
            Itinero = 1 << 30,
            /// <summary>
            /// What a database file holds (the datatype it is opened with).
            /// </summary>
            NONE = None,
            USER = Database,
            POI = Poi,
            MAPS = Map,
            FULLMAP = Map,
            ORIENTATION = ProjParams,
            POI_TRACK = Poi | Track,
            POI_CACHE = Poi | MapTile,
            MAP_CACHE = Map | MapTile,
            /// <summary>
            /// Waypoint | Route | Track | Map | Drawing | Project | Photo
            /// </summary>
            All = Waypoint | Route | Track | Map | Drawing | Project | Photo,
            /// <summary>
            /// Unlike All, this leaves out Map and Project but adds the two fitness kinds, so it
            /// covers only drawable marks.
            /// </summary>
            AllMarks = Waypoint | Route | Track | Drawing | Photo | TrackFitness | TrackpointFitness,
            // Zusammenfassungen (werden mit Abfragen benötigt)
            /// <summary>
            /// Database | Folder | CloudFile
            /// </summary>
            Files = Database | Folder | CloudFile,
            /// <summary>
            /// The data of a GPS: whatever a file holds, the kinds ImportManager imports in one pass.
            /// </summary>
            Devicegps = Waypoint | Track | Route | QV9 | Poi | Photo | Itinero,
            /// <summary>
            /// The column layout of a track's data points that shows pace, heartbeats and steps
            /// first (ListColumns); no record is of this kind. Bit 31, the last one free.
            /// </summary>
            TrackDataPoint = 1 << 31,
            // Other names of the kinds above, as the program names them.
            none = None,
            memostuff = None,
            Wp = Waypoint,
            waypoint = Waypoint,
            WayPoint = Waypoint,
            eWayPoint = Waypoint,
            Waypoints = Waypoint,
            Marks = Waypoint,
            Point = Waypoint,
            ShpPoint = Waypoint,
            Routepoint = Waypoint,
            Trace = Waypoint,
            route = Route,
            Routes = Route,
            Plans = Route,
            db = Route,
            Link = Route,
            Polygon = Route,
            Analysis = Route,
            eMapObject = Route,
            routepoint = RouteWP,
            RouteWaypoint = RouteWP,
            Roadbook = RouteWP,
            Style = RouteWP,
            MarkValue = RouteWP,
            Category = RouteWP,
            track = Track,
            Tracks = Track,
            Gps = Track,
            Polyline = Track,
            Line = Track,
            ShpPolyl = Track,
            eTrackPoint = Track,
            sightingpoints = Track,
            Extent = Track,
            trackpoint = Trackpoint,
            pois = Trackpoint,
            Db = Trackpoint,
            Mapitem = Map,
            MapItem = Map,
            MapEx = Map,
            ProjMap = Map,
            File = Map,
            MapPart = Map,
            MapPartitioning = Map,
            WaypointCategory = Map,
            eInternalPoi = Map,
            Databases = Database,
            Md4 = Database,
            FileItem = Database,
            Background = MapTile,
            queryresult = Record,
            poi = Poi,
            PoiDb = Poi,
            WaypointPoi = Poi,
            DbMap = Poi,
            selection = Table,
            quicklinks = Drawing,
            Area = Drawing,
            ShpPolyg = Drawing,
            MapPolygons = Drawing,
            Legend = Drawing,
            Mediaobjects = Folder,
            projects = Project,
            Places = Project,
            Gadgets = MobileDevice,
            GpsOnline = GpsDevice,
            QlmLocationSet = GpsDevice,
            ProjGroup = ProjParams,
            waypoint_shared = SharedLocation,
            Location = SharedLocation,
            Points = DrawingEntity,
            DrawingPublic = DrawingEntity,
            FigureRenderElement = DrawingEntity,
            photo = Photo,
            Photos = Photo,
            FigurePhoto = Photo,
            Image = Photo,
            LocationPoints = Photo,
            TrackStats = TrackFitness,
            TrackData = TrackpointFitness,
            other = Package,
        }
        /// <summary>
        /// Flags Eigenschaften
        /// </summary>
        [Flags]
        public enum eFlags
        {
            None = 0,
            _notused1 = 1,
            SharedLocation = 1 << 1,//2
            SaveTracklog = 1 << 2,//4
            CenterLocation = 1 << 3,//8
            DontUseForNav = 1 << 10,//1024
            IsDestination = 1 << 11,//2048
            ActiveRoute = 1 << 12,//4096
            /// <summary>
            /// Bit 24 is defined out of order after bit 12; bits 4 to 9 and 14 are unassigned and
            /// free for new flags.
            /// </summary>
            ActiveTracklog = 1 << 24,//16777216
            SyncGeoExif = 1 << 13,//8192
            AstroInfos = 1 << 15,//32768
            OnlineDataSource = 1 << 16,//65536
            SharedNewLocationSayName = 1 << 17,//131072
            RouteWPDontShow = 1 << 18,//262144
            /// <summary>
            /// A direction of a navigation result, not a station of the route.
            /// </summary>
            IsNaviDirection = RouteWPDontShow,
            SharedShowSpeed = 1 << 19,//524288
            RouteDontAutoCalc = 1 << 20,//1048576
            AlternativeRoute = 1 << 21,//2097152
            /// <summary>
            /// Für spotloc; wird vom Gerät als Zwischenziel markiert
            /// </summary>
            IntermediatePoint = 1 << 22,//4194304
            StartpointRoundtrip = 1 << 23,//8388608
        }
        [Flags]
        public enum eFlagsMap
        {
            None = 0,
            /// <summary>
            /// Bits 3 to 8 and 10 to 11 are unassigned.
            /// </summary>
            Crypted_1 = 1,
            NeedOnlineActivation = 1 << 1,//2
            ShowLegendOnOpen = 1 << 9,//512
            MapNeedsRegularyRefresh = 1 << 12,//4096
            MapDontUseCache = 1 << 13,//8192
            MapDontUseServer = 1 << 14,//16384
            CacheRasterTiles = 1 << 15,//32768
            OnlinePois = 1 << 16,//65536
            UrlIsFolder = 1 << 17,//131072
            Predefined = 1 << 18,//262144
        }
        [Flags]
        public enum InternalLayer
        {
            /// <summary>
            /// Bit 31 is the sign bit, so Internal is int.MinValue and every layer combined with it
            /// is negative; a test like layer &lt; 0 finds all internal layers.
            /// </summary>
            Internal = 1 << 31,//-2147483648
            DebugInfo = 1 << 30 | Internal,//-1073741824
            MapGrid = 1 << 29 | Internal,//-1610612736
            EmptyWorld = 1 << 28 | Internal,//-1879048192
            Cursor = 1 << 27 | Internal,//-2013265920
            MyLocation = 1 << 26 | Internal,//-2080374784
            Highlight = 1 << 25 | Internal,//-2113929216
            Calpoint = 1 << 24 | Internal,//-2130706432
            OnlineWeatherIcons = 1 << 22 | Internal,//-2143289344
            PrintPreview = 1 << 21 | Internal,//-2145386496
            DayNightTerminator = 1 << 20 | Internal,//-2146435072
            Measurement = 1 << 19 | Internal,//-2146959360
            ScaleBar = 1 << 23 | Internal,
            Tmp_Export = 1 << 18 | Internal,
            /// <summary>
            /// The low bits 0 and 1 are modifiers that share the value space with the internal
            /// layers above, so they can be OR-ed onto a layer id without clashing with bits 19 to
            /// 31.
            /// </summary>
            RouteQvmHack = 1,
            NoMouseOverHighlight = 1 << 1,
            /// <summary>
            /// This is 3, so it contains both RouteQvmHack and NoMouseOverHighlight; a HasFlag
            /// check for either of them is true for NoContextmenu.
            /// </summary>
            NoContextmenu = 1 << 1 | 1,
        }

        /// <summary>
        /// Flags of drawings that exist only while the program runs.
        /// </summary>
        [Flags]
        public enum DrawingFlags
        {
            /// <summary>
            /// The internal bit: the drawing is never written to a database or a project.
            /// </summary>
            Dont_Save = 1 << 31,
        }
        /// <summary>
        /// Style Eigenschaften
        /// </summary>
        [Flags]
        public enum eFlagsStyle
        {
            None = 0,
            UseBitmapColors = 1,
            HideName = 1 << 1,
            PlainLine = 1 << 2,
            PlainPoints = 1 << 3,
            DirectionArrows = 1 << 4,
            TrpDots = 1 << 5,
            Dashed = 1 << 6,
            Breaks = 1 << 7,
            AllignTopMiddle = 1 << 8,//256
            SegmentcolorsAltitude = 1 << 11,//2048
            SegmentcolorsSpeed = 1 << 12,//4096
            SegmentcolorsSurface = 1 << 13,//8192
            SegmentcolorsPace = 1 << 14,//16384
            SegmentcolorsHeartbeats = 1 << 15,//32768
            SegmentcolorsCadence = 1 << 16,//65536
            UseSegmentcolors = 1 << 17,//131072
            /// <summary>
            /// The sum of bits 11 to 16 is 129024. UseSegmentcolors (bit 17) is left out, so it
            /// switches colouring on separately from choosing the kind.
            /// </summary>
            Segmentcolors = SegmentcolorsAltitude | SegmentcolorsSpeed | SegmentcolorsSurface | SegmentcolorsPace | SegmentcolorsHeartbeats | SegmentcolorsCadence,//129024
            /// <summary>
            /// Colours by the track points' temperature (bit 18, the first free after
            /// UseSegmentcolors).
            /// </summary>
            SegmentcolorsTemperature = 1 << 18,//262144
            // The names the colour picker gives the kinds.
            FSAlt = SegmentcolorsAltitude,
            FSSpeed = SegmentcolorsSpeed,
            FSTemp = SegmentcolorsTemperature,
            FSCadence = SegmentcolorsCadence,
            FSHeartbeat = SegmentcolorsHeartbeats,
            SPSurface = SegmentcolorsSurface,
            StyleSegmentColorsOnly = UseSegmentcolors,
        }
        /// <summary>
        /// Flags Eigenschaften
        /// </summary>
        [Flags]
        public enum eDetailsFlags
        {
            /// <summary>
            /// There is no None member, so a zero value has no name here, and the tabs start at bit
            /// 4.
            /// </summary>
            InfoTab = 1 << 4,
            XYTab = 1 << 5,
            LegendTab = 1 << 6,
        }
        /// <summary>
        /// The tabs of eDetailsFlags as a mark's Flags carry them, to test with Selection.HasFlag.
        /// </summary>
        public static class eDatatypesUnionBits
        {
            public const int InfoDetails = (int)eDetailsFlags.InfoTab;
            public const int LatLonDetails = (int)eDetailsFlags.XYTab;
            public const int LegendDetails = (int)eDetailsFlags.LegendTab;
        }
        [Flags]
        public enum eStatisticFlags
        {
            None = 0,
            Length = 1,
            Duration = 1 << 1,
            StartTime = 1 << 2,
            CountPoints = 1 << 3,
            SpeedMin = 1 << 4,
            SpeedMax = 1 << 5,
            SpeedAvg = 1 << 6,
            SpeedAvgMoving = 1 << 7,
            TimeMoving = 1 << 8,//256
            TimePaused = 1 << 9,
            AltSumUp = 1 << 10,
            AltSumDown = 1 << 11,
            AltMin = 1 << 12,
            AltMax = 1 << 13,
            HeartbeatsMin = 1 << 14,
            HeartbeatsMax = 1 << 15,
            HeartbeatsAvg = 1 << 16,
            StepsMin = 1 << 17,
            StepsMax = 1 << 18,
            StepsAvg = 1 << 19,
            GrmCalories = 1 << 20,
            GrmAvgCadence = 1 << 21,
            GrmAltAscent = 1 << 22,
            GrmAltDescent = 1 << 23,
            /// <summary>
            /// The members run through bit 24 with no gaps, so a full mask fits well inside a
            /// positive int.
            /// </summary>
            Area = 1 << 24,
        }

        /// <summary>
        /// Flags of map layers that are not map files: a layer shown under the others after a
        /// restart, one that only gives information, one read for its text content only (bits
        /// left free in eFlagsMap).
        /// </summary>
        [Flags]
        public enum eMapFlags
        {
            None = 0,
            ShowInBackgroundOnReboot = 1 << 3,
            UseInformationOnly = 1 << 4,
            OnlyLoadAndProcessTextualContent = 1 << 5,
        }
        /// <summary>
        /// How a new waypoint (man overboard, shared location) is named.
        /// </summary>
        public enum eNameOpts
        {
            NoName = 0,
            NumberOnly = 1,
            AddressOnline = 2,
        }
        /// <summary>
        /// Marks that the program itself puts into the map; the values are their Flags.
        /// </summary>
        public enum eMarkGPSEnum
        {
            eInternalLayer = InternalLayer.Internal,
            eIniCrosshair = InternalLayer.Cursor,
            eINIMyLocation = InternalLayer.MyLocation,
        }
        public static int GetFlag(eMarkGPSEnum mark)
        {
            return (int)mark;
        }
        /// <summary>
        /// Values of a mark's Flags, to test with IsFlagSet: the internal marks share the bits of
        /// InternalLayer; ShowOnMap is the active route (eFlags.ActiveRoute), Predefined a map the
        /// program brings (eFlagsMap.Predefined).
        /// </summary>
        public class AppInfoFlags
        {
            public const int Internal = (int)InternalLayer.Internal;
            public const int Cursor = (int)InternalLayer.Cursor;
            public const int MyLocation = (int)InternalLayer.MyLocation;
            public const int Measurement = (int)InternalLayer.Measurement;
            public const int ShowOnMap = (int)eFlags.ActiveRoute;
            public const int Predefined = (int)eFlagsMap.Predefined;
            /// <summary>
            /// A tour of an online portal of which only the summary is loaded yet.
            /// </summary>
            public const int NeedDownloadingFullData = (int)eFlags.OnlineDataSource;
        }
        /// <summary>
        /// c-tor
        /// </summary>
        public EnumsConsts()
        {
        }
    }
}
