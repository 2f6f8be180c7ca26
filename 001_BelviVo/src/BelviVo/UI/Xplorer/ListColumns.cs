/*
 * Decides which grid columns are shown for each datatype in the Xplorer lists, and lets the user
 * switch them on and off from a menu. Initialize stores the caller's per-datatype column lists in
 * UserColumns. It then builds a fixed default list for each datatype and drops some stored lists
 * whose length differs from their default. GetGridColumns turns the stored list, or the default
 * when none is stored, into the visible GridColumn objects, in list order. BuildColumnMenu adds
 * one check item per column, which flips Visible and calls back so the grid can be rebuilt. Both
 * methods read _defaults, so Initialize must run before either of them.
 */
using System.Collections.Generic;
using System.Linq;
using LanraVia.Db;

using Eto.Forms;

using LanraVia.Localization;
using LC = kG.lyn;

namespace BelviVo.UI.Xplorer
{

    /// <summary>
    /// Holds only static state, so every caller shares it. UserColumns is the same dictionary
    /// object that was handed to Initialize, so the removals made there and the additions and
    /// Visible changes made by the menu all show up in the caller's dictionary.
    /// </summary>
    public class ListColumns
    {
        /// <summary>
        /// GetKnownColumn maps each member to a grid column. Numbers are explicit and have gaps:
        /// 23, 34 and 42 are unused, and the Stat_ block starts at 100 and the GrmTrExt_ block at
        /// 200. A value that is not a member gets null from GetKnownColumn.
        /// </summary>
        public enum Type
        {                
            IconNameColumn = 1, // ImageTextIconNameColumn,
            CalibrationColumn = 2, // CalibrationColumn,
            UrlColumn = 3, // UrlColumn,
            AltitudeColumn = 4, // AltitudeColumn,
            CoordinateColumn = 5, // CoordinateColumn,
            /// <summary>
            /// MarkValueColumnNumber and MarkValueColumnPos have no ready-made column.
            /// GetKnownColumn builds them each time through GridColumnWithTitle, right aligned.
            /// </summary>
            MarkValueColumnNumber = 6,
            CommentColumn = 7, // CommentColumn,
            SourceColumn = 8, // SourceColumn,
            Count = 9, // StatisticCount,
            Length = 10, // StatisticLength,
            Starttime = 11, // StatisticStarttime,
            Duration = 12, // StatisticDuration,
            MarkValueColumnPos = 13,
            TotalDistColumn = 14, // TotalDistColumn,
            TotalTimeColumn = 15, // TotalTimeColumn,
            FpColumn = 16, // FpColumn,
            GarminShp = 17, // GarminShpColumn,
            DatetimeColumn = 18, // DatetimeLocalColumn,
            TimeofdayColumn = 19, // TimeofdayColumn,
            SpeedColumn = 20, // SpeedColumn,
            SummaryColumn = 21, // SummaryColumn,
            /// <summary>
            /// DebugColumnIdParent, DebugColumnId and DebugColumnTags are in no default list. The
            /// menu only lists entries that a list holds, so these appear only when a stored list
            /// contains them.
            /// </summary>
            DebugColumnIdParent = 22,
            DebugColumnId = 24,
            HeartbeatColumn = 25,
            StepsperminuteColumn = 26,
            TemperaturColumn = 27,
            PressureColumn = 28,
            DepthColumn = 29,
            LabelColumn = 30, // NameColumn,
            DebugColumnTags = 31,
            PoiCatColumn = 32,
            OsmSurface = 33,
            MapScale = 35, // ScaleColumn,
            RecordCreated = 36, // RecordCreatedColumn,
            ProjItemMapPos = 37, // ProjItemMapPosColumn,
            CourseColumn = 38, // CourseColumn,
            StyleColumn = 39, // StyleColumn,            
            ThumbColumn = 40, // ThumbColumn,
            ContinentColumn = 41,
            CountryColumn = 43,
            CountryCodeColumn = 44,
            CityColumn = 45,
            DriveColumn = 46,
            PathColumn = 47,
            FilenameColumn = 48,
            FileSize = 49, // SizeBytesColumn,
            LinksCount = 50, // LinksCountColumn,
            PaceColumn = 51, // PaceColumn,
            Rating = 52, // RatingColumn,
            Tags = 53,
            Stat_SpeedMin = 100, // SpeedMinColumn,
            Stat_SpeedMax = 101, // SpeedMaxColumn,
            Stat_SpeedAvg = 102, // SpeedAvgColumn,
            Stat_SpeedAvgMoving = 103, // SpeedAvgMovingColumn,
            Stat_TimeMoving = 104, // TimeMovingColumn,
            Stat_TimePaused = 105, // TimePausedColumn,
            Stat_AltSumUp = 106, // AltSumUpColumn,
            Stat_AltSumDown = 107, // AltSumDownColumn,
            Stat_AltMin = 108, // AltMinColumn,
            Stat_AltMax = 109, // AltMaxColumn,
            Stat_HeartbeatsMin = 110, // HeartbeatsMinColumn,
            Stat_HeartbeatsMax = 111, // HeartbeatsMaxColumn,
            Stat_HeartbeatsAvg = 112, // HeartbeatsAvgColumn,
            Stat_StepsMin = 113, // StepsMinColumn,
            Stat_StepsMax = 114, // StepsMaxColumn,
            Stat_StepsAvg = 115, // StepsAvgColumn,
            Stat_Sport = 116, // SportColumn,
            Stat_Area = 130, // AreaColumn,
            /// <summary>
            /// GrmTrExt_AvgCadence is also missing from the Track and TrackStats defaults. Only
            /// Calories, AltAscent and AltDescent from this block are listed there.
            /// </summary>
            GrmTrExt_Calories = 200, // GarminTrackExtCaloriesColumn,
            GrmTrExt_AvgCadence = 201, // GarminTrackExtAvgCadenceColumn,
            GrmTrExt_AltAscent = 202, // GarminTrackExtAscentMetersColumn,
            GrmTrExt_AltDescent = 203, // GarminTrackExtDescentMetersColumn,
        }

        /// <summary>
        /// One entry of a per-datatype list: which column it is and whether it is shown. A list's
        /// order is both the grid's column order and the order of the menu's check items.
        /// </summary>
        public class Column
        {
            public Type Type { get; set; }
            public bool Visible { get; set; }
            /// <summary>
            /// Leaves Type at 0, which no enum member uses, and Visible at false.
            /// </summary>
            public Column()
            {

            }
            /// <summary>
            /// Used for every entry of the default lists in Initialize.
            /// </summary>
            public Column(Type type, bool visible)
            {
                Type = type;
                Visible = visible;
            }

            /// <summary>
            /// MemberwiseClone copies both value-type properties, so a clone can be toggled without
            /// changing the default list it came from. JsonIgnore keeps Newtonsoft.Json from
            /// reading or writing this computed property as data.
            /// </summary>
            [Newtonsoft.Json.JsonIgnore]
            public Column Clone { get { return MemberwiseClone() as Column; } }
        }

        /// <summary>
        /// Built only in Initialize and null before it runs. GetGridColumns indexes it directly,
        /// and BuildColumnMenu copies it through Clone, so no list from here is handed to a caller.
        /// </summary>
        static Dictionary<EnumsConsts.eDatatypes, List<Column>> _defaults;

        /// <summary>
        /// May be null when Initialize got null. BuildColumnMenu then creates an empty dictionary
        /// here the first time it is called.
        /// </summary>
        public static Dictionary<EnumsConsts.eDatatypes, List<Column>> UserColumns { get; private set; }

        /// <summary>
        /// Takes the caller's dictionary by reference and may delete entries from it. Any later
        /// change made by the menu lands in the same object.
        /// </summary>
        public static void Initialize(Dictionary<EnumsConsts.eDatatypes, List<Column>> userColumns)
        {
            // Assigned before the defaults exist, but nothing reads it until the count checks
            // below.
            UserColumns = userColumns;

            // A fresh dictionary is built on every call, so calling Initialize again rebuilds all
            // defaults.
            _defaults = new Dictionary<EnumsConsts.eDatatypes, List<Column>>
            {  
                {EnumsConsts.eDatatypes.POI, new List<Column> {
                    new Column(Type.IconNameColumn, true)
                    , new Column(Type.MapScale, true)
                    , new Column(Type.CalibrationColumn, true)
                    , new Column(Type.UrlColumn, true)
                    , new Column(Type.Rating, false)
                    , new Column(Type.RecordCreated, false)
                    , new Column(Type.LinksCount, false)
                    , new Column(Type.CommentColumn, false)
                }},

                {EnumsConsts.eDatatypes.Waypoint, new List<Column> {
                    new Column(Type.StyleColumn, true)
                    , new Column(Type.LabelColumn, true)
                    , new Column(Type.AltitudeColumn, true)
                    , new Column(Type.CoordinateColumn, true)
                    , new Column(Type.DatetimeColumn, false)
                    , new Column(Type.Rating, false)
                    , new Column(Type.RecordCreated, false)
                    , new Column(Type.LinksCount, false)
                    , new Column(Type.CommentColumn, false)
                }},

                {EnumsConsts.eDatatypes.FigurePhoto, new List<Column> {
                    new Column(Type.ThumbColumn, true)
                    , new Column(Type.Rating, true)
                    , new Column(Type.Tags, false)
                    , new Column(Type.LabelColumn, true)
                    , new Column(Type.CoordinateColumn, false)
                    , new Column(Type.DatetimeColumn, true)
                    , new Column(Type.ContinentColumn, false)
                    , new Column(Type.CountryColumn, true)
                    , new Column(Type.CountryCodeColumn, false)
                    , new Column(Type.CityColumn, true)
                    , new Column(Type.DriveColumn, false)
                    , new Column(Type.PathColumn, false)
                    , new Column(Type.FilenameColumn, false)
                    , new Column(Type.FileSize, false)
                    , new Column(Type.RecordCreated, false)
                    , new Column(Type.LinksCount, false)
                    , new Column(Type.CommentColumn, false)
                }},

                {EnumsConsts.eDatatypes.FigureRenderElement, new List<Column> {
                    new Column(Type.LabelColumn, true)
                    , new Column(Type.Rating, false)
                    , new Column(Type.StyleColumn, false)
                    , new Column(Type.PoiCatColumn, true)
                    , new Column(Type.CommentColumn, true)
                }},

                {EnumsConsts.eDatatypes.MarkValue, new List<Column> {
                    new Column(Type.MarkValueColumnNumber, true)
                    , new Column(Type.CommentColumn, true)
                    , new Column(Type.SourceColumn, true)
                }},

                {EnumsConsts.eDatatypes.Route, new List<Column> {
                    new Column(Type.StyleColumn, true)
                    , new Column(Type.LabelColumn, true)
                    , new Column(Type.Count, true)
                    , new Column(Type.Length, true)
                    , new Column(Type.Starttime, true)
                    , new Column(Type.Duration, true)
                    , new Column(Type.Stat_AltSumUp, false)
                    , new Column(Type.Stat_AltSumDown, false)
                    , new Column(Type.Stat_AltMin, false)
                    , new Column(Type.Stat_AltMax, false)
                    , new Column(Type.Rating, false)
                    , new Column(Type.RecordCreated, false)
                    , new Column(Type.SummaryColumn, false)
                    , new Column(Type.LinksCount, false)
                    , new Column(Type.CommentColumn, false)
                }},

                {EnumsConsts.eDatatypes.Track, new List<Column> {
                    new Column(Type.StyleColumn, true)
                    , new Column(Type.LabelColumn, true)
                    , new Column(Type.Count, true)
                    , new Column(Type.Length, true)
                    , new Column(Type.Starttime, true)
                    , new Column(Type.Duration, true)
                    ,new Column(Type.Stat_Sport, false)
                    ,new Column(Type.Stat_SpeedMin, false)
                    ,new Column(Type.Stat_SpeedMax, false)
                    ,new Column(Type.Stat_SpeedAvg, false)
                    ,new Column(Type.Stat_SpeedAvgMoving, false)
                    ,new Column(Type.Stat_TimeMoving, false)
                    ,new Column(Type.Stat_TimePaused, false)
                    ,new Column(Type.Stat_AltSumUp, false)
                    ,new Column(Type.Stat_AltSumDown, false)
                    ,new Column(Type.Stat_AltMin, false)
                    ,new Column(Type.Stat_AltMax, false)
                    ,new Column(Type.Stat_HeartbeatsMin, false)
                    ,new Column(Type.Stat_HeartbeatsMax, false)
                    , new Column(Type.Stat_HeartbeatsAvg, false)
                    ,new Column(Type.Stat_StepsMin, false)
                    ,new Column(Type.Stat_StepsMax, false)
                    , new Column(Type.Stat_StepsAvg, false)
                    ,new Column(Type.GrmTrExt_Calories, false)
                    ,new Column(Type.GrmTrExt_AltAscent, false)
                    ,new Column(Type.GrmTrExt_AltDescent, false)
                    ,new Column(Type.Stat_Area, false)
                    , new Column(Type.Rating, false)
                    , new Column(Type.RecordCreated, false)
                    , new Column(Type.SummaryColumn, false)
                    , new Column(Type.LinksCount, false)
                    , new Column(Type.CommentColumn, false)
                }},

                {EnumsConsts.eDatatypes.TrackStats, new List<Column> {
                    new Column(Type.StyleColumn, true)
                    , new Column(Type.LabelColumn, true)
                    , new Column(Type.Stat_Sport, true)
                    , new Column(Type.Count, false)
                    , new Column(Type.Length, true)
                    , new Column(Type.Starttime, true)
                    , new Column(Type.Duration, true)
                    , new Column(Type.Stat_SpeedMin, false)
                    , new Column(Type.Stat_SpeedMax, false)
                    , new Column(Type.Stat_SpeedAvg, false)
                    , new Column(Type.Stat_SpeedAvgMoving, false)
                    , new Column(Type.Stat_TimeMoving, false)
                    , new Column(Type.Stat_TimePaused, false)
                    , new Column(Type.Stat_AltSumUp, false)
                    , new Column(Type.Stat_AltSumDown, false)
                    , new Column(Type.Stat_AltMin, false)
                    , new Column(Type.Stat_AltMax, false)
                    , new Column(Type.Stat_HeartbeatsMin, false)
                    , new Column(Type.Stat_HeartbeatsMax, false)
                    , new Column(Type.Stat_HeartbeatsAvg, true)
                    , new Column(Type.Stat_StepsMin, false)
                    , new Column(Type.Stat_StepsMax, false)
                    , new Column(Type.Stat_StepsAvg, true)
                    , new Column(Type.GrmTrExt_Calories, true)
                    , new Column(Type.GrmTrExt_AltAscent, false)
                    , new Column(Type.GrmTrExt_AltDescent, false)
                    , new Column(Type.Stat_Area, false)
                    , new Column(Type.Rating, false)
                    , new Column(Type.RecordCreated, false)
                    , new Column(Type.SummaryColumn, false)
                    , new Column(Type.LinksCount, false)
                    , new Column(Type.CommentColumn, false)
                }},

                {EnumsConsts.eDatatypes.Trackpoint, new List<Column> {
                    new Column(Type.StyleColumn, true)
                    , new Column(Type.LabelColumn, true)
                    , new Column(Type.AltitudeColumn, false)
                    , new Column(Type.CoordinateColumn, false)
                    , new Column(Type.MarkValueColumnPos, true)
                    , new Column(Type.TotalDistColumn, true)
                    , new Column(Type.TotalTimeColumn, true)
                    , new Column(Type.GarminShp, true)
                    , new Column(Type.LinksCount, false)
                    , new Column(Type.CommentColumn, true)
                }},

                {EnumsConsts.eDatatypes.TrackData, new List<Column> {
                    new Column(Type.MarkValueColumnPos, true)
                    , new Column(Type.FpColumn, true)
                    , new Column(Type.CoordinateColumn, true)
                    , new Column(Type.DatetimeColumn, false)
                    , new Column(Type.TimeofdayColumn, true)
                    , new Column(Type.AltitudeColumn, true)
                    , new Column(Type.SpeedColumn, true)
                    , new Column(Type.CourseColumn, true)
                    , new Column(Type.TotalDistColumn, false)
                    , new Column(Type.TotalTimeColumn, false)
                    , new Column(Type.PaceColumn, false)
                    , new Column(Type.HeartbeatColumn, false)
                    , new Column(Type.StepsperminuteColumn, false)
                    , new Column(Type.TemperaturColumn, false)
                    , new Column(Type.PressureColumn, false)
                    , new Column(Type.DepthColumn, false)
                    , new Column(Type.OsmSurface, false)

                    , new Column(Type.Rating, false)
                    , new Column(Type.LinksCount, false)
                    , new Column(Type.CommentColumn, false)
                }},

                {EnumsConsts.eDatatypes.TrackDataPoint, new List<Column> {
                    new Column(Type.MarkValueColumnPos, true)
                    , new Column(Type.FpColumn, false)
                    , new Column(Type.CoordinateColumn, false)
                    , new Column(Type.DatetimeColumn, false)
                    , new Column(Type.TimeofdayColumn, true)
                    , new Column(Type.AltitudeColumn, true)
                    , new Column(Type.SpeedColumn, true)
                    , new Column(Type.CourseColumn, false)
                    , new Column(Type.TotalDistColumn, false)
                    , new Column(Type.TotalTimeColumn, false)
                    , new Column(Type.PaceColumn, true)
                    , new Column(Type.HeartbeatColumn, true)
                    , new Column(Type.StepsperminuteColumn, true)
                    , new Column(Type.TemperaturColumn, false)
                    , new Column(Type.PressureColumn, false)
                    , new Column(Type.DepthColumn, false)
                    , new Column(Type.OsmSurface, false)

                    , new Column(Type.LinksCount, false)
                    , new Column(Type.CommentColumn, false)
                }},

                {EnumsConsts.eDatatypes.ProjectItem, new List<Column> {
                    new Column(Type.IconNameColumn, true)
                    , new Column(Type.ProjItemMapPos, true)               
                    , new Column(Type.CommentColumn, true)
                    , new Column(Type.SummaryColumn, false)
                    , new Column(Type.RecordCreated, false)
                }},

                {EnumsConsts.eDatatypes.ProjGroup, new List<Column> {
                    new Column(Type.IconNameColumn, true)
                    , new Column(Type.SummaryColumn, false)
                    , new Column(Type.RecordCreated, false)
                    , new Column(Type.LinksCount, false)
                    , new Column(Type.CommentColumn, true)
                }}, 

                {EnumsConsts.eDatatypes.ProjMap, new List<Column> {
                    new Column(Type.StyleColumn, true)
                    , new Column(Type.LabelColumn, true)
                    , new Column(Type.SummaryColumn, false)
                    , new Column(Type.RecordCreated, false)
                    , new Column(Type.LinksCount, false)
                    , new Column(Type.CommentColumn, true)
                }}

            };

            // With null there is nothing to check. Only Trackpoint, ProjectItem, TrackData,
            // Waypoint, FigurePhoto, Track and Route are checked. Stored lists for the other
            // datatypes are kept whatever their length.
            if (UserColumns != null)
            {
                // Only the entry count is compared, not the types or their order. For example, a
                // stored Trackpoint list of 9 entries against the 10 defaults is removed, and
                // GetGridColumns then falls back to the default for Trackpoint.
                if (UserColumns.ContainsKey(EnumsConsts.eDatatypes.Trackpoint) && UserColumns[EnumsConsts.eDatatypes.Trackpoint].Count != _defaults[EnumsConsts.eDatatypes.Trackpoint].Count)
                    UserColumns.Remove(EnumsConsts.eDatatypes.Trackpoint);

                // ProjectItem has 5 default entries.
                if (UserColumns.ContainsKey(EnumsConsts.eDatatypes.ProjectItem) && UserColumns[EnumsConsts.eDatatypes.ProjectItem].Count != _defaults[EnumsConsts.eDatatypes.ProjectItem].Count)
                    UserColumns.Remove(EnumsConsts.eDatatypes.ProjectItem);

                // TrackData has 20 default entries.
                if (UserColumns.ContainsKey(EnumsConsts.eDatatypes.TrackData) && UserColumns[EnumsConsts.eDatatypes.TrackData].Count != _defaults[EnumsConsts.eDatatypes.TrackData].Count)
                    UserColumns.Remove(EnumsConsts.eDatatypes.TrackData);

                // Waypoint has 9 default entries. When its stored list differs from that, the
                // stored POI, Route, Track and TrackData lists are removed too, whatever their own
                // lengths.
                if (UserColumns.ContainsKey(EnumsConsts.eDatatypes.Waypoint) && UserColumns[EnumsConsts.eDatatypes.Waypoint].Count != _defaults[EnumsConsts.eDatatypes.Waypoint].Count)
                {
                    // Dictionary.Remove returns false for an absent key, so removing datatypes
                    // that were never stored does nothing.
                    UserColumns.Remove(EnumsConsts.eDatatypes.Waypoint);
                    UserColumns.Remove(EnumsConsts.eDatatypes.POI);
                    UserColumns.Remove(EnumsConsts.eDatatypes.Route);
                    UserColumns.Remove(EnumsConsts.eDatatypes.Track);
                    UserColumns.Remove(EnumsConsts.eDatatypes.TrackData);
                }
                
                // FigurePhoto has 17 default entries.
                if (UserColumns.ContainsKey(EnumsConsts.eDatatypes.FigurePhoto) && UserColumns[EnumsConsts.eDatatypes.FigurePhoto].Count != _defaults[EnumsConsts.eDatatypes.FigurePhoto].Count)
                    UserColumns.Remove(EnumsConsts.eDatatypes.FigurePhoto);

                // Track has 32 default entries. If the Waypoint branch already removed Track,
                // ContainsKey is false here and the check is skipped.
                if (UserColumns.ContainsKey(EnumsConsts.eDatatypes.Track) && UserColumns[EnumsConsts.eDatatypes.Track].Count != _defaults[EnumsConsts.eDatatypes.Track].Count)
                    UserColumns.Remove(EnumsConsts.eDatatypes.Track);

                // Route has 15 default entries.
                if (UserColumns.ContainsKey(EnumsConsts.eDatatypes.Route) && UserColumns[EnumsConsts.eDatatypes.Route].Count != _defaults[EnumsConsts.eDatatypes.Route].Count)
                    UserColumns.Remove(EnumsConsts.eDatatypes.Route);

                if (UserColumns.ContainsKey(EnumsConsts.eDatatypes.FigurePhoto) && UserColumns[EnumsConsts.eDatatypes.FigurePhoto].Count != _defaults[EnumsConsts.eDatatypes.FigurePhoto].Count)
                    UserColumns.Remove(EnumsConsts.eDatatypes.FigurePhoto);
            }
        }

        /// <summary>
        /// Uses the stored list when there is one, else the default. Throws KeyNotFoundException if
        /// datatype is in neither, and fails if Initialize has not run. For example, the Waypoint
        /// defaults give 4 columns, Style, Label, Altitude and Coordinate, because the other 5
        /// entries are hidden.
        /// </summary>
        public static List<GridColumn> GetGridColumns(EnumsConsts.eDatatypes datatype)
        {
            List<Column> cols = UserColumns != null && UserColumns.ContainsKey(datatype) ? UserColumns[datatype] : _defaults[datatype];
            // A new list is made on every call, so the caller may change it without affecting the
            // stored entries.
            List<GridColumn> vis = new List<GridColumn>();
            foreach (var c in cols)
            {
                // Hidden entries are skipped but keep their place in the list. Showing one later
                // inserts it at its list position, not at the end. Whatever GetKnownColumn returns
                // is added without checking.
                if (c.Visible)
                    vis.Add(GetKnownColumn(c.Type));
            }
            return vis;
        }

        // Build menu items for each of the known columns of a specific datatype
        // Each menu items checks off if the column is visible or not.
        public static void BuildColumnMenu(MenuItemCollection col1, EnumsConsts.eDatatypes datatype, System.Action action)
        {
            // A datatype without a default gets no menu items, and UserColumns is left unchanged.
            if (!_defaults.ContainsKey(datatype))
                return;

            // This is where UserColumns becomes non-null when Initialize got null, so
            // GetGridColumns can read the stored lists made below.
            if (UserColumns == null)
                UserColumns = new Dictionary<EnumsConsts.eDatatypes, List<Column>>();

            // Records whether a stored list existed before this call. It must be read before the
            // clone is added below, because it decides whether the restore item is offered.
            var repare = UserColumns.ContainsKey(datatype);

            // Clones each default entry, so the stored list starts equal to the default but can be
            // toggled on its own. From here on, GetGridColumns reads this stored list instead of
            // the default.
            if (!repare)
                UserColumns.Add(datatype, _defaults[datatype].Select(l => l.Clone).ToList());

            // One check item per entry, hidden ones included, in list order.
            foreach (var col in UserColumns[datatype])
            {
                // The item text is the grid column's own header text, so menu and grid show the
                // same names.
                string text = GetKnownColumn(col.Type).HeaderText;

                var item = new CheckMenuItem
                {
                    Text = text,
                    Checked = col.Visible
                };
                // The handler writes to the Column object captured when the menu was built, which
                // is the entry in UserColumns. It then calls action, so the caller can rebuild the
                // grid, and the next GetGridColumns sees the new Visible value.
                item.CheckedChanged += (s, e) =>
                {
                     col.Visible = item.Checked;
                     action();
                };
                col1.Add(item);
            }

            // Add reset and test entries for tracks and track data
            if (datatype == EnumsConsts.eDatatypes.Track || datatype == EnumsConsts.eDatatypes.TrackData)
            {
                // Replaces the stored list with clones of another datatype's defaults: TrackStats
                // for Track and TrackDataPoint for TrackData. TrackStats has 32 entries, the same
                // as Track, so the next Initialize keeps it. TrackDataPoint has 19 against 20 for
                // TrackData, so the count check in the next Initialize drops that list.
                var hotfix = new ButtonMenuItem { Text = LC.QeBC(163082) };
                hotfix.Click += (s, e) => {
                    // The old list is removed first because Dictionary.Add throws when the key is
                    // already present.
                    UserColumns.Remove(datatype);
                    var statdatatype = datatype == EnumsConsts.eDatatypes.Track ? EnumsConsts.eDatatypes.TrackStats : EnumsConsts.eDatatypes.TrackDataPoint;
                    UserColumns.Add(datatype, _defaults[statdatatype].Select(c => c.Clone).ToList());
                    action();
                };

                // The text is the localized string followed by the datatype's enum name. A click
                // removes the stored list, so the defaults apply again.
                var test = new ButtonMenuItem { Text = LC.QeBC(163116) +datatype.ToString()};
                test.Click += (s, e) => {
                    UserColumns.Remove(datatype);
                    action();
                };

                // Each Insert at index 0 pushes the earlier ones down. The menu therefore starts
                // with the test item, then the hotfix item, then the separator, followed by the
                // column items added above.
                col1.Insert(0, new SeparatorMenuItem());
                col1.Insert(0, hotfix);
                col1.Insert(0, test);
                
                
            }
            else if (repare)
            {
                // Only offered when a stored list existed before this menu was built. Removing it
                // makes GetGridColumns use the defaults again, and the next BuildColumnMenu clones
                // the defaults afresh.
                var restore = new ButtonMenuItem { Text = LC.QeBC(163136) };
                restore.Click += (s, e) => {
                    UserColumns.Remove(datatype);                    
                    action();
                };
                // Added after the column items, so the separator and the restore item end the
                // menu.
                col1.Add(new SeparatorMenuItem());
                col1.Add(restore);
            }
        }

        // return gridcolumn reference of known column type
        static GridColumn GetKnownColumn(Type text)
        {
            // The parameter named text holds a Type value. Ready-made columns come from
            // PresenterExtensions properties, while the others are built through
            // GridColumnWithTitle with a localized title and an alignment.
            switch (text)
            {
                case Type.IconNameColumn: return PresenterExtensions.ImageTextIconNameColumn;
                case Type.CalibrationColumn: return PresenterExtensions.CalibrationColumn;
                case Type.UrlColumn: return PresenterExtensions.UrlColumn;
                case Type.AltitudeColumn: return PresenterExtensions.AltitudeColumn;
                case Type.CoordinateColumn: return PresenterExtensions.CoordinateColumn;
                // Gets a title and right alignment, but null as its second argument, unlike the
                // location and sensor columns further down.
                case Type.MarkValueColumnNumber: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163150), null, TextAlignment.Right);
                case Type.CommentColumn: return PresenterExtensions.CommentColumn;
                case Type.LabelColumn: return PresenterExtensions.NameColumn;
                case Type.SourceColumn: return PresenterExtensions.SourceColumn;
                case Type.Count: return PresenterExtensions.StatisticCount;
                case Type.Length: return PresenterExtensions.StatisticLength;
                case Type.Starttime: return PresenterExtensions.StatisticStarttime;
                case Type.Duration: return PresenterExtensions.StatisticDuration;
                case Type.MarkValueColumnPos: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163166), null, TextAlignment.Right);
                case Type.TotalDistColumn: return PresenterExtensions.TotalDistColumn;
                case Type.TotalTimeColumn: return PresenterExtensions.TotalTimeColumn;
                case Type.FpColumn: return PresenterExtensions.FpColumn;
                case Type.GarminShp: return PresenterExtensions.GarminShpColumn;
                case Type.DatetimeColumn: return PresenterExtensions.DatetimeLocalColumn;
                case Type.SpeedColumn: return PresenterExtensions.SpeedColumn;
                case Type.CourseColumn: return PresenterExtensions.CourseColumn;
                case Type.SummaryColumn: return PresenterExtensions.SummaryColumn;
                // The debug columns pass only a title and no other arguments.
                case Type.DebugColumnIdParent: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163176));
                case Type.DebugColumnId: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163196));
                case Type.TimeofdayColumn: return PresenterExtensions.TimeofdayColumn;
                case Type.DebugColumnTags: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(162538));
                case Type.StyleColumn: return PresenterExtensions.StyleColumn;
                case Type.ThumbColumn: return PresenterExtensions.ThumbColumn;
                case Type.Rating: return PresenterExtensions.RatingColumn;
                // Passes the same localized string as both the first and second argument.
                // OsmSurface does the same.
                case Type.Tags: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(162538), LC.QeBC(162538), TextAlignment.Left);
                // The location and file columns pass an AppResources text as the second argument
                // and are left aligned. The numeric sensor columns further down are right aligned.
                case Type.ContinentColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163204), LanraVia.Localization.AppResources.TextContinent, TextAlignment.Left);
                case Type.CountryColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163226), LanraVia.Localization.AppResources.TextCountry, TextAlignment.Left);
                case Type.CountryCodeColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163244), LanraVia.Localization.AppResources.TextCountryCode, TextAlignment.Left);
                case Type.CityColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163270), LanraVia.Localization.AppResources.TextCity, TextAlignment.Left);
                case Type.DriveColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163282), LanraVia.Localization.AppResources.TextDrive, TextAlignment.Left);
                case Type.PathColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163296), LanraVia.Localization.AppResources.TextDbFolder, TextAlignment.Left);
                case Type.FilenameColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163308), LanraVia.Localization.AppResources.MenuFile, TextAlignment.Left);
                case Type.FileSize: return PresenterExtensions.SizeBytesColumn;
                case Type.LinksCount: return PresenterExtensions.LinksCountColumn;
                case Type.PaceColumn: return PresenterExtensions.PaceColumn;
                case Type.HeartbeatColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163328), LanraVia.Localization.AppResources.TextHeartbeats, TextAlignment.Right);
                case Type.StepsperminuteColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163370), LanraVia.Localization.AppResources.TextCadence, TextAlignment.Right);
                case Type.TemperaturColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163402), LanraVia.Localization.AppResources.TextTemperature, TextAlignment.Right);
                case Type.PressureColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163428), LanraVia.Localization.AppResources.TextPressure, TextAlignment.Right);
                case Type.DepthColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163448), LanraVia.Localization.AppResources.TextDepth, TextAlignment.Right);
                case Type.PoiCatColumn: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(142936), LanraVia.Localization.AppResources.TextCategorie, TextAlignment.Left);
                case Type.OsmSurface: return PresenterExtensions.GridColumnWithTitle(LC.QeBC(163462), LC.QeBC(163462), TextAlignment.Left);
                case Type.MapScale: return PresenterExtensions.ScaleColumn;
                case Type.RecordCreated: return PresenterExtensions.RecordCreatedColumn;
                case Type.ProjItemMapPos: return PresenterExtensions.ProjItemMapPosColumn;
                case Type.Stat_Sport: return PresenterExtensions.SportColumn;
                case Type.Stat_SpeedMin: return PresenterExtensions.SpeedMinColumn;
                case Type.Stat_SpeedMax: return PresenterExtensions.SpeedMaxColumn;
                case Type.Stat_SpeedAvg: return PresenterExtensions.SpeedAvgColumn;
                case Type.Stat_SpeedAvgMoving: return PresenterExtensions.SpeedAvgMovingColumn;
                case Type.Stat_TimeMoving: return PresenterExtensions.TimeMovingColumn;
                case Type.Stat_TimePaused: return PresenterExtensions.TimePausedColumn;
                case Type.Stat_AltSumUp: return PresenterExtensions.AltSumUpColumn;
                case Type.Stat_AltSumDown: return PresenterExtensions.AltSumDownColumn;
                case Type.Stat_AltMin: return PresenterExtensions.AltMinColumn;
                case Type.Stat_AltMax: return PresenterExtensions.AltMaxColumn;
                case Type.Stat_HeartbeatsMin: return PresenterExtensions.HeartbeatsMinColumn;
                case Type.Stat_HeartbeatsMax: return PresenterExtensions.HeartbeatsMaxColumn;
                case Type.Stat_HeartbeatsAvg: return PresenterExtensions.HeartbeatsAvgColumn;
                case Type.Stat_StepsMin: return PresenterExtensions.StepsMinColumn;
                case Type.Stat_StepsMax: return PresenterExtensions.StepsMaxColumn;
                case Type.Stat_StepsAvg: return PresenterExtensions.StepsAvgColumn;
                case Type.GrmTrExt_Calories: return PresenterExtensions.GarminTrackExtCaloriesColumn;
                case Type.GrmTrExt_AvgCadence: return PresenterExtensions.GarminTrackExtAvgCadenceColumn;
                case Type.GrmTrExt_AltAscent: return PresenterExtensions.GarminTrackExtAscentMetersColumn;
                case Type.GrmTrExt_AltDescent: return PresenterExtensions.GarminTrackExtDescentMetersColumn;
                case Type.Stat_Area: return PresenterExtensions.AreaColumn;
                // Reached for any value without a case, such as 0 from Column's parameterless
                // constructor. GetGridColumns would add this null to its list, and BuildColumnMenu
                // reads HeaderText from the result.
                default: return null;
            }
        }
    }

}
