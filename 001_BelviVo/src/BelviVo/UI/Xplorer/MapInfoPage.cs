/*
 * Shows and edits the location, scale, maximum zoom level and extents of the map items in the
 * current selection, as a tab whose controls are only built when the tab is first loaded.
 * `LazyLoad` builds the content and then calls `Refresh`. `Refresh` decides from the selection
 * which controls are visible and loads each one with the distinct values of the selected maps.
 * `SaveChanges` later writes edited values back to every selected map. Both methods read
 * `_details._selection` and return early while the content is still unbuilt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using SylaNor.Maps.Source;

namespace BelviVo.UI.Xplorer
{
    public class MapInfoPage : LazyTabPage, IDetails
    {
        LabelTextbox _txtUrl, _txtPath, _txtFile, _txtExtents;
        LabelNumericStepper _stepperScale, _stepperMaxlevel;

        LinkButton _btnShowOnDisc;

        DetailsControl _details;
        /// <summary>
        /// Set by `Refresh` and read by `SaveChanges`, so saving splits or replaces URLs according
        /// to the selection as it was at the last refresh.
        /// </summary>
        bool _isLocal;

        public MapInfoPage(DetailsControl a)
        {
            _details = a;
            _isScrollable = false;

            Text = AppResources.MapPageTitle;
            // Runs only when the tab is first loaded. Until then every control field is null,
            // which is why `Refresh` and `SaveChanges` check `NeedLazyLoad` first.
            CreateContentFunc = () => 
            {
                int wLabel = 65;
                int wLabel2 = 120;

                _txtPath = new LabelTextbox(AppResources.TextDbFolder, "", wLabel);

                _txtPath.OnNewValue += (w) => _details.afterChange(true, false);

                _txtFile = new LabelTextbox(AppResources.MenuFile, "", wLabel);
                _txtFile.OnNewValue += (w) => _details.afterChange(true, false);

                _btnShowOnDisc = new LinkButton { Text = AppResources.TextShowOnDisc };
                _btnShowOnDisc.Click += (s, e) => 
                {
                    // Acts on the first marked map only. When no local file name can be produced,
                    // the returned error text is shown instead of opening a location.
                    var m = _details._selection.MarkFirstItem as MapItem;
                    var path = m.GetLocalFilename(out var error);

                    if (String.IsNullOrEmpty(path))
                    {
                        Helper.ShowMessageBox(error, MessageBoxType.Warning);
                        return;
                    }
                    QvxApp.CommandManager.ShowOnDisk(path);
                };
                // The left padding of label width plus 6 lines the link up under the text boxes of
                // the rows around it.
                var row2 = StandardLayouts.StdLayoutV(_btnShowOnDisc, 0, new Padding(wLabel + 6, 0, 0, 0));

                _txtUrl = new LabelTextbox(AppResources.MapUrlPattern1, "", wLabel);
                _txtUrl.OnNewValue += (w) => _details.afterChange(true, false);

                _txtExtents = new LabelTextbox(AppResources.TextExtents, "", wLabel, writeable: false);

                // Scale runs from 0 to 100,000,000 in steps of 5000. The maximum zoom level below
                // runs from 0 to 32 in steps of 1.
                _stepperScale = new LabelNumericStepper(AppResources.MapScale1, 0, 0, 100000000, increment: 5000, wLabel, wLabel2, "");

                _stepperScale.OnNewValue += (w) => _details.afterChange(true);

                _stepperMaxlevel = new LabelNumericStepper(AppResources.MaxZoomLevelUrl, 0, 0, 32, 1, wLabel, wLabel);
                _stepperMaxlevel.OnNewValue += (w) => _details.afterChange(true);

                TableLayout layout = new TableLayout
                {
                    Padding = 6,
                    Spacing = new Size(3, 3),
                };

                layout.Rows.Add(_txtPath);
                layout.Rows.Add(_txtFile);
                layout.Rows.Add(row2);
                layout.Rows.Add(_txtUrl);
                layout.Rows.Add(_stepperScale);
                layout.Rows.Add(_stepperMaxlevel);
                layout.Rows.Add(_txtExtents);
                layout.Rows.Add(null); // Scale remaining width
                return layout;
            };
        }

        List<Command> IDetails.ToolbarCommands => new List<Command>();
        
        internal override void LazyLoad()
        {
            base.LazyLoad();
            Refresh();
        }

        public void Refresh()
        {
            if (NeedLazyLoad) return;

            // A single internal map in the selection is enough to hide the location and scale
            // controls for the whole selection.
            var hasInternal = _details._selection.Find(m => (m.Mark as MapItem).IsInternalMap) != null;

            // Local means every map is offline and they are not all URL folders. A mix of offline
            // and online maps counts as not local and shows the URL box.
            _isLocal = _details._selection.TrueForAll(m => (m.Mark as MapItem).IsOfflineMap) && 
                    !_details._selection.TrueForAll(m => (m.Mark as MapItem).IsUrlFolder);

            _txtUrl.Visible = !_isLocal && !hasInternal;
            _txtPath.Visible = _isLocal && !hasInternal;
            _txtFile.Visible = _isLocal && !hasInternal;
            _btnShowOnDisc.Visible = _isLocal && !hasInternal;
            _stepperScale.Visible = !hasInternal;

            if (!hasInternal)
            {
                if (_isLocal)
                {
                    // Directory and file name are listed separately. For example,
                    // `C:\maps\a.mbtiles` and `C:\maps\b.mbtiles` give one folder, `C:\maps`, and
                    // two file names.
                    var urls = _details._selection.Select(s => Path.GetDirectoryName((s.Mark as MapItem).Url)).Distinct().ToList();
                    _txtPath.SetListValues(urls);

                    var files = _details._selection.Select(s => Path.GetFileName((s.Mark as MapItem).Url)).Distinct().ToList();
                    _txtFile.SetListValues(files);
                }
                else
                {
                    var urls = _details._selection.Select(s => (s.Mark as MapItem).Url).Distinct().ToList();
                    _txtUrl.SetListValues(urls);
                }

                var scales = _details._selection.Select(s => (double)(s.Mark as MapItem).Scale).Distinct().ToList();
                _stepperScale.SetState(scales);
            }

            // Maximum zoom and extents are filled even for internal maps, because those two
            // controls stay visible.
            var maxZooms = _details._selection.Select(s => (double)(s.Mark as MapItem).MaxZoomLevel).Distinct().ToList();
            _stepperMaxlevel.SetState(maxZooms);

            var extentslist = (from s in _details._selection select (s.Mark as MapItem).Area(0).ToStringInfo).Distinct().ToList();
            _txtExtents.SetListValues(extentslist);
        }

        public void SaveChanges(ref WhatsChanging change)
        {
            if (NeedLazyLoad) return;

            for (int i = 0; i < _details._selection.Count; i++)
            {
                var map = _details._selection[i].Mark as MapItem;

                if (_isLocal)
                {
                    // Each part falls back to the map's own value. Editing only the folder to
                    // `D:\x` in the example above saves `D:\x\a.mbtiles` and `D:\x\b.mbtiles`.
                    var folder = _txtPath.HasValue? _txtPath.Text : Path.GetDirectoryName(map.Url);
                    var filename = _txtFile.HasValue ? _txtFile.Text : Path.GetFileName(map.Url);
                    map.Url = Path.Combine(folder, filename);
                }
                else
                {
                    if (_txtUrl.HasValue) map.Url = _txtUrl.Text;
                }

                // Scale and zoom are written only when the stepper holds a value, so maps in a
                // mixed selection keep their own values otherwise.
                if (_stepperScale.HasValue) map.Scale = (int)_stepperScale.Value;
                if (_stepperMaxlevel.HasValue) map.MaxZoomLevel = (int)_stepperMaxlevel.Value;
            }
        }
    }
}
