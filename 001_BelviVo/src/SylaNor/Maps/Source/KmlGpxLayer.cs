/*
 * Shows the contents of a track, route and waypoint file as a map layer. Init registers a line
 * renderer and an icon renderer and then starts loading in the background without waiting for it.
 * Loading first checks the source's extension. For web sources it may download a small reference
 * file and pull the real URL out of its text. It stores the downloaded file under the downloads
 * folder and imports waypoints, tracks and plans from it into three lists. SetzeDaten then pushes
 * those lists into the two renderers. Hit testing in UpdateMarksAsync reads the track list, which
 * stays empty until loading has replaced it.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Cyterix;
using LanraVia.Files;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Serialization;
using LanraVia.Geo;
using static LanraVia.HelperWeb;
using BelviVo;
using BelviVo.Import;
using Strings = BelviVo.StringTable;





namespace SylaNor.Maps.Source {
    public class KmlGpxLayer : VectorMapSource {
        private WaysRenderer _renderer;
        private MapmarksRendererWorld _iconRenderer;
        /// <summary>
        /// Each of the three lists starts empty and is replaced as a whole by LadeLaden, never
        /// edited in place.
        /// </summary>
        private List<IMarkEx> _wps;
        private List<IMarkEx> _tracks;
        private List<IMarkEx> _routes;
        public override int DrawOrder => 1000;
        public KmlGpxLayer() {
            _wps = new List<IMarkEx>();
            _tracks = new List<IMarkEx>();
            _routes = new List<IMarkEx>();
        }
        public override void Init(IMarkEx markex, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportprogress) {
            MinLevel = 0;
            MaxLevel = 32;
            _renderer = new WaysRenderer(mapcontrol);
            RenderObjectTools.AddUnique(RenderObjectsWorld, _renderer);
            _iconRenderer = new MapmarksRendererWorld(mapcontrol, markex.Mark.Name);
            RenderObjectTools.AddUnique(RenderObjectsWorld, _iconRenderer);
            base.Init(markex, mapcontrol, reportprogress);
            // The task is discarded, so Init returns before any data exists. LadeLaden catches its
            // own exceptions, because nothing observes this task.
            _ = Task.Run(async () => await LadeDatenAsync());
        }
        private async Task LadeDatenAsync() {
            await LadeLaden();
        }

        /// <summary>
        /// Clears the line renderer and then adds the inner line of each track and each route, but
        /// only for marks whose RenderInnerColor is true. It adds the waypoints of each route and
        /// the standalone waypoints as icons, then invalidates the renderer so it is redrawn.
        /// </summary>
        private void SetzeDaten() {
            LocationArea area;
            _renderer.CleanUp();
            area = new LocationArea();
            foreach(IMarkEx track in _tracks) {
                area.Join(track.BoundingBox);
                if(track.Mark.RenderInnerColor()) {
                    SingleStyle innerstyle = track.Mark.ToInnerLineStyle(1);
                    _renderer.AddEntity(track.Track, innerstyle, 1);
                }
            }
            foreach(RouteEx routex in _routes) {
                area.Join(routex.BoundingBox);
                if(routex.Mark.RenderInnerColor()) {
                    SingleStyle innerstyle = routex.Mark.ToInnerLineStyle(1);
                    _renderer.AddEntity(routex.Track, innerstyle, 1);
                }
                // Each route waypoint is wrapped together with its parent route, so the icon
                // carries the route it belongs to.
                _iconRenderer.AddMarks(routex.RWPs.Select(r => new RouteWaypointEx(r, routex)).ToArray());
            }

            foreach(IMarkEx markex in _wps) {
                area.Join(markex.BoundingBox);
            }
            _iconRenderer.AddMarks(_wps.ToArray());
            _renderer.Invalidate();
        }

        public override async Task UpdateMarksAsync(object parameter, List<IMarkEx> hits) {
            if(parameter is LocationArea area) {
                foreach(IMarkEx track in _tracks) {
                    if(area.IsIntersecting(track.BoundingBox)) {
                        // The hit tolerance is one fifth of the area width. For example, an area
                        // 0.01 wide tests points within 0.002 of its center. The loop stops at the
                        // first matching track, so at most one track is added.
                        if(track.Track.HitPoint(area.Center, area.Width / 5) >= 0) {
                            hits.Add(track);
                            break;
                        }
                    }
                    
                }
            }else if(this.IsChildOfMark(parameter)) {
                // When the parameter is not an area but belongs to this layer's mark, the layer's
                // own mark counts as the hit.
                hits.Add(MarkEx);
            }
        }

        private async Task LadeLaden() {
            // try catch needed bei falschem zugriff
            try {
                // Sources whose extension matches none of the four accepted ones are ignored, and
                // no data is loaded.
                if(!MarkEx.Mark.Source.MatchExtension(Strings.Get(169952), Strings.Get(131788), Strings.Get(169932), Strings.Get(171118))) return; // kein gültiger hinweg
                var url = "";
                if(MarkEx.Mark.Source.IsWebUrl()) {
                    if(MarkEx.Mark.Source == Strings.Get(152858)) {
                        // This one specific source value is replaced and written back to the mark,
                        // so the new value persists on the mark.
                        MarkEx.Mark.Source = Strings.Get(171128);
                    }
                    url = MarkEx.Mark.Source;
                    // A URL with this extension is treated as a reference. The URL is cleared, and
                    // only a link found inside the downloaded text is used.
                    if(url.Extension() == Strings.Get(170668)) {
                        url = ""; // Datei suchen
                        DownloadResult result = await DownloadAsyncResult(MarkEx.Mark.Source);
                        if(result.IsOk) {
                            var kmlOnlineref = result.ResultAsString;
                            if(kmlOnlineref.ContainsCaseInvariant(Strings.Get(171282))) {
                                // Takes the first line of the downloaded text that contains any of
                                // the three markers.
                                var urlz = kmlOnlineref.Split('\n').FirstOrDefault((l) => l.Contains(Strings.Get(170210)) || l.Contains(Strings.Get(132074)) || l.Contains(Strings.Get(144116)));
                                if(!string.IsNullOrEmpty(urlz)) {
                                    // p points three characters past the start of the start
                                    // marker. The URL is the text from p up to the next end
                                    // marker. For example, a marker at index 10 gives p = 13.
                                    var p = urlz.IndexOf(Strings.Get(171352)) + 3;
                                    var s = urlz.IndexOf(Strings.Get(125796), p);
                                    if(p > 1 && s > p) {
                                        url = urlz.Substring(p, s - p);
                                    }
                                }
                            }
                        }
                    }
                }
                string file = "";
                if(!string.IsNullOrEmpty(url)) {
                    // The local file name is the last segment of the URL. A segment such as ".."
                    // resolves outside the downloads folder and is rejected by IsInsideFolder.
                    file = Path.Combine(QvxApp.DownloadsDir, url.Split('/').Last());
                    if(!IsInsideFolder(QvxApp.DownloadsDir, file)) {
                        file = "";
                    } else if(!File.Exists(file)) {

                        try {
                            bool ok;
                            // The stream is closed before any delete, so the partial file can be
                            // removed.
                            using(var output = File.Create(file)) {
                                ok = await DownloadFile(url, output);
                            }
                            // A failed or throwing download leaves no file behind. A rethrown
                            // error ends up in the outer catch.
                            if(!ok) {
                                File.Delete(file);
                            }
                        } catch {
                            File.Delete(file);
                            throw;
                        }
                    }
                }
                // Non-web sources leave file empty, so nothing is imported for them.
                if(File.Exists(file)) {
                    ImportManager im = new ImportManager(_reportProgress);
                    // The same file is imported three times with different data types. Each list
                    // is replaced only when its import reports success, and otherwise keeps its
                    // previous contents.
                    if(await im.ImportFile(file, LanraVia.Db.EnumsConsts.eDatatypes.Marks)) {
                        _wps = im.ImportedMarks;
                    }
                    if(await im.ImportFile(file, LanraVia.Db.EnumsConsts.eDatatypes.Tracks)) {
                        _tracks = im.ImportedMarks;
                    }
                    if(await im.ImportFile(file, LanraVia.Db.EnumsConsts.eDatatypes.Plans)) {
                        _routes = im.ImportedMarks;
                    }
                    SetzeDaten();
                    var mark = MarkEx.Mark;
                    // The file path is appended to the mark's Info on every successful load.
                    mark.Info = mark.Info + Strings.Get(13086) + file;
                }
            } catch(Exception e) { // erscheint falls man auf eine ungültige datei klickt aber etwas angelegt hat zB neue Datei Anlegen
                Helper.ExceptionHandler(e);
            } finally {
                // Progress always ends with an empty success report, even after an exception.
                _reportProgress("", eReportStatus.Success);
            }
        }

        /// <summary>
        /// Both paths are made absolute, and a trailing separator is forced so that a folder "dl"
        /// does not match "dl2/x". The comparison ignores case. An empty folder means the current
        /// directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path) {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if(!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                basePath += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
