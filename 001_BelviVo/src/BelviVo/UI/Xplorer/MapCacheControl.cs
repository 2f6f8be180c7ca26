/*
 * Shows, for one selected map item, its cache mode and cache file actions, and counts and
 * downloads tiles into that cache for a chosen region and zoom range. Refresh reads the selected
 * map and the active map control. It sets the mode picker, then SetMapCacheEnabled decides whether
 * the fill group is usable, and only then GetMapCacheTilesAsync recounts the tile list. Most
 * actions first call UpadateCacheInfoControls to look up the map's layer in the active map, and
 * much of the state depends on whether that lookup found one. The download button only runs a list
 * that the last count approved through _canDownload.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Tiles;
using BelviVo.UI.Maps;
using SylaNor.Maps.Source;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelviVo.UI.Xplorer
{
    public class MapCacheControl : LazyTabPage, IDetails
    {
        /// <summary>
        /// Owning details control; supplies the selection and receives change notifications through
        /// afterChange.
        /// </summary>
        DetailsControl _details;

        /// <summary>
        /// Set only when the selection holds exactly one item, otherwise null.
        /// </summary>
        LanraVia.Db.MapItem _map;

        OptionPicker<RegionToCache> pickRegion;
        OptionPicker<int> pickCache;

        LabelNumericStepper stepperMinLevel, stepperMaxLevel, stepperRadius;

        /// <summary>
        /// Stored in settings as int, where 0 means unset, so the members start at 1; the int value
        /// is also what GetTileCount receives as region.
        /// </summary>
        enum RegionToCache
        {
            CurrentMapDetail = 1,
            AroundLoadedTracksRoutesWps = 2,
            AroundWPsRwps = 3,
        }

        ReportProgressControl _progress = null;
        Eto.Forms.Label _cacheinfoLabel;
        Eto.Forms.Button _startcachefillButton, _checkcachefillButton, _cacheinfoButton, _deletecacheButton;
        Eto.Forms.GroupBox grpFillCache, grpCacheInfo;

        /// <summary>
        /// The active map and its layer for this map item; _mapLayer stays null when the map is not
        /// shown in the active map.
        /// </summary>
        BelviVo.UI.Maps.MapControlWithToolbar _activeMap = null;
        MercatorTileMapSource _mapLayer = null;
        /// <summary>
        /// Tiles from the last count, reused by the download and by the limit check on the next
        /// count.
        /// </summary>
        List<LanraVia.Tiles.WebTile> _tiles = new List<WebTile>();

        // Map Cache 
        int z2_prev = 0;
        /// <summary>
        /// Written only by GetMapCacheTilesAsync, so a download needs a finished count that stayed
        /// under the limit.
        /// </summary>
        bool _canDownload = false;


        /// <summary>
        /// Create is stored as the content factory rather than called here, so the pickers,
        /// steppers and group boxes are built later.
        /// </summary>
        public MapCacheControl(DetailsControl a)
        {
            _details = a;
            _isScrollable = true;

            Text = LanraVia.Localization.AppResources.TextMapCaching;

            CreateContentFunc = Create;
        }

        /// <summary>
        /// Refresh runs after the base load step because it reads the controls that Create builds.
        /// </summary>
        internal override void LazyLoad()
        {
            base.LazyLoad();
            Refresh();
        }

        /// <summary>
        /// No toolbar commands; a new empty list is returned on each access.
        /// </summary>
        List<Eto.Forms.Command> IDetails.ToolbarCommands => new List<Eto.Forms.Command>();

        public void Refresh()
        {
            if (NeedLazyLoad)
                return;

            _mapLayer = null;
            _activeMap = null;
            _map = (_details._selection.IsSingle) ? _details._selection.MarkFirstItem as LanraVia.Db.MapItem : null;

            _activeMap = QvxApp.MapsManager.Active;

            // The handler is detached while the picker is set from the map, so loading a value
            // does not call afterChange and mark the details as changed.
            pickCache.OnNewValue -= pickCache_OnNewValue;
            pickCache.SelectedItem = _map.CacheModeOptionPicker;
            pickCache.OnNewValue += pickCache_OnNewValue;

            // Order matters: SetMapCacheEnabled sets grpFillCache.Enabled, which
            // GetMapCacheTilesAsync checks first. The count is started without being awaited.
            SetMapCacheEnabled();
            UpadateCacheInfoControls();
            GetMapCacheTilesAsync();

            return;
        }


        /// <summary>
        /// Writes the cache mode back to the selected map item.
        /// </summary>
        public void SaveChanges(ref WhatsChanging whatsChanging)
        {
            if (NeedLazyLoad)
                return;

            _map.CacheModeOptionPicker = pickCache.SelectedItem;
        }


        /// <summary>
        /// Asks the active map control for the layer of the first selected item. The as cast gives
        /// null for any other layer type. An exception is swallowed and leaves _mapLayer at its
        /// earlier value, which Refresh has already cleared.
        /// </summary>
        void UpadateCacheInfoControls()
        {
            try
            {
                _mapLayer = _activeMap._mapControlQvm3.PerformCommand(MapHelpers.Commands.FindLayer, _details._selection.MarkExFirstItem) as MercatorTileMapSource;
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Refuses to delete while the layer is open in the active map. Otherwise it confirms with
        /// the user and deletes the cache database, and it reports success, a missing file or the
        /// exception text in the label.
        /// </summary>
        void _deletecacheButton_Click(object sender, EventArgs e)
        {
            UpadateCacheInfoControls();
            if (_mapLayer != null)
            {
                Helper.ShowMessageBox( AppResources.ParameterMapCacheClosePreview, Eto.Forms.MessageBoxType.Warning);
                return;
            }

            try
            {
                var s = QvxApp.DatabaseFactory.GetTileCacheName(_map);
                if (QvxApp.FileOperations.FileExists(s))
                {
                    if (Helper.AskCancel(AppResources.TextClearCache + "\n" + s, default, Eto.Forms.MessageBoxDefaultButton.OK))
                    {
                        var ma = FileEx.Create(s, QvxApp.DatabaseFactory);
                        if (QvxApp.DatabaseFactory.DeleteDbs(ma))
                            _cacheinfoLabel.Text = AppResources.NetTextCacheDelete;
                    }
                }
                else
                    _cacheinfoLabel.Text = AppResources.NetTextCacheMissing;
            }
            catch (Exception ex)
            {
                _cacheinfoLabel.Text = HelperX.CreateExeptionMessage(ex);
            }
        }



        /// <summary>
        /// Shows the cache database description in the label, passing whether the map is an online
        /// POI layer; errors are shown in the label instead.
        /// </summary>
        void _cacheinfoButton_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel ch = QvxApp.DatabaseFactory.GetTileCache(_map);
                var info = QvmdbCacheTileReader.GetDescription(ch, _map.IsOnlinePoiLayer);
                _cacheinfoLabel.Text = info;
            }
            catch (Exception ex)
            {
                _cacheinfoLabel.Text = HelperX.CreateExeptionMessage(ex);
            }
        }



        /// <summary>
        /// Puts the cache database file on the copy/paste selection as a copy action, so it can be
        /// pasted elsewhere.
        /// </summary>
        void _exportcacheButton_Click(object sender, EventArgs e)
        {
            var path = QvxApp.DatabaseFactory.GetTileCache(_map).GetConenction().DatabasePath;
            CopyPasteSelections.Init(FileEx.Create(path, QvxApp.DatabaseFactory), LanraVia.DragDrop.DropAction.Copy);
            Helper.ShowMessageBox("Map cache copied to clipboard.", Eto.Forms.MessageBoxType.Information);
        }

        /// <summary>
        /// Looks up the layer again, then downloads the counted tiles on a thread pool task,
        /// reporting through the shared progress control.
        /// </summary>
        async void startcachefillButton_Click(object sender, EventArgs e)
        {
            UpadateCacheInfoControls();

            if (_mapLayer == null || _tiles.Count == 0 || !_canDownload)
                return;

            await Task.Run(() => GetMapCacheTilesDownloadAsync());
        }

        async void checkAreaButton_Click(object sender, EventArgs e)
        {
            await GetMapCacheTilesAsync();
        }

        async Task GetMapCacheTilesDownloadAsync()
        {
            await _mapLayer.GetMapData(_tiles, _progress);
        }

        /// <summary>
        /// Recounts the tiles to download. It has no await, so it runs on the caller's thread. It
        /// returns at once without a report when the fill group is disabled; on every later path
        /// the finally block reports and sets the button.
        /// </summary>
        async Task GetMapCacheTilesAsync()
        {
            if (!grpFillCache.Enabled) return;

            bool limitExceed = false;
            int mapCacheDownloadLimit = 10000;
            try
            {
                UpadateCacheInfoControls();

                // Download is disabled first so a stale list cannot be started while the count
                // runs.
                _startcachefillButton.Enabled = false;
                _canDownload = false;

                if (_mapLayer == null)
                    return;

                // Min and max are swapped if needed: min 12 and max 8 give z1 8 and z2 12.
                int z1 = (int)Math.Min(stepperMinLevel.Value, stepperMaxLevel.Value);
                int z2 = (int)Math.Max(stepperMinLevel.Value, stepperMaxLevel.Value);

                int radius = (int)stepperRadius.Value;
                int region = (int)pickRegion.SelectedItem;

                // Each extra zoom level has four times as many tiles. Raising the max zoom with
                // 2600 tiles already listed gives 10400 > 10000, so no count runs and z2_prev
                // stays unchanged. A lower or equal max zoom always recounts.
                if ((z2 > z2_prev) && _tiles.Count * 4 > mapCacheDownloadLimit)
                {
                    limitExceed = true;
                }
                else
                {
                    z2_prev = z2;

                    // GetTileCount returns the list and reports through an out parameter
                    // whether the limit was reached.
                    _tiles = _mapLayer?.GetTileCount(z1, z2, radius, region, _progress, out limitExceed, mapCacheDownloadLimit);
                }
            }
            catch (Exception)
            {
            }
            finally {

                // On the limit path the old _tiles is kept but download stays off. Otherwise the
                // count is reported and download is allowed only for a non-empty list.
                if (limitExceed) {
                    _progress.ReportProgress(string.Format(AppResources.CacheFillLimit, mapCacheDownloadLimit), LanraVia.eReportStatus.Warning );
                    _canDownload = false;
                }
                else {
                _progress.ReportProgress(string.Format(AppResources.CacheTilesToLoad, _tiles.Count), LanraVia.eReportStatus.Warning);
                    _canDownload = _tiles.Count > 0;
                }

                _startcachefillButton.Enabled = _canDownload;
            }
        }

        /// <summary>
        /// Builds the cache info group above the fill group, with a trailing empty row to take the
        /// spare height.
        /// </summary>
        Eto.Forms.Control Create()
        {

            int txtWidth = 60;
            int labelWidth = 80;
            int pickWidth = 200;


            Eto.Forms.TableLayout view_parent = new Eto.Forms.TableLayout
            {
                Spacing = new Eto.Drawing.Size(3, 3),
            };

            stepperMinLevel = new LabelNumericStepper(AppResources.TariffMapZoom + ", Min", 2, 2, 18, 1, txtWidth, labelWidth, "") ;
            stepperMaxLevel = new LabelNumericStepper(AppResources.TariffMapZoom + ", Max", 8, 2, 18, 1, txtWidth, labelWidth, "");
            stepperRadius = new LabelNumericStepper(AppResources.ColumnRadius + ", m", 1000, 0, 1000000, 1000, txtWidth, labelWidth, "");

            stepperMinLevel.OnNewValue += stepperMinLevel_OnNewValue;
            stepperMaxLevel.OnNewValue += stepperMaxLevel_OnNewValue;
            stepperRadius.OnNewValue += stepperRadius_OnNewValue;

            // Shared by the count and the download for their reports.
            _progress = new ReportProgressControl(false);


            _startcachefillButton = new ButtonEx { Text = AppResources.TextDownloadNew };
            _startcachefillButton.Click += startcachefillButton_Click;

            _checkcachefillButton = new ButtonEx { Text = AppResources.TextCheckArea };
            _checkcachefillButton.Click += checkAreaButton_Click;

            // Labels map to Values by position, so both lists must keep the same order.
            pickRegion = new OptionPicker<RegionToCache>(AppResources.TextTrackRadius, txtWidth, pickWidth, 0);
            pickRegion.ValueLabels = new List<string>
            {
                 AppResources.TextRouteExtent, //RegionToCache.CurrentMapDetail
                 AppResources.TextLoadedTracksRoutesWps, //RegionToCache.AroundLoadedTracksRoutesWps
                 AppResources.TextAllPOIsInRadius //RegionToCache.AroundWPsRwps
                };
            pickRegion.Values = new List<RegionToCache>
            {
                RegionToCache.CurrentMapDetail,
                RegionToCache.AroundLoadedTracksRoutesWps,
                RegionToCache.AroundWPsRwps,
            } ;


            pickRegion.OnNewValue += pickRegion_OnNewValue;

            // A stored 0 is treated as unset and replaced by CurrentMapDetail before it is cast to
            // the enum.
            if (QvxApp.Settings.Maps.RegionToCache == 0) {
                QvxApp.Settings.Maps.RegionToCache = (int)RegionToCache.CurrentMapDetail;
            }

            pickRegion.SelectedItem = (RegionToCache)QvxApp.Settings.Maps.RegionToCache;

            grpFillCache = new Eto.Forms.GroupBox
            {
                Text = LanraVia.Localization.AppResources.TextCacheFill,
                Content = new Eto.Forms.StackLayout
                {
                    Orientation = Eto.Forms.Orientation.Vertical,
                    Padding = 6,
                    Spacing = 3,
                    Items = {
                        pickRegion,
                        stepperMinLevel,
                        stepperMaxLevel,
                        stepperRadius,
                        StandardLayouts.StdLayoutV(null, _startcachefillButton, null),
                        _progress
                    }
                }
            };


            // Modes 1 to 4 pair with the labels by position. SetMapCacheEnabled treats 1 and 2 as
            // modes without cache fill, and 3 and 4 as modes that enable cache info and delete.
            pickCache = new OptionPicker<int>(AppResources.ParameterCacheMode, txtWidth, pickWidth, 0);
            pickCache.ValueLabels = new List<string>() { AppResources.ParameterMapAutorefresh, AppResources.ParameterServerOnly, AppResources.ParameterCacheServer, AppResources.ParameterCacheOnly };
            pickCache.Values = new List<int>() { 1, 2, 3, 4 };



            _cacheinfoButton = new ButtonEx { Text = AppResources.TextInformation };
            _cacheinfoButton.Click += _cacheinfoButton_Click;

            _cacheinfoLabel = new Eto.Forms.Label {Wrap = Eto.Forms.WrapMode.Character };

            _deletecacheButton = new ButtonEx { Text = AppResources.TextClearCache + "..." };
            _deletecacheButton.Click += _deletecacheButton_Click;

            var exportcacheButton = new ButtonEx { Text = "Export cache to clipboard" };
            exportcacheButton.Click += _exportcacheButton_Click;
            grpCacheInfo = new Eto.Forms.GroupBox
            {
                Text = AppResources.NetTextMapCacheInformation,
                Content = new Eto.Forms.StackLayout
                {
                    Orientation = Eto.Forms.Orientation.Vertical,
                    Padding = 6,
                    Spacing = 3,
                    Items = {
                        pickCache,
                        StandardLayouts.StdLayoutV(null, _cacheinfoButton, _deletecacheButton, 6, null) ,
                        _cacheinfoLabel
                    }
                }
            };


            view_parent.Rows.Add(grpCacheInfo);
            view_parent.Rows.Add( grpFillCache);
            view_parent.Rows.Add(null);

            return view_parent;
        }

        /// <summary>
        /// Every change of a zoom or radius stepper recounts the tiles at once.
        /// </summary>
        async void stepperMinLevel_OnNewValue(Eto.Forms.Control sender)
        {
            await GetMapCacheTilesAsync();
        }

        async void stepperMaxLevel_OnNewValue(Eto.Forms.Control sender)
        {
            await GetMapCacheTilesAsync();
        }

        async void stepperRadius_OnNewValue(Eto.Forms.Control sender)
        {
            await GetMapCacheTilesAsync();
        }

        /// <summary>
        /// Marks the details as changed, then re-evaluates which cache controls are usable for the
        /// new mode.
        /// </summary>
        private void pickCache_OnNewValue(int a)
        {
            _details.afterChange(true, true);
            SetMapCacheEnabled();
        }

        /// <summary>
        /// Saves the region choice for later sessions and enables radius only for the two regions
        /// around loaded items. A region change alone does not recount.
        /// </summary>
        void pickRegion_OnNewValue(RegionToCache a)
        {
            QvxApp.Settings.Maps.RegionToCache = (int) a;
            stepperRadius.Enabled = a != RegionToCache.CurrentMapDetail;
        }



        /// <summary>
        /// Checks in order: online POI layers hide the fill group; modes 1 and 2 explain that
        /// filling needs a caching mode; a map not open in the active map explains that as well;
        /// only then is filling enabled. For example, mode 3 with the layer found enables the
        /// group.
        /// </summary>
        void SetMapCacheEnabled()
        {

            UpadateCacheInfoControls();

            _cacheinfoLabel.Text = "";

            grpFillCache.Visible = !_map.IsOnlinePoiLayer;

            if (_map.IsOnlinePoiLayer)
            {

                grpFillCache.Enabled = false;
            }
            else if (pickCache.SelectedItem < 3)
            {
                _cacheinfoLabel.Text = AppResources.NetTextEnableMapCacheFill;
                grpFillCache.Enabled = false;
            
            }
            else if (_mapLayer == null)
            {
                _cacheinfoLabel.Text = AppResources.NetTextCacheInfoExplain2;
                grpFillCache.Enabled = false;
            }
            else
            {
              grpFillCache.Enabled = true;
            }

            // Info and delete depend only on the mode, not on whether the layer is shown.
            _cacheinfoButton.Enabled =  pickCache.SelectedItem > 2 ;
            _deletecacheButton.Enabled = pickCache.SelectedItem > 2 ;

        }


    }
}
