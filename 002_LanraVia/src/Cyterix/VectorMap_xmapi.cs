using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SQLite;
using LanraVia.Localization;
using LanraVia.Cyterix.Xml.MapsForge;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;


namespace LanraVia.Cyterix
{  
    public partial class VectorMap : IDisposable, LanraVia.Portal.IOnlinePortal
    {

        /// <summary>
        /// These flags are set by CheckVersion from the stored version; HasPoiRTree is also set by
        /// CreateNew.
        /// </summary>
        bool _hasTiles;
        public bool HasTiles
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get 
            { 
                return _hasTiles; 
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set 
            { 
                _hasTiles = value; 
            }
        }

        bool _hasPoiRTree;
        public bool HasPoiRTree
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get 
            { 
                return _hasPoiRTree; 
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set 
            { 
                _hasPoiRTree = value; 
            }
        }

        bool _hasRowid;
        public bool HasRowid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get 
            { 
                return _hasRowid; 
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set 
            { 
                _hasRowid = value; 
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteCurrentVersion()
        {
            // 10004 is the version this code writes and the highest that CheckVersion accepts.
            _connection.Execute("PRAGMA user_version=" + 10004);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ReadVersion()
        {
            var version = _connection.ExecuteScalar<int>("PRAGMA user_version");
            return version;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckVersion(ReportProgressDelegate reportprogress)
        {
            try
            {
                var version = ReadVersion();
                // Each flag is on at or above its threshold, e.g. 10002 enables tiles and the POI
                // R-tree but not HasRowid. Older files are not upgraded; only the flags change.
                HasTiles = version >= 10001;
                HasPoiRTree = version >= 10002;
                HasRowid = version >= 10004;
                if (version == 10004)
                {
                    return;
                }
                // A file newer than 10004 is refused with a message naming the file.
                if (version > 10004)
                {
                    throw new Exception(string.Format("The internal version of {0} is {1} and incompatible with this app-version. Please update your app to the latest version.", Path.GetFileName(_connection.DatabasePath), version));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreateNew(Db.MapItem map)
        {
            _map = map;
            // Set before any table exists, because SQLite applies the page size only while the
            // file is still empty.
            _connection.SetPageSize(65536);
            // Must be set before CreateTablePois, which creates Pois_bb only when this flag is on.
            HasPoiRTree = true;
            WriteCurrentVersion();
            CreateTableLines("Lines");
            CreateTableTiles("Tiles");
            CreateTablePois("Pois");
            CreateTableStyles();
            CreateTableRenderThemes();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UseMemoryTempstore()
        {
            _connection.Execute("pragma temp_store=2");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FinalizeNewMap(List<StyleTags> styletags, ReportProgressDelegate reportprogress, bool add_boundingbox = true)
        {
            // Progress is reported as 10, 20, 30 and, when styles are saved, 40 percent.
            var percent = 10;
            if (reportprogress != null)
            {
                reportprogress("creating bounding box for map", eReportStatus.Progress, percent);
            }

            // Runs first because it reads the bounds of everything already inserted.
            CreateMapInfoBoundingBox(add_boundingbox);

            percent += 10;
            if (reportprogress != null)
            {
                reportprogress("creating indices on Label", eReportStatus.Progress, percent);
            }
            CreateIndex("Lines", "Label", "COLLATE NOCASE");

            percent += 10;
            if (reportprogress != null)
            {
                reportprogress("creating indices on Pois", eReportStatus.Progress, percent);
            }

            // Composite indexes serve files without a POI R-tree, where GetPoisInArea filters on
            // the Z, Lat and Lon columns.
            if (!HasPoiRTree)
            {
                CreateMultiIndex("Pois", new string[] { "Z", "Lat", "Lon" });
                CreateMultiIndex("Pois", new string[] { "Z", "Lat", "Lon", "StyleId" });
            }
            CreateIndex("Pois", "Label", "COLLATE NOCASE");
            CreateIndex("Pois", "StyleId", "");
            CreateIndex("Pois", "Info", "COLLATE NOCASE");

            if (styletags != null)
            {
                percent += 10;
                if (reportprogress != null)
                {
                    reportprogress("saving styles", eReportStatus.Progress, percent);
                }
                SaveStyles(styletags);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SimplifyMap(SimplifacionIDs simple, List<SimplificationRule> simplificationrules, ReportProgressDelegate reportprogress)
        {
            // Rules run one after another, each in its own transaction, with progress text such as
            // "2/5 simplifying geometry " followed by the rule's tag.
            if (simplificationrules != null && simplificationrules.Count > 0)
            {
                var pr = 0;
                foreach (var rule in simplificationrules)
                {
                    var trackmsg = "{0}/{1} simplifying geometry ";
                    var message = string.Format(trackmsg, (++pr).ToString(), simplificationrules.Count.ToString());
                    Simplify(simple, rule, reportprogress, message);
                }
            }

        }

 

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Simplify(SimplifacionIDs simple, SimplificationRule rule, ReportProgressDelegate reportprogress, string progressmessage)
        {
            var simpleline_count = 0;

            var cmd = "CREATE INDEX IF NOT EXISTS Lines_flags ON Lines(Flags)";
            _connection.Execute(cmd);

            // Every line merged into another, and each finished line, gets Flags set to 0 by this
            // statement.
            var tslq_update_line = @"UPDATE Lines SET Flags=0 WHERE Id={0}";

            //get max line Id
            long line_id = _connection.ExecuteScalar<Int64>("SELECT MAX(Id) FROM Lines");

            // One style per rule, with the rule's tag and the next id from new_styleid. It is
            // saved only if at least one line was produced.
            var styletag = new StyleTags() { Id = new_styleid++, Tags = rule.Tag };
            // Everything up to the COMMIT at the end runs in one transaction.
            _connection.Execute("BEGIN TRANSACTION");

            bool updated = false;
            Line line = null;
            Line line2 = null;
            int midx;
            long lat_start;
            long lat_end;
            int lineidx_head_tail = 0;
            // Prepare selects the candidate lines for rule.Flag. GetNextLine then yields a line
            // with the node keys at its start and end plus its index, and returns null when none
            // remain.
            simple.Prepare(rule.Flag, _connection);
            line = simple.GetNextLine(out lat_start, out lat_end, out lineidx_head_tail);
            Action<Line, Line> merge = (l1, l2) => { l1.LatLons.AddRange(l2.LatLons); };

            while (line != null)
            {
                // Reports about every twentieth line. For example, with Count 1000 it reports when
                // the index is a multiple of 51, and at index 500 the percent is 500/1000*100+1 =
                // 51.
                if (lineidx_head_tail % ((simple.Count / 20) + 1) == 0)
                {
                    reportprogress(progressmessage + rule.Tag, eReportStatus.Progress, (int)((float)lineidx_head_tail / (float)simple.Count * 100) + 1);
                }

                var lat_new_start = new long();
                var lat_new_end = new long();

                // At the start node, a neighbour that starts there is reversed and put in front;
                // otherwise one that ends there is put in front as it is. Either way the new start
                // becomes the neighbour's far node.
                midx = simple.LineIdxNodeMatchStart(lineidx_head_tail, lat_start);
                if (midx > 0 && getline(simple, midx, out line2))
                {
                    line2.LatLons.Reverse();
                    line.LatLons.InsertRange(0, line2.LatLons);
                    _connection.Execute(string.Format(tslq_update_line, line2.Id));
                    updated = true;
                    lat_new_start = simple.NodeEnd(midx);
                }
                else
                {
                    midx = simple.LineIdxNodeMatchEnd(lineidx_head_tail, lat_start);
                    if (midx > 0 && getline(simple, midx, out line2))
                    {
                        line.LatLons.InsertRange(0, line2.LatLons);
                        _connection.Execute(string.Format(tslq_update_line, line2.Id));
                        updated = true;
                        lat_new_start = simple.NodeStart(midx);
                    }
                }

                // At the end node the mirror rule applies: a neighbour starting there is appended,
                // and one ending there is reversed and appended.
                midx = simple.LineIdxNodeMatchStart(lineidx_head_tail, lat_end);
                if (midx > 0 && getline(simple, midx, out line2))
                {
                    merge(line, line2);
                    _connection.Execute(string.Format(tslq_update_line, line2.Id));
                    updated = true;
                    lat_new_end = simple.NodeEnd(midx);
                }
                else
                {
                    midx = simple.LineIdxNodeMatchEnd(lineidx_head_tail, lat_end);
                    if (midx > 0 && getline(simple, midx, out line2))
                    {
                        line2.LatLons.Reverse();
                        merge(line, line2);
                        _connection.Execute(string.Format(tslq_update_line, line2.Id));
                        updated = true;
                        lat_new_end = simple.NodeStart(midx);
                    }
                }

                // After a merge the same line is tried again with its new endpoints, so a chain
                // grows until no neighbour attaches. A new endpoint of 0 leaves the old one in
                // place.
                if (updated)
                {
                    updated = false;
                    if (lat_new_end > 0)
                    {
                        lat_end = lat_new_end;
                    }
                    if (lat_new_start > 0)
                    {
                        lat_start = lat_new_start;
                    }
                }
                else
                {
                    // When nothing more attaches, the line is finished. It is thinned by Reduce at
                    // the rule's resolution and given the new style and an id above the previous
                    // maximum. Its zoom range runs from MinZoomSimple to just below MinZoomFull,
                    // and it is inserted as a new line.
                    _connection.Execute(string.Format(tslq_update_line, line.Id));
                    int origpoints;
                    line.LatLons.Reduce(rule.Resolution, rule.Resolution, out origpoints);
                    line.StyleId = styletag.Id;
                    line.Id = ++line_id;
                    line.Flags = 0;
                    line.LatLons.Boundingbox.Z0 = rule.MinZoomSimple;
                    // Subtracting 0.001 keeps MinZoomFull itself outside the range, because
                    // queries test level BETWEEN z0 AND z1 inclusively; MinZoomFull 14 gives z1
                    // 13.999.
                    line.LatLons.Boundingbox.Z1 = rule.MinZoomFull - 0.001f;

                    this.AddLine(line);
                    simpleline_count++;
                    // Only here does the loop move on to the next line.
                    line = simple.GetNextLine(out lat_start, out lat_end, out lineidx_head_tail);
                }
            }

            if (simpleline_count > 0)
            {
                styletag.Count = simpleline_count;
                SaveStyle(styletag);
            }

            _connection.Execute("COMMIT TRANSACTION");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool getline(SimplifacionIDs simple, int midx, out Line l2)
        {
            // False when GetLine returns null for this index.
            l2 = simple.GetLine(midx);
            if (l2 != null)
            {
                return true;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SaveStyles(List<StyleTags> styletags)
        {
            // All styles are inserted in one transaction.
            _connection.Execute("BEGIN TRANSACTION");
            foreach (var styletag in styletags)
            {
                SaveStyle(styletag);
            }
            _connection.Execute("END TRANSACTION");

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SaveStyle(StyleTags styletag)
        {
            try
            {
                var cmd = "INSERT INTO Styles VALUES (?,?,?)";
                var args = new object[] { styletag.Id, styletag.Count, styletag.Tags };
                _connection.Execute(cmd, args);
            }
            catch (Exception e)
            {
                // A failure whose message is exactly "Constraint", such as a repeated Id, is
                // skipped and the existing row is kept; other errors propagate.
                if (e.Message != "Constraint")
                {
                    throw;
                }
            }
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BoundingBox GetBoundingBox()
        {
            BoundingBox mapbounds = new BoundingBox();

            // Bounds come from lines if there are any, else from POIs, else from tiles; with none,
            // the default BoundingBox is returned.
            int count_Lines = _connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Lines_bb");
            int count_Pois = _connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Pois");
            int count_Tiles = _connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Tiles_bb");

            if (count_Lines > 0)
            {
                mapbounds.X0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(x0) FROM Lines_bb");
                mapbounds.X1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(x1) FROM Lines_bb");
                mapbounds.Y0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(y0) FROM Lines_bb");
                mapbounds.Y1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(y1) FROM Lines_bb");
                // Z0 is fixed at 1 and Z1 is the highest line z1.
                mapbounds.Z0 = 1;
                mapbounds.Z1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(z1) FROM Lines_bb");
            }
            else if (count_Pois > 0)
            {
                mapbounds.X0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(Lon) FROM Pois");
                mapbounds.X1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(Lon) FROM Pois");
                mapbounds.Y0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(Lat) FROM Pois");
                mapbounds.Y1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(Lat) FROM Pois");
                mapbounds.Z0 = 1;
                // POIs give no level range here, so 1 to 32 is used.
                mapbounds.Z1 = 32;
            }
            else if (count_Tiles > 0)
            {
                mapbounds.Z0 = 1;
                mapbounds.Z1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(z1) FROM Tiles_bb");
                // For tiles only the highest level sets the extent, e.g. with z1 values 12 and 14
                // only tiles whose z1 is 14 are used. That level is written into the SQL text
                // through FormatDouble1US.
                var where = " where z1=" + LanraVia.Geo.Units.FormatDouble1US(mapbounds.Z1);

                mapbounds.X0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(x0) FROM Tiles_bb" + where);
                mapbounds.X1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(x1) FROM Tiles_bb" + where);
                mapbounds.Y0 = (float)_connection.ExecuteScalar<double>("SELECT MIN(y0) FROM Tiles_bb" + where);
                mapbounds.Y1 = (float)_connection.ExecuteScalar<double>("SELECT MAX(y1) FROM Tiles_bb" + where);
            }
            return mapbounds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateMapInfoBoundingBox(bool add_boundingbox)
        {
            //get boundingbox
            BoundingBox bbox = GetBoundingBox();

            //add line to compatmasterdb file with boundingbox id 1
            ListLatLon bblist = new ListLatLon();
            // Five points close the rectangle, starting and ending at the south-west corner. Alt
            // holds a zoom level: Z0 for the two southern points and Z1 for the rest.
            bblist.Add(new LatLon() { Lat = (float)bbox.Y0, Lon = (float)bbox.X0, Alt = (float)bbox.Z0 });
            bblist.Add(new LatLon() { Lat = (float)bbox.Y0, Lon = (float)bbox.X1, Alt = (float)bbox.Z0 });
            bblist.Add(new LatLon() { Lat = (float)bbox.Y1, Lon = (float)bbox.X1, Alt = (float)bbox.Z1 });
            bblist.Add(new LatLon() { Lat = (float)bbox.Y1, Lon = (float)bbox.X0, Alt = (float)bbox.Z1 });
            bblist.Add(new LatLon() { Lat = (float)bbox.Y0, Lon = (float)bbox.X0, Alt = (float)bbox.Z1 });
            // The rectangle uses line id 1 and style id 100001. The bounds are computed before it
            // is added, so it does not widen its own box.
            Line line = new Line() { Id = 1, Label = _map.Name, StyleId = 100001 };


            line.LatLons = bblist;

            if (add_boundingbox)
            {
                this.AddLine(line);
            }

            //create mapinfo database
            var rc = _connection.Execute(string.Format(Db.MapItem.SqlCreateTableCmd, "MapInfo"));
            _map.AreaWest = bbox.X0;
            _map.AreaEast = bbox.X1;
            _map.AreaSouth = bbox.Y0;
            _map.AreaNorth = bbox.Y1;
            // Zoom levels are truncated to whole numbers, e.g. 14.7 becomes 14.
            _map.MinZoomLevel = (int)bbox.Z0;
            _map.MaxZoomLevel = (int)bbox.Z1;
            rc = _connection.Execute(string.Format(Db.MapItem.SqlInsertCmd, "MapInfo"), _map.SqlInsertArgs);

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateTableStyles()
        {
            // The pieces join to Id INT PRIMARY KEY, Count INT, Tags TEXT, which is the order
            // SaveStyle inserts.
            var cmd = "CREATE TABLE Styles " +
                " (Id     INT PRIMARY KEY, " +
                " Count  INT,T" +
                "ags   TEXT " +
                ")";
            _connection.Execute(cmd);
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CreateTableLines(string tablename = "Lines")
        {

            // Coords holds the serialised point list from ListLatLon.ToBytesArray.
            var cmd = "CREATE TABLE " + tablename + "(Id      INT PRIMARY KEY, Label   TEXT, Coords  BLOB, Flags   INT, StyleId INT)";
            _connection.Execute(cmd);

            // The R-tree holds each line's box and zoom range under the same Id, and area queries
            // join on it.
            cmd = "CREATE VIRTUAL TABLE " + tablename + "_bb USING rtree (Id INT PRIMARY KEY, X0 FLOAT, X1 FLOAT, Y0 FLOAT, Y1 FLOAT, Z0 FLOAT, Z1 FLOAT) ";
            _connection.Execute(cmd);

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateTableTiles(string tablename)
        {
            // Tiles store their edges, image and flags; their boxes and zoom range go into
            // Tiles_bb under the same Id.
            var cmd = "CREATE TABLE " + tablename + "(Id      INT PRIMARY KEY, Top FLOAT, Left FLOAT, Bottom FLOAT, Right FLOAT, Bitmap  BLOB, Flags   INT, StyleId INT)";
            _connection.Execute(cmd);

            cmd = "CREATE VIRTUAL TABLE " + tablename + "_bb USING rtree (Id INT PRIMARY KEY, X0 FLOAT, X1 FLOAT, Y0 FLOAT, Y1 FLOAT, Z0 FLOAT, Z1 FLOAT) ";
            _connection.Execute(cmd);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateTableRenderThemes()
        {
            var cmd = "CREATE TABLE RenderThemes " +
                " (Name  TEXT PRIMARY KEY, " +
                " Icons BLOB, " +
                "Xml   TEXT " +
                ")";
            _connection.Execute(cmd);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddLine(Line line)
        {
            // Any exception, including one from a repeated Id, is swallowed and the method returns
            // normally.
            try
            {
                // Column order matches CreateTableLines: Id, Label, Coords, Flags, StyleId.
                var cmd = "INSERT INTO Lines VALUES (?,?,?,?,?)";
                var args = new object[] { line.Id, line.Label, line.LatLons.ToBytesArray(), line.Flags, line.StyleId };
                _connection.Execute(cmd, args);

                // With Flags -999 the line is stored without a box, so area queries never return
                // it but id and label queries do.
                if (line.Flags != -999)
                {
                    cmd = "INSERT INTO Lines_bb VALUES (?,?,?,?,?,?,?)";
                    args = new object[] { line.Id, line.LatLons.Boundingbox.X0, line.LatLons.Boundingbox.X1, line.LatLons.Boundingbox.Y0, line.LatLons.Boundingbox.Y1, line.LatLons.Boundingbox.Z0, line.LatLons.Boundingbox.Z1 };
                    _connection.Execute(cmd, args);
                }
            }
            catch (Exception e)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddTile(Tile tile)
        {
            try
            {
                var cmd = "INSERT INTO Tiles VALUES (?,?,?,?,?,?,?,?)";
                var args = new object[] { tile.Id, tile.Top, tile.Left, tile.Bottom, tile.Right, tile.Bitmap, tile.Flags, tile.StyleId };
                _connection.Execute(cmd, args);

                // The same -999 rule as AddLine applies. Unlike AddLine, errors other than
                // "Constraint" propagate.
                if (tile.Flags != -999)
                {
                    cmd = "INSERT INTO Tiles_bb VALUES (?,?,?,?,?,?,?)";
                    args = new object[] { tile.Id, tile.Boundingbox.X0, tile.Boundingbox.X1, tile.Boundingbox.Y0, tile.Boundingbox.Y1, tile.Boundingbox.Z0, tile.Boundingbox.Z1 };
                    _connection.Execute(cmd, args);
                }
            }
            catch (Exception e)
            {
                if (e.Message != "Constraint")
                {
                    throw;
                }
            }
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateTileBitmap(Tile tile)
        {
            try
            {
                // Only the image changes; the box and the other columns stay as they are.
                var cmd = "UPDATE Tiles SET Bitmap=? WHERE Id=?";
                var args = new object[] { tile.Bitmap, tile.Id };
                _connection.ExecuteNoInject(cmd, args);
            }
            catch (Exception e)
            {
                if (e.Message != "Constraint")
                {
                    throw;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateTablePois(string tablename)
        {
            var cmd = "CREATE TABLE " + tablename + "(Id      INT PRIMARY KEY, Label   TEXT, Info    TEXT, Lat     FLOAT, Lon     FLOAT, Z       FLOAT, Flags   INT, StyleId INT)";
            _connection.Execute(cmd);
            // Pois_bb exists only when HasPoiRTree is on, which CreateNew sets before calling
            // this.
            if (HasPoiRTree)
            {
                cmd = "CREATE VIRTUAL TABLE " + tablename + "_bb USING rtree (Id INT PRIMARY KEY, X0 FLOAT, X1 FLOAT, Y0 FLOAT, Y1 FLOAT, Z0 FLOAT, Z1 FLOAT) ";
                _connection.Execute(cmd);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddPoi(Poi poi)
        {
            try
            {
                var cmd = "INSERT INTO Pois VALUES (?,?,?,?,?,?,?,?)";
                var args = new object[] { poi.Id, poi.Label, poi.Info, poi.Lat, poi.Lon, poi.Z, poi.Flags, poi.StyleId };
                _connection.Execute(cmd, args);

                if (HasPoiRTree && poi.Flags != -999)
                {
                    cmd = "INSERT INTO Pois_bb VALUES (?,?,?,?,?,?,?)";
                    // A POI's box is a single point: x0 = x1 = Lon and y0 = y1 = Lat, visible from
                    // Z up to 32.
                    args = new object[] { poi.Id, poi.Lon, poi.Lon, poi.Lat, poi.Lat, poi.Z, 32 };
                    _connection.Execute(cmd, args);
                }
            }
            catch (Exception e)
            {
                if (e.Message != "Constraint")
                {
                    throw;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateIndex(string tablename, string fieldname, string collate)
        {
            // Named table_field; e.g. CreateIndex("Pois", "Label", "COLLATE NOCASE") creates
            // Pois_Label on Pois(Label COLLATE NOCASE). IF NOT EXISTS makes repeated calls
            // harmless.
            var cmd = "CREATE INDEX IF NOT EXISTS " + tablename + "_" + fieldname + " ON " + tablename + "(" + fieldname + " " + collate + ") ";
            _connection.Execute(cmd);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateMultiIndex(string tablename, string[] fields)
        {
            var names = string.Join("_", fields);
            var cols = string.Join(",", fields);
            // For example, fields Z, Lat and Lon on Pois give the index Pois_Z_Lat_Lon on
            // Pois(Z,Lat,Lon).
            var cmd = "CREATE INDEX IF NOT EXISTS " + tablename + "_" + names + " ON " + tablename + "(" + cols + ")";
            _connection.Execute(cmd);
        }

    }


}
