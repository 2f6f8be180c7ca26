/*
 * Builds the grid columns of the explorer lists and reads, writes and sorts their cell values by
 * reflection over property paths of each row. Column factories go through TextColumn,
 * ImageTextColumn or ImageCellColumn, which bind the cell to GetValue or GetText, so paths are
 * resolved again on every cell refresh. Property lookups are cached per type in one shared
 * concurrent dictionary. A column's SortColumn decides its ordering: a plain database column
 * yields an ORDER BY clause, while a TrackBased path is sorted in memory by Sort with
 * CompareValues. FindItemByUid walks the tree depth first and loads unloaded nodes on the way.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using BelviVo.UI.Icons;

namespace BelviVo.UI.Xplorer
{
    /// <summary>
    /// The columns of the explorer lists and the tree search of a ListPresenter. A column shows
    /// one or more property paths of its row ("Name", "Statistics.SpeedMax"); a path is looked
    /// up on the row itself, then on the row's mark and then on the other objects the row holds.
    /// </summary>
    public static class PresenterExtensions
    {
        /// <summary>
        /// Prefix of a sort column that no query can order by: such columns are sorted in memory.
        /// </summary>
        const string TrackBased = "TrackBased.";

        /// <summary>
        /// Columns every mark table has, which a query can order by.
        /// </summary>
        static readonly string[] DbColumns = { "Name", "Info", "Source" };

        /// <summary>
        /// Grid column that knows the values it shows and sorts by them; one column at a time
        /// carries an order.
        /// </summary>
        public class PresenterGridColumn : GridColumn
        {
            /// <summary>
            /// None means the column is currently not the sort column; the header then carries no
            /// arrow.
            /// </summary>
            enum Order { None, Ascending, Descending }

            /// <summary>
            /// _title is captured lazily by SetOrder, so a column that was never ordered reports
            /// HeaderText as its Title.
            /// </summary>
            Order _order;
            string _title;

            public PresenterGridColumn()
            {
                // Every column starts sortable; ImageCellColumn and CheckedIconColumn switch this
                // off again in their initializers.
                Sortable = true;
            }

            /// <summary>
            /// Property paths shown in the cell, joined by a blank.
            /// </summary>
            public string[] Properties { get; set; } = new string[0];

            /// <summary>
            /// Formats one value for the cell; without it the value's own text is shown.
            /// </summary>
            public Func<object, string> Format { get; set; }

            /// <summary>
            /// Database column (or, with the TrackBased prefix, property path) the rows are sorted
            /// by; null for a column that is not sorted.
            /// </summary>
            public string SortColumn { get; set; }

            /// <summary>
            /// False both for Descending and for no order at all.
            /// </summary>
            public bool IsAscending => _order == Order.Ascending;

            /// <summary>
            /// The header without the arrow of the column's order.
            /// </summary>
            public string Title => _title ?? HeaderText;

            public void ToggleOrder()
            {
                // From None this also yields Ascending, since only Ascending flips to Descending.
                SetOrder(_order == Order.Ascending ? Order.Descending : Order.Ascending);
            }

            public void SetNoOrder() => SetOrder(Order.None);

            public void SetOrderAscending() => SetOrder(Order.Ascending);

            /// <summary>
            /// A column clicked again turns its order round.
            /// </summary>
            public void SortingActive()
            {
                // A click sequence on one column gives None, then ascending, then descending, then
                // ascending again.
                if (_order == Order.None)
                    SetOrderAscending();
                else
                    ToggleOrder();
            }

            /// <summary>
            /// Only clears the arrow and order; the rows keep whatever order they had.
            /// </summary>
            public void SortingNotActive() => SetNoOrder();

            void SetOrder(Order order)
            {
                // The bare header is saved once, before any arrow is appended. Rebuilding from
                // _title each time keeps the arrows from stacking up.
                if (_title == null)
                    _title = HeaderText ?? string.Empty;
                _order = order;
                // For example, header "Name" gives "Name ▲" when ascending, "Name ▼" when
                // descending and "Name" again with no order.
                HeaderText = _title + (order == Order.Ascending ? " \u25B2" : order == Order.Descending ? " \u25BC" : string.Empty);
            }

            /// <summary>
            /// ORDER BY clause of the column, empty without order or database column.
            /// </summary>
            public string GetOrderBy()
            {
                // TrackBased columns return empty, so the query leaves them unordered and the
                // caller relies on Sort instead.
                if (_order == Order.None || string.IsNullOrEmpty(SortColumn) || SortColumn.StartsWith(TrackBased))
                    return string.Empty;
                // For example, SortColumn "Name" descending gives "Name DESC".
                return SortColumn + (_order == Order.Descending ? " DESC" : " ASC");
            }

            /// <summary>
            /// The items in the column's order; unchanged without order or sort column.
            /// </summary>
            public IEnumerable<T> Sort<T>(IEnumerable<T> items)
            {
                // A null input is handed back as null, not as an empty sequence.
                if (items == null || _order == Order.None)
                    return items;
                // Without a SortColumn the first shown property is used. Image columns have
                // neither a SortColumn nor any properties, so they stay unsorted.
                string path = SortColumn ?? Properties.FirstOrDefault();
                if (string.IsNullOrEmpty(path))
                    return items;
                // The prefix only marks in-memory sorting; the rest is the real property path.
                // "TrackBased.Statistics.SpeedMax" becomes "Statistics.SpeedMax".
                if (path.StartsWith(TrackBased))
                    path = path.Substring(TrackBased.Length);

                // CompareValues puts null values first in ascending order and last in descending
                // order.
                var comparer = Comparer<object>.Create(CompareValues);
                var list = items.ToList();
                // The trailing ToList makes the result a finished list rather than a deferred
                // query, so each row's value is read once per call.
                return _order == Order.Ascending
                    ? list.OrderBy(i => GetValue(i, path), comparer).ToList()
                    : list.OrderByDescending(i => GetValue(i, path), comparer).ToList();
            }

            /// <summary>
            /// Text of the cell for a row.
            /// </summary>
            public string GetText(object item)
            {
                // Format sees the raw value, which may be null. Without Format a null value
                // becomes an empty text.
                var texts = Properties.Select(p => GetValue(item, p)).Select(v => Format != null ? Format(v) : v?.ToString() ?? string.Empty);
                // Empty texts are dropped before joining, so a missing middle value leaves no
                // double blank. For example, "Name", "" and "Info" join to "Name Info".
                return string.Join(" ", texts.Where(t => !string.IsNullOrEmpty(t)));
            }
        }

        /// <summary>
        /// Strings compare case-insensitively in the current culture. Other values of the same
        /// comparable type use their own CompareTo. Mixed types fall back to comparing their texts,
        /// so an int 9 and a long 10 compare as "9" against "10".
        /// </summary>
        static int CompareValues(object x, object y)
        {
            if (x == null)
                return y == null ? 0 : -1;
            if (y == null)
                return 1;
            if (x is string sx && y is string sy)
                return string.Compare(sx, sy, StringComparison.CurrentCultureIgnoreCase);
            if (x is IComparable cx && x.GetType() == y.GetType())
                return cx.CompareTo(y);
            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// The key joins the name with the nonpublic flag, so "Icon" looked up public-only and with
        /// non-public members are cached separately. Misses are cached as null as well.
        /// </summary>
        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> _properties = new ConcurrentDictionary<(Type, string), PropertyInfo>();

        /// <summary>
        /// The walk goes from the most derived type up its base types, one declared level at a
        /// time. A property redeclared with new in a subclass is therefore found on the subclass,
        /// and GetProperty never sees two matches at once. Indexers are skipped.
        /// </summary>
        static PropertyInfo FindProperty(Type type, string name, bool nonpublic)
        {
            return _properties.GetOrAdd((type, name + nonpublic), k =>
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | (nonpublic ? BindingFlags.NonPublic : 0);
                for (var t = type; t != null; t = t.BaseType)
                {
                    var p = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                    if (p != null && p.GetIndexParameters().Length == 0)
                        return p;
                }
                return null;
            });
        }

        /// <summary>
        /// Non-public members are allowed only for the first segment, so a row's own protected Icon
        /// is reachable but deeper steps use public properties only. An unknown segment or a null
        /// step yields null for the whole path.
        /// </summary>
        static object GetPath(object o, string[] parts, int start, bool nonpublic)
        {
            for (int i = start; i < parts.Length && o != null; i++)
            {
                var p = FindProperty(o.GetType(), parts[i], nonpublic && i == start);
                if (p == null)
                    return null;
                o = p.GetValue(o);
            }
            return o;
        }

        /// <summary>
        /// Value of a property path of a row: on the row itself (also its own non-public members
        /// such as Icon), on its mark, or on one of the objects the row holds. Alternatives are
        /// separated by "|"; the first one found counts.
        /// </summary>
        public static object GetValue(object item, string path)
        {
            // A path with no "|" is a single alternative. Each alternative is split at "." into
            // its segments.
            if (item == null || string.IsNullOrEmpty(path))
                return null;

            foreach (var alternative in path.Split('|'))
            {
                var value = GetAlternative(item, alternative.Split('.'));
                // Only null moves on to the next alternative, so an empty string still counts as
                // found. With "NameStatus|Name", Name is used only when NameStatus is null.
                if (value != null)
                    return value;
            }
            return null;
        }

        static object GetAlternative(object item, string[] parts)
        {
            // If the row itself declares the first segment, the answer comes from the row alone,
            // even when it is null. The holders are then not consulted.
            if (FindProperty(item.GetType(), parts[0], true) != null)
                return GetPath(item, parts, 0, true);

            // The mark is tried first. After it come the row's public reference-typed properties,
            // excluding indexers, strings, images and properties declared in Eto's own assembly.
            // Each of these getters is run here.
            var holders = new List<object>();
            if (item is ListPresenterItem lpi)
                holders.Add(lpi.Mark);
            if (item is ListPresenterGridItem lpgi)
                holders.Add(lpgi.Mark);
            foreach (var p in item.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (p.GetIndexParameters().Length > 0 || p.DeclaringType.Assembly == typeof(GridItem).Assembly
                    || p.PropertyType.IsValueType || p.PropertyType == typeof(string) || typeof(Image).IsAssignableFrom(p.PropertyType))
                    continue;
                holders.Add(p.GetValue(item));
            }

            // Holders are searched with public members only, and the first holder that has the
            // first segment decides the result.
            foreach (var holder in holders.Where(h => h != null && !(h is string) && !h.GetType().IsValueType))
            {
                if (FindProperty(holder.GetType(), parts[0], false) != null)
                    return GetPath(holder, parts, 0, false);
            }
            return null;
        }

        #region Columns

        /// <summary>
        /// Text column; sortproperty names the row's property it sorts by, where the text would
        /// sort wrong (a distance's metres for its "0.60km").
        /// </summary>
        public static PresenterGridColumn CreateTextColumn(string id, string header = null, string properties = null, TextAlignment alignment = TextAlignment.Left, bool editable = false, int width = 0, bool expand = false, string sortproperty = null)
        {
            // A given sortproperty always gets the TrackBased prefix, so it is sorted in memory by
            // that path, never by the query. Without one, TextColumn picks the default.
            return TextColumn(id, header ?? id, properties ?? id, alignment, null, editable, width, expand, sortproperty == null ? null : TrackBased + sortproperty);
        }

        public static PresenterGridColumn CreateColumn(string id, string header, string property) => CreateTextColumn(id, header, property);

        public static PresenterGridColumn CreatePresenterGridColumn(string id, string header, string property) => CreateTextColumn(id, header, property);

        public static PresenterGridColumn TextColumn(string header, string property, TextAlignment alignment) => CreateTextColumn(property, header, property, alignment);

        /// <summary>
        /// Column showing the property named by its id; the header is the id when none is given.
        /// </summary>
        public static PresenterGridColumn GridColumnWithTitle(string id, string header = null, TextAlignment alignment = TextAlignment.Left) => CreateTextColumn(id, header, id, alignment);

        /// <summary>
        /// Text column for one property, sized for the sample text.
        /// </summary>
        public static PresenterGridColumn rso(string property, string header, string sample, TextAlignment alignment, bool editable = false, int width = 0, bool expand = false)
        {
            // Eight pixels per sample character; the sample "0.60km" gives a width of 48.
            if (width == 0 && !string.IsNullOrEmpty(sample))
                width = 8 * sample.Length;
            return TextColumn(property, header, property, alignment, null, editable, width, expand);
        }

        public static PresenterGridColumn CreateDateTimeColumn(string id, string header, string property)
        {
            // Unlike the Date formatter, a UTC value is shown as it is, not converted to local
            // time.
            return TextColumn(id, header, property, TextAlignment.Left, v => v is DateTime d ? Units.ToStringDatetime(d) : v?.ToString());
        }

        static PresenterGridColumn TextColumn(string id, string header, string properties, TextAlignment alignment, Func<object, string> format, bool editable = false, int width = 0, bool expand = false, string sortcolumn = null)
        {
            var column = new PresenterGridColumn
            {
                ID = id,
                HeaderText = header,
                HeaderTextAlignment = alignment,
                Properties = properties.Split(','),
                Format = format,
                Editable = editable,
                Expand = expand,
            };
            // Without an explicit sort column, a first property among Name, Info and Source sorts
            // by the query. Any other first property sorts in memory: "Alt" becomes
            // "TrackBased.Alt".
            column.SortColumn = sortcolumn ?? (DbColumns.Contains(column.Properties[0]) ? column.Properties[0] : TrackBased + column.Properties[0]);
            // A width of zero or less leaves the column auto-sized.
            if (width > 0)
            {
                column.AutoSize = false;
                column.Width = width;
            }

            // Editing is wired only for single-property columns, since a joined text of several
            // properties cannot be split back. The cell still shows the formatted text.
            IIndirectBinding<string> binding = editable && column.Properties.Length == 1
                ? Binding.Delegate<object, string>(item => column.GetText(item), (item, value) => SetValue(item, column.Properties[0], value))
                : Binding.Delegate<object, string>(item => column.GetText(item));
            column.DataCell = new TextBoxCell { Binding = binding, TextAlignment = alignment };
            return column;
        }

        static void SetValue(object item, string path, string value)
        {
            // With a dotted path, the owner is the value of everything before the last dot and the
            // last segment is written. For "Statistics.Sport", that means Statistics gets its
            // Sport set.
            int dot = path.LastIndexOf('.');
            object owner = dot < 0 ? item : GetValue(item, path.Substring(0, dot));
            string name = dot < 0 ? path : path.Substring(dot + 1);
            // A plain name the row lacks is written to its mark, so editing "Info" on a
            // ListPresenterItem sets the mark's Info.
            if (dot < 0 && FindProperty(item.GetType(), name, false) == null && item is ListPresenterItem lpi)
                owner = lpi.Mark;
            var p = owner == null ? null : FindProperty(owner.GetType(), name, false);
            // Only writable string properties take the text; anything else leaves the edit without
            // effect.
            if (p != null && p.CanWrite && p.PropertyType == typeof(string))
                p.SetValue(owner, value);
        }

        static PresenterGridColumn ImageTextColumn(string id, string header, string imageproperty, string textproperty, string sortcolumn)
        {
            // The sort column is stored as given, without the TrackBased prefix, so GetOrderBy
            // turns it into an ORDER BY clause.
            var column = new PresenterGridColumn { ID = id, HeaderText = header, Properties = new[] { textproperty }, SortColumn = sortcolumn };
            column.DataCell = new ImageTextCell
            {
                ImageBinding = Binding.Delegate<object, Image>(item => GetValue(item, imageproperty) as Image),
                TextBinding = Binding.Delegate<object, string>(item => column.GetText(item)),
            };
            return column;
        }

        static PresenterGridColumn ImageCellColumn(string id, string header, string imageproperty)
        {
            // Image-only columns have no properties and no sort column, so GetText is empty and
            // Sort leaves rows untouched.
            return new PresenterGridColumn
            {
                ID = id,
                HeaderText = header,
                SortColumn = null,
                Sortable = false,
                DataCell = new ImageViewCell { Binding = Binding.Delegate<object, Image>(item => GetValue(item, imageproperty) as Image) },
            };
        }

        /// <summary>
        /// Column width pixels wide whose cell shows the named icon, height pixels high, on the
        /// checked rows (ItemIsChecked) and nothing on the others.
        /// </summary>
        public static PresenterGridColumn CheckedIconColumn(string header, string iconname, string width, string height)
        {
            // Texts that do not parse give 0; a zero width keeps the column auto-sized.
            int.TryParse(width, out int w);
            int.TryParse(height, out int h);
            // The icon is fetched once and shared by every row of the column. Rows that are not
            // ListPresenterItem get no image.
            var icon = IconFactory.GetToolbarIcon(iconname, h);
            var column = new PresenterGridColumn
            {
                ID = iconname,
                HeaderText = header,
                SortColumn = null,
                Sortable = false,
                DataCell = new ImageViewCell { Binding = Binding.Delegate<object, Image>(item => item is ListPresenterItem lpi && lpi.ItemIsChecked ? icon : null) },
            };
            if (w > 0)
            {
                column.AutoSize = false;
                column.Width = w;
            }
            return column;
        }

        /// <summary>
        /// Column width pixels wide with three lines a row: the row's Name in bold, its DateCatSize
        /// and its Info.
        /// </summary>
        public static PresenterGridColumn NameDateInfoColumn(string header, int width)
        {
            // Name is a database column, but the TrackBased prefix makes this column sort in
            // memory by the Name path.
            return new PresenterGridColumn
            {
                ID = "Name",
                HeaderText = header,
                Properties = new[] { "Name", "DateCatSize", "Info" },
                SortColumn = TrackBased + "Name",
                AutoSize = false,
                Width = width,
                DataCell = new MultiTextCell("Name", "DateCatSize", "Info"),
            };
        }

        /// <summary>
        /// Each formatter handles the types listed in it and falls back to the value's own text, or
        /// null for null.
        /// </summary>
        static string Dist(object v) => v is double d ? Units.ToStringDist(d, false, false, true) : v?.ToString();
        static string Alt(object v) => v is double d ? Units.ToStringAlt(d) : v?.ToString();
        /// <summary>
        /// A speed of exactly 0 shows as an empty cell.
        /// </summary>
        static string Speed(object v) => v is double d && d != 0 ? Units.ToStringSpeed(d) : string.Empty;
        /// <summary>
        /// A double of 0 seconds shows empty, while a TimeSpan is always formatted.
        /// </summary>
        static string Duration(object v) => v is double d ? (d == 0 ? string.Empty : Units.ToStringDuration(d)) : v is TimeSpan t ? Units.ToStringDuration(t) : v?.ToString();
        static string Date(object v) => v is DateTime d ? Units.ToStringDatetime(d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d) : v?.ToString();
        /// <summary>
        /// An int 0 shows empty, while a double 0 is still formatted.
        /// </summary>
        static string Count(object v) => v is int i ? (i == 0 ? string.Empty : Units.ToStringCount(i)) : v is double d ? Units.ToStringCount(d) : v?.ToString();
        static string Bytes(object v) => v is long l ? Units.FormatSizeMem(l, empty_if_zero: true) : v is int i ? Units.FormatSizeMem(i, empty_if_zero: true) : v?.ToString();

        /// <summary>
        /// Placeholder child of a tree node whose children are not loaded yet, so the node can be
        /// expanded.
        /// </summary>
        public static ListPresenterItem Unkown => new ListPresenterItem(null);

        /// <summary>
        /// Every access builds a new column, so each grid gets its own instance and its own sort
        /// order. The text falls back from NameStatus to Name, and the rows are sorted by the Name
        /// database column.
        /// </summary>
        public static PresenterGridColumn ImageTextIconNameColumn => ImageTextColumn("Name", AppResources.Name, "Icon", "NameStatus|Name", "Name");
        public static PresenterGridColumn ImageTextIconNameStatusColumn => ImageTextColumn("NameStatus", AppResources.Name, "Icon", "NameStatus|Name", "Name");
        public static PresenterGridColumn ImageColumn => ImageCellColumn("Icon", string.Empty, "Icon");
        public static PresenterGridColumn ThumbColumn => ImageCellColumn(kG.lyn.QeBC(166930), AppResources.TextPhoto, "Icon");
        public static PresenterGridColumn StyleColumn => ImageCellColumn("Style", AppResources.StylePageTitle, "StyleIcon");

        public static PresenterGridColumn NameColumn => TextColumn("Name", AppResources.TextLabel, "Name", TextAlignment.Left, null);
        public static PresenterGridColumn CommentColumn => TextColumn("Info", AppResources.Comment, "Info", TextAlignment.Left, v => (v as string)?.Replace("\r", " ").Replace("\n", " "));
        public static PresenterGridColumn SourceColumn => TextColumn("Source", AppResources.TextSource, "Source", TextAlignment.Left, null);
        public static PresenterGridColumn SummaryColumn => TextColumn("Summary", AppResources.TextStatistics, "Summary", TextAlignment.Left, null);
        public static PresenterGridColumn UrlColumn => TextColumn("Url", AppResources.TextHyperLink, "Url", TextAlignment.Left, null);
        public static PresenterGridColumn LinksCountColumn => TextColumn("LinksCount", AppResources.Links, "LinksCount", TextAlignment.Right, Count);
        public static PresenterGridColumn RatingColumn => TextColumn("Rating", AppResources.Rating, "Rating", TextAlignment.Right, Count);
        /// <summary>
        /// Shows the CaliNot text only when the value is null; any calibration leaves the cell
        /// empty.
        /// </summary>
        public static PresenterGridColumn CalibrationColumn => TextColumn("Calibration", AppResources.CaliText, "Calibration", TextAlignment.Left, v => v == null ? AppResources.CaliNot : string.Empty, sortcolumn: TrackBased + "Calibration");
        /// <summary>
        /// Only a positive int scale is shown.
        /// </summary>
        public static PresenterGridColumn ScaleColumn => TextColumn("Scale", AppResources.MapScale, "Scale", TextAlignment.Right, v => v is int i && i > 0 ? Units.ToStringMapscale(i) : string.Empty);
        public static PresenterGridColumn ProjItemMapPosColumn => TextColumn("Pos", AppResources.TextLegend, "Pos", TextAlignment.Right, Count);

        public static PresenterGridColumn SizeBytesColumn => TextColumn("Size", AppResources.TextSize, "SizeBytes|Size", TextAlignment.Right, Bytes);
        public static PresenterGridColumn FilePropertiesSizeBytesColumn => TextColumn("Size", AppResources.TextSize, "Properties.SizeBytes", TextAlignment.Right, Bytes, sortcolumn: TrackBased + "Properties.SizeBytes");
        public static PresenterGridColumn ModifiedColumn => TextColumn("Modified", AppResources.ParameterDate, "Properties.LastTimeWriteUtc", TextAlignment.Left, Date, sortcolumn: TrackBased + "Properties.LastTimeWriteUtc");

        public static PresenterGridColumn AltitudeColumn => TextColumn("Alt", AppResources.TextAltitude, "Alt", TextAlignment.Right, Alt);
        /// <summary>
        /// The explicit "Lat" carries no prefix, so GetOrderBy yields "Lat ASC" or "Lat DESC", and
        /// Sort reads a Lat path.
        /// </summary>
        public static PresenterGridColumn CoordinateColumn => TextColumn("Coordinate", AppResources.TextCoordinate, "Coordinate", TextAlignment.Left, v => v is Coordinate c ? Units.ToStringCoo(c) : v?.ToString(), sortcolumn: "Lat");
        public static PresenterGridColumn CourseColumn => TextColumn("Course", AppResources.TextCourse, "Course", TextAlignment.Right, v => v is double d ? Units.ToStringCourse(d) : v?.ToString());
        public static PresenterGridColumn SpeedColumn => TextColumn("Speed", AppResources.TextSpeed, "Speed", TextAlignment.Right, Speed);
        /// <summary>
        /// Reads the Speed property and shows it as a pace. Zero and negative speeds stay empty.
        /// </summary>
        public static PresenterGridColumn PaceColumn => TextColumn("Pace", AppResources.TextSpeed, "Speed", TextAlignment.Right, v => v is double d && d > 0 ? Units.ToStringPace(d) : string.Empty);
        public static PresenterGridColumn DatetimeLocalColumn => TextColumn("Datetime", AppResources.ParameterDate, "Datetime", TextAlignment.Left, Date);
        /// <summary>
        /// Dates in the year 2000 or earlier show an empty cell. UTC values are converted to local
        /// time first.
        /// </summary>
        public static PresenterGridColumn ShortDatetimeColumn => TextColumn("Datetime", AppResources.ParameterDate, "Datetime", TextAlignment.Left, v => v is DateTime d && d.Year > 2000 ? Units.ToStringDateShort(d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d) : string.Empty);
        public static PresenterGridColumn TimeofdayColumn => TextColumn("Timeofday", AppResources.ParameterTime, "Datetime", TextAlignment.Right, v => v is DateTime d && d.Year > 2000 ? (d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d).ToLongTimeString() : string.Empty);
        /// <summary>
        /// The deleted date is read from the Modified property.
        /// </summary>
        public static PresenterGridColumn DateDeletedColumn => TextColumn("DateDeleted", AppResources.TextTrashbin, "Modified", TextAlignment.Left, Date);
        public static PresenterGridColumn RecordCreatedColumn => TextColumn("RecordCreated", AppResources.TextCreate, "RecordCreated", TextAlignment.Left, Date);
        /// <summary>
        /// A true value shows a bullet; false and other values stay empty.
        /// </summary>
        public static PresenterGridColumn FpColumn => TextColumn("Fp", AppResources.TextOrientation, "Fp", TextAlignment.Center, v => v is bool b && b ? "\u2022" : string.Empty);
        public static PresenterGridColumn GarminShpColumn => TextColumn("GarminShp", AppResources.TextSymbol, "GarminShp", TextAlignment.Left, null);

        public static PresenterGridColumn TotalDistColumn => TextColumn("TotalMeters", AppResources.TextDistance, "TotalMeters", TextAlignment.Right, Dist);
        public static PresenterGridColumn TotalTimeColumn => TextColumn("TotalSeconds", AppResources.TextDuration2, "TotalSeconds", TextAlignment.Right, Duration);

        public static PresenterGridColumn StatisticCount => TextColumn("CountPoints", AppResources.TextCount, "CountPoints", TextAlignment.Right, Count);
        public static PresenterGridColumn StatisticLength => TextColumn("LengthMeters", AppResources.TextLength, "LengthMeters", TextAlignment.Right, Dist);
        public static PresenterGridColumn StatisticStarttime => TextColumn("StartTime", AppResources.ParameterDate, "StartTime", TextAlignment.Left, Date);
        public static PresenterGridColumn StatisticDuration => TextColumn("DurationSeconds", AppResources.TextDuration2, "DurationSeconds", TextAlignment.Right, Duration);

        /// <summary>
        /// For example, "SpeedMax" reads "Statistics.SpeedMax" and is sorted in memory by that same
        /// path.
        /// </summary>
        static PresenterGridColumn StatColumn(string name, string header, Func<object, string> format) => TextColumn(name, header, "Statistics." + name, TextAlignment.Right, format, sortcolumn: TrackBased + "Statistics." + name);

        public static PresenterGridColumn SportColumn => TextColumn("Sport", AppResources.TextStatistics, "Statistics.Sport", TextAlignment.Left, null, sortcolumn: TrackBased + "Statistics.Sport");
        public static PresenterGridColumn AreaColumn => StatColumn("Area", AppResources.TextArea, v => v is double d && d > 0 ? Units.ToStringArea(d) : string.Empty);
        public static PresenterGridColumn SpeedMinColumn => StatColumn("SpeedMin", AppResources.TextSpeed + " min", Speed);
        public static PresenterGridColumn SpeedMaxColumn => StatColumn("SpeedMax", AppResources.TextSpeed + " max", Speed);
        public static PresenterGridColumn SpeedAvgColumn => StatColumn("SpeedAvg", AppResources.TextSpeed + " \u00D8", Speed);
        public static PresenterGridColumn SpeedAvgMovingColumn => StatColumn("SpeedAvgMoving", AppResources.TextSpeed + " \u00D8", Speed);
        public static PresenterGridColumn TimeMovingColumn => StatColumn("TimeMoving", AppResources.TextDuration2, Duration);
        public static PresenterGridColumn TimePausedColumn => StatColumn("TimePaused", AppResources.TextDuration2, Duration);
        public static PresenterGridColumn AltSumUpColumn => StatColumn("AltSumUp", AppResources.TextAltitude + " \u2191", Alt);
        public static PresenterGridColumn AltSumDownColumn => StatColumn("AltSumDown", AppResources.TextAltitude + " \u2193", Alt);
        public static PresenterGridColumn AltMinColumn => StatColumn("AltMin", AppResources.TextAltitude + " min", Alt);
        public static PresenterGridColumn AltMaxColumn => StatColumn("AltMax", AppResources.TextAltitude + " max", Alt);
        public static PresenterGridColumn HeartbeatsMinColumn => StatColumn("HeartbeatsMin", AppResources.TextHeartbeats + " min", Count);
        public static PresenterGridColumn HeartbeatsMaxColumn => StatColumn("HeartbeatsMax", AppResources.TextHeartbeats + " max", Count);
        public static PresenterGridColumn HeartbeatsAvgColumn => StatColumn("HeartbeatsAvg", AppResources.TextHeartbeats + " \u00D8", Count);
        public static PresenterGridColumn StepsMinColumn => StatColumn("StepsMin", AppResources.TextCadence + " min", Count);
        public static PresenterGridColumn StepsMaxColumn => StatColumn("StepsMax", AppResources.TextCadence + " max", Count);
        public static PresenterGridColumn StepsAvgColumn => StatColumn("StepsAvg", AppResources.TextCadence + " \u00D8", Count);

        /// <summary>
        /// These columns read their values straight from the row or its holders and always sort in
        /// memory.
        /// </summary>
        public static PresenterGridColumn GarminTrackExtCaloriesColumn => TextColumn("Calories", AppResources.Calories, "Calories", TextAlignment.Right, Count, sortcolumn: TrackBased + "Calories");
        public static PresenterGridColumn GarminTrackExtAvgCadenceColumn => TextColumn("AvgCadence", AppResources.TextCadence, "AvgCadence", TextAlignment.Right, Count, sortcolumn: TrackBased + "AvgCadence");
        public static PresenterGridColumn GarminTrackExtAscentMetersColumn => TextColumn("AscentMeters", AppResources.TextAltitude + " \u2191", "AscentMeters", TextAlignment.Right, Count, sortcolumn: TrackBased + "AscentMeters");
        public static PresenterGridColumn GarminTrackExtDescentMetersColumn => TextColumn("DescentMeters", AppResources.TextAltitude + " \u2193", "DescentMeters", TextAlignment.Right, Count, sortcolumn: TrackBased + "DescentMeters");

        #endregion

        /// <summary>
        /// The first row at or below item whose mark has the given uid. Collapsed nodes are
        /// searched too unless only_expanded_nodes is set; their children are loaded first.
        /// </summary>
        public static async Task<ListPresenterItem> FindItemByUid(ListPresenterItem item, UID uid, bool only_expanded_nodes, ListPresenter presenter)
        {
            // Searching is depth-first in pre-order: the node itself, then each child subtree in
            // turn.
            if (item == null)
                return null;

            // The node is tested before the expansion check, so a collapsed node can still match
            // itself. The placeholder child has no MarkEx and never matches.
            if (item.MarkEx != null && UID.Create(item.MarkEx).IsEqual(uid))
                return item;

            // Here a collapsed node ends the search of its branch.
            if (only_expanded_nodes && !item.Expanded)
                return null;

            // Unloaded children are loaded before the child list is read, so the search sees real
            // children rather than the placeholder.
            if (item is ListPresenterTreeItem treeitem && treeitem.ContentUnknown)
                await treeitem.LoadUnknownContent();

            // The children are copied first because the awaits below can let the tree change
            // meanwhile. The subtrees are searched one after another, not in parallel.
            foreach (var child in item.Children.OfType<ListPresenterItem>().ToList())
            {
                var found = await FindItemByUid(child, uid, only_expanded_nodes, presenter);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
