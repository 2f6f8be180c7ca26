/*
 * Adapts a wrapped map control to the IMapControlQvm3 interface, and holds no state of its own
 * beyond that control. View properties such as zoom, center, heading and world mode are forwarded
 * straight to it. AddSelection walks a selection, expanding categories and parents recursively. It
 * sorts each mark by datatype into old layers to drop, new renderer layers and point lists, then
 * hands each batch to the control in one call. RemoveSelection splits a mixed selection by
 * datatype, removes each group in the way that datatype needs, then closes the marks' info
 * dialogs. Several members throw NotSupportedException.
 */
using kG;
using OpenTK;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps;
using BelviVo;
using BelviVo.UI.Xplorer;
using SylaNor.Maps.Source;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace SylaNor.Maps
{
    public class WorldMapControl : IMapControlQvm3
    {
        /// <summary>
        /// The wrapped control, set once by the constructor; every forwarded property, layer lookup
        /// and layer change goes through it.
        /// </summary>
        IMapControlQvx1 _mapControlQvx1 = null;
        public WorldMapControl(IMapControlQvx1 mapControl)
        {
            this._mapControlQvx1 = mapControl;
        }


        public event MapHeadingChangedDelegate OnMapHeadingChanged;

        public event MapCenterChangedDelegate OnMapCenterChanged;

        public event MapClickedDelegate OnMapClicked;

        public event MarkClickedDelegate OnMarkClicked;

        /// <summary>
        /// Dispatches generic commands by reading loosely typed arguments, so callers must pass the
        /// right type in args[0]: a bool for Toggle2D3D, or a mark for FindLayer. Is3D returns a
        /// boxed bool, GetIMapControlQvx1 returns the wrapped control, and FindLayer returns the
        /// renderer or null. Toggle2D3D and any unknown command return null.
        /// </summary>
        public object PerformCommand(MapHelpers.Commands command, params object[] args)
        {
            object obj;
            switch (command)
            {
                case MapHelpers.Commands.Toggle2D3D:
                    // The unboxing cast throws if args[0] is missing or not a bool; true selects
                    // the globe and false the flat map.
                    this._mapControlQvx1.Worldmode = ((bool)args[0] ? Worldmodes.Globe : Worldmodes.Flat);
                    obj = null;
                    break;
                case MapHelpers.Commands.Is3D:
                    obj = (this._mapControlQvx1.Worldmode == Worldmodes.Globe);
                    return obj;
                case MapHelpers.Commands.GetIMapControlQvx1:
                    obj = this._mapControlQvx1;
                    break;
                case MapHelpers.Commands.FindLayer:
                    // A non-mark argument becomes null through the as cast, and the lookup is done
                    // with null.
                    obj = this.FindLayer(args[0] as IMarkEx);
                    break;
                default:
                    obj = null;
                    break;

            }
            return obj;
        }
        public LanraVia.ReportProgressDelegate ReportProgress
        {
            get
            {
                return this._mapControlQvx1.ReportProgress;
            }
            set
            { }
        }

        public Worldmodes Worldmode
        {
            get
            {
                return this._mapControlQvx1.Worldmode;
            }
            set
            {
                this._mapControlQvx1.Worldmode = value;
            }
        }

        public float Zoom
        {
            get { return this._mapControlQvx1.Zoom; }
            set { this._mapControlQvx1.Zoom = value; }
        }

        public float AltWorld
        {
            get { return this._mapControlQvx1.AltWorld; }
            set { this._mapControlQvx1.AltWorld = value; }
        }

        public Coordinate Center
        {
            get { return this._mapControlQvx1.Center; }
            set { this._mapControlQvx1.Center = value; }
        }

        public float ViewDirection
        {
            get { return this._mapControlQvx1.ViewDirection; }
            set { this._mapControlQvx1.ViewDirection = value; }
        }

        /// <summary>
        /// Write-only: the position is pushed to the control and cannot be read back through this
        /// wrapper.
        /// </summary>
        public Coordinate MyLocation
        {
            set { this._mapControlQvx1.MyLocation = value; }
        }

        public Coordinate CursorLocation
        {
            get { return this._mapControlQvx1.GeoCursor; }
            set { this._mapControlQvx1.GeoCursor = value; }
        }

        public LocationArea CurrentVisibleMapDetail
        {
            get { return this._mapControlQvx1.CurrentMapDetail; }
            set { this._mapControlQvx1.CurrentMapDetail = value; }
        }

        public double ResolutionMeterPixel => throw new NotSupportedException();

        public LanraVia.Db.IMark MyLocationMark { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public System.Collections.Generic.List<IMarkEx> GetLoadedMarks(EnumsConsts.eDatatypes datatype)
        {
            return this._mapControlQvx1.GetLoadedMarks(datatype);
        }

        public Task AddWaypoint(WaypointEx waypoint)
        {
            throw new NotSupportedException();
        }

        public object AddTrack(TrackEx track)
        {
            throw new NotSupportedException();
        }

        public void AddOnlineTrackPoint(Coordinate coordinate)
        {
            throw new NotSupportedException();
        }

        public object AddRoute(RouteEx route)
        {
            throw new NotSupportedException();
        }

        public void AddRouteWpDrag(RouteEx route, Coordinate coordinate, int index, bool finished)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Contains no await, so the task completes synchronously. It returns false after showing
        /// an information box when the map is unavailable, and also false when the factory yields
        /// no renderer. Otherwise the renderer is added as a layer and the method returns true.
        /// </summary>
        public async Task<bool> AddMap(MapEx map)
        {

            string text;
            bool flag;
            // A mark that is not a MapItem reaches the check as null through the as cast.
            if (!MapSourceFactory.CheckMapAvailable(map.Mark as MapItem, out text))
            {
                Helper.ShowMessageBox(text, Eto.Forms.MessageBoxType.Information);
                flag = false;
            }
            else
            {
                IMapRenderer s = MapSourceFactory.CreateMapControl(map, this._mapControlQvx1);
                if (s != null)
                {
                    s.Visible = (map.Hidden ? false : true);
                    // Layers are drawn in the order given by the mark's Layer value.
                    s.DrawOrder = map.Mark.Layer;
                    this._mapControlQvx1.AddLayers(s);
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            return flag;

        }

        /// <summary>
        /// Wrapping the single mark in a Selection sends it through the same availability check and
        /// datatype dispatch as a full selection.
        /// </summary>
        public async Task AddMark(IMarkEx mark)
        {
            await AddSelection(new Selection(mark));
        }
        /// <summary>
        /// Shared-location marks are updated one at a time, so each can pull its track onto the
        /// map. The control's UpdateLayers is called once, and only if at least one mark is not
        /// shared-location. It receives the whole selection, shared-location marks included.
        /// </summary>
        public void UpdateMarks(Selection selection, WhatsChanging changing)
        {
            foreach (IMarkEx item in from m in selection where m.IsSharedLocation() select m)
            {
                this.UpdateMark(item, changing);
            }
            if (selection.Where(m => !m.IsSharedLocation()).Count() > 0)
            {
                this._mapControlQvx1.UpdateLayers(changing, selection);
            }
        }

        public void UpdateMark(IMarkEx mark, WhatsChanging changing)
        {
            if (mark.IsSharedLocation())
            {
                UpdateSharedLocationMark(mark, changing);
            }
            else
            {
                IMapRenderer s = FindLayer(mark);
                if (s != null)
                {
                    s.MarkChanged(mark, changing);
                }
            }
        }
        /// <summary>
        /// Does nothing unless the mark already has a layer. The mark must be a WaypointEx, or the
        /// cast gives null and reading the track throws.
        /// </summary>
        void UpdateSharedLocationMark(IMarkEx mark, WhatsChanging changing)
        {
            IMapRenderer s = FindLayer(mark);
            if (s != null)
            {
                s.MarkChanged(mark, changing);

                var trackEx = (mark as WaypointEx).SharedLocationTrackEx;
                if (trackEx != null)
                {
                    var s1 = FindLayer(trackEx);
                    if (s1 == null)
                    {
                        // The returned task is not awaited, so this method returns before the
                        // track has been added.
                        AddMark(trackEx);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the renderer that currently shows the mark, or null when the mark is not on the
        /// map.
        /// </summary>
        IMapRenderer FindLayer(IMarkEx mark)
        {
            var layer = this._mapControlQvx1.Layer;
            return layer.FindLayer(mark);

        }

        /// <summary>
        /// Returns false after a warning when a map is unavailable, and false when the selection
        /// carries a drop point. Otherwise it returns the result of the last map item added, or
        /// true if none was a map.
        /// </summary>
        public async Task<bool> AddSelection(Selection selection)
        {
            bool result;
            string text;
            if (!MapSourceFactory.CheckMapsAvailable(selection, out text))
            {
                Helper.ShowMessageBox(text, Eto.Forms.MessageBoxType.Warning);
                result = false;
            }
            else
            {
                // The usage category and the progress text both use the selection's string form.
                UsageTracker.Track(UsageTracker.Category.QvMapControl79, selection.ToString(), 0, "");
                this._mapControlQvx1.ReportProgress("Showing " + selection.ToString(), LanraVia.eReportStatus.Scanning, 0);
                // Only Map items change this flag, so the last map wins. For example, a failed map
                // followed by a successful one yields true.
                bool flag = true;
                // Layers already showing re-added marks; they are removed after the loop so that a
                // re-add replaces a layer instead of duplicating it.
                List<IMapRenderer> list = new List<IMapRenderer>();
                // New renderer layers for routes, tracks and public drawings, added in one batch.
                List<IMapRenderer> list2 = new List<IMapRenderer>();
                // Waypoint and DbMap marks, handed to the control as points; drawings in list4 go
                // through a separate AddPois call.
                List<IMarkEx> list3 = new List<IMarkEx>();
                List<IMarkEx> list4 = new List<IMarkEx>();
                // With a drop point, the point is converted from screen to world to geographic
                // coordinates, and no mark is added.
                if (selection.DropPointInMap != null)
                {
                    Vector3 vector = this._mapControlQvx1.ScreenToWorld(selection.DropPointInMap.x, selection.DropPointInMap.y);
                    this._mapControlQvx1.WorldShape.WorldToGeo(vector);
                    result = false;
                }
                else
                {
                    foreach (IMarkEx iMarkEx in selection)
                    {
                        // A category is expanded to all its items and added recursively; the
                        // recursive call's result does not affect this call's flag.
                        if (iMarkEx is CatEx)
                        {
                            Selection allItems = (iMarkEx as CatEx).GetAllItems();
                            await this.AddSelection(allItems);
                        }
                        else
                        {
                            // For a Map, the old layer is found before AddMap adds the new one.
                            // The removal at the end therefore targets only the earlier layer
                            // object.
                            if (iMarkEx.Datatype == EnumsConsts.eDatatypes.db || iMarkEx.Datatype == EnumsConsts.eDatatypes.Track || iMarkEx.Datatype == EnumsConsts.eDatatypes.Map || iMarkEx.Datatype == EnumsConsts.eDatatypes.DrawingPublic)
                            {
                                IMapRenderer s = this.FindLayer(iMarkEx);
                                if (s != null)
                                {
                                    list.Add(s);
                                }
                            }
                            switch (iMarkEx.Datatype)
                            {
                                case EnumsConsts.eDatatypes.Map:
                                    // Maps are added immediately rather than batched, and the
                                    // legend is shown afterwards if the map needs one.
                                    flag = await this.AddMap((MapEx)iMarkEx);
                                    MapLegend.ShowIfRequired(iMarkEx);
                                    break;
                                case EnumsConsts.eDatatypes.db:
                                    // Lowercase db, a separate member from Db below, gets a route
                                    // layer initialised with the mark, the control and the
                                    // progress callback.
                                    list2.Add(new RouteLayerVbo());
                                    list2.Last<IMapRenderer>().Init(iMarkEx, this._mapControlQvx1, this.ReportProgress);
                                    break;
                                // Category and Db items make sure their parent selection is shown
                                // first, then move the geo cursor to the first item. Both the
                                // parent and an IMarkPoint first item are required, or a null is
                                // dereferenced.
                                case EnumsConsts.eDatatypes.Category:
                                case EnumsConsts.eDatatypes.Db:
                                    {
                                        Selection parent = selection.Parent;
                                        if (this.FindLayer(parent.MarkExFirstItem) == null)
                                        {
                                            await this.AddSelection(parent);
                                        }
                                        // The coordinate comes from the selection's first item,
                                        // not from the current loop item.
                                        Coordinate coordinate = (selection.MarkFirstItem as IMarkPoint).Coordinate;
                                        this._mapControlQvx1.GeoCursor=coordinate;
                                        break;
                                    }
                                case EnumsConsts.eDatatypes.Track:
                                    list2.Add(new TrackLayerVbo());
                                    list2.Last<IMapRenderer>().Init(iMarkEx, this._mapControlQvx1, this.ReportProgress);
                                    break;
                                case EnumsConsts.eDatatypes.Wp:
                                    list3.Add(iMarkEx);
                                    break;

                                case EnumsConsts.eDatatypes.Drawing:
                                    list4.Add(iMarkEx);
                                    break;

                                case EnumsConsts.eDatatypes.DbMap:
                                    list3.Add(iMarkEx);
                                    break;

                                case EnumsConsts.eDatatypes.DrawingPublic:
                                    {
                                        // The factory may return null, in which case nothing is
                                        // added and no legend is shown.
                                        var drawingLayer = DrawingLayerFactory.CreateLayer(iMarkEx);
                                        if (drawingLayer != null)
                                        {
                                            drawingLayer.Init(iMarkEx, this._mapControlQvx1, this.ReportProgress);
                                            list2.Add(drawingLayer);

                                            MapLegend.ShowIfRequired(iMarkEx);
                                        }
                                        break;
                                    }
                                // Other datatypes are skipped without any message.
                                default:
                                    break;
                            }
                        }
                    }
                    // Batches are applied in this order: remove replaced layers, add new layers,
                    // then add waypoint points and drawing points.
                    if (list.Count > 0)
                    {
                        this._mapControlQvx1.RemoveLayers(list.ToArray());
                    }
                    if (list2.Count > 0)
                    {
                        this._mapControlQvx1.AddLayers(list2.ToArray());
                    }
                    if (list3.Count > 0)
                    {
                        this._mapControlQvx1.AddPois(list3.ToArray());
                    }
                    if (list4.Count > 0)
                    {
                        this._mapControlQvx1.AddPois(list4.ToArray());
                    }
                    bool flag2;
                    // Lets the basemap, if present, refresh its state; the out value is not used,
                    // and the call is skipped when there is no basemap.
                    this._mapControlQvx1.Layer.Basemap?.CheckState(out flag2);

                    // Ends the progress report started before the loop; the drop-point and
                    // unavailable-map paths return without it.
                    this._mapControlQvx1.ReportProgress("", LanraVia.eReportStatus.ScanningReady, 0);
                    result = flag;
                }
            }
            return result;
        }

        /// <summary>
        /// Because the method is async void, callers cannot await the removal or catch its
        /// exceptions.
        /// </summary>
        public async void RemoveMark(IMarkEx mark)
        {
            await RemoveSelection(new Selection(mark));
        }


        public async Task RemoveSelection(Selection selection)
        {
            // A mixed selection is split into one group per datatype. Each group is uniform, so
            // each recursive call goes straight to the removal below, and the info dialogs are
            // closed inside those calls.
            if (!selection.IsAllSameDatatype)
            {
                foreach (var d in selection.GroupByDatatype())
                {
                    await RemoveSelection(d);
                }
                return;
            }

            UsageTracker.Track(UsageTracker.Category.QvMapControl76, selection.ToString(), 0, "");
            // Waypoints, drawings and DbMap entries are held as points, so they are removed as
            // points rather than as layers.
            if (selection.Datatype == EnumsConsts.eDatatypes.Wp ||
                selection.Datatype == EnumsConsts.eDatatypes.Drawing ||
                selection.Datatype == EnumsConsts.eDatatypes.DbMap)
            {
                this._mapControlQvx1.RemovePois(selection.ToArray());

            }
            else if (selection.Datatype == EnumsConsts.eDatatypes.Map)
            {
                this._mapControlQvx1.RemoveMaps(selection.ToArray());
            }
            else if (selection.IsCategories || selection.IsDbs)
            {
                foreach (IMarkEx eMarkEx in selection)
                {
                    foreach (IMapRenderer s in this._mapControlQvx1.Layer)
                    {

                        var layerexistingmarks = new List<IMarkEx>();
                        await s.UpdateMarksAsync(eMarkEx, layerexistingmarks);

                        if (layerexistingmarks.Count > 0)
                        {
                            var t1 = this.RemoveSelection(new Selection(layerexistingmarks));
                            await t1;
                        }
                    }

                }
            }
            else
            {
                // Marks without a layer are skipped; RemoveLayers is still called, possibly with
                // an empty array.
                var layers = new List<IMapRenderer>();

                foreach (IMarkEx eMarkEx in selection)
                {
                    var layer = this.FindLayer(eMarkEx);
                    if (layer != null)
                    {
                        layers.Add(layer);

                    }
                }
                this._mapControlQvx1.RemoveLayers(layers.ToArray());
            }

            // Closes any info dialog open for each removed mark, so no dialog outlives its mark on
            // the map.
            foreach (var i in selection)
            {
                QvxApp.XplorerManager.InfoDialogs.CloseMarkInfos(i);
            }
        }
        public void HideMark(IMarkEx mark)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True only when a layer lookup finds the mark.
        /// </summary>
        public bool ContainsMark(IMarkEx mark)
        {
            return FindLayer(mark) != null;
        }

        public void Pause()
        {
            throw new NotSupportedException();
        }

        public void Resume()
        {
            // Restarts drawing by signalling a camera change to the render loop.
            this._mapControlQvx1.RenderLoopController(eRenderLoopFlags.CamChanged);
        }

        public void Close()
        {
            // Disposes the wrapped control; every member here forwards to it, so the wrapper
            // should not be used afterwards.
            this._mapControlQvx1.Dispose();
        }

        public void UpdateMapParams()
        {
            throw new NotSupportedException();
        }

        public Coordinate OffsetCoordinate(Coordinate coordinate, double dx, double dy)
        {
            throw new NotSupportedException();
        }

        public void RemoveActiveRoutePoints(RouteEx route, int count)
        {
            throw new NotSupportedException();
        }

        public IMarkEx Sl9(IMarkEx mark)
        {
            throw new NotSupportedException();
        }

        public Task UpdateRoute(RouteEx route, LanraVia.ReportProgressDelegate reportProgress = null)
        {
            throw new NotSupportedException();
        }
    }
}
