/*
 * Shows the legend for the selected map, drawing or waypoint in a lazily built tab, with a
 * checkbox that decides whether the legend opens automatically. Refresh resolves the legend file
 * through GetLegn; web legends go into a WebView that hands any other navigation to an external
 * app, and other legends load as a bitmap inside a scrollable. The show-on-open choice is kept in
 * two places: for unsaved marks as a settings list of legend files to skip, and for stored marks
 * as bit 512 of the mark's Flags. ShowIfRequired reads the same state on a worker thread and opens
 * the info dialog on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using BelviVo.UI.Xplorer;

namespace BelviVo.UI.Xplorer
{
    public class MapLegend : LazyTabPage, IDetails
    {
        private DetailsControl _details;
        private Panel _panel;
        private LabelCheckbox _showOnOpenCommand;

        public MapLegend(DetailsControl c)
        {
            Text = AppResources.TextLegend;
            _details = c;
            // CreateContent builds _panel and _showOnOpenCommand, which Refresh and OnShow depend
            // on.
            CreateContentFunc = () => CreateContent();
        }

        List<Command> IDetails.ToolbarCommands
        {
            get
            {
                return new List<Command> { };
            }
        }

        #region General

        internal override void LazyLoad()
        {
            base.LazyLoad();

            Refresh();
        }

        public void Refresh()
        {
            // Refresh does nothing while NeedLazyLoad is true, since the panel and checkbox exist
            // only after the content has been created.
            if (NeedLazyLoad)
                return;
            
            // The panel is cleared first, so a multi-selection shows an empty panel while the
            // checkbox stays enabled.
            _panel.Content = null;
            bool enabled = true;
            if (_details._selection.IsSingle)
            {
                string filepath;
                bool webview;
                // For a single selection, enabled reports whether a legend file was found.
                enabled = GetLegn(_details._selection.MarkExFirstItem, out filepath, out webview);
                if (enabled)
                {
                    if (webview)
                    {
                        _panel.Content = GetLegendView(Helper.GetFileUrl(filepath));
                    }
                    else
                    {
                        ImageView imview = new ImageView { Image = new Bitmap(filepath) };
                        _panel.Content = new Scrollable { Content = imview };
                    }
                }
                else
                {
                    // When there is no legend, filepath holds the real path derived from fileorg
                    // in GetLegn, and the hint shows it.
                    _panel.Content = new Label { Text = String.Format(AppResources.LegendHint1, filepath)};
                }
            }

            _showOnOpenCommand.Enabled = enabled;
            if (enabled)
                _showOnOpenCommand.SetState(GetShowOnOpen(_details._selection));
            else
                _showOnOpenCommand.SetState(false);
        }

        private WebView GetLegendView(string url)
        {
            var wv = new WebView { Url = new Uri(url) };
            wv.DocumentLoading += (s, e) =>
            {
                // Any navigation to a URL other than the legend's own is cancelled and opened
                // externally; the initial load passes because its Uri matches exactly.
                if (url != e.Uri.OriginalString)
                {
                    e.Cancel = true;
                    Helper.OpenApp(e.Uri.AbsoluteUri);
                }
            };
            wv.OpenNewWindow += (s, e) =>
            {
                // New windows are never opened in place and are always handed to the external app.
                e.Cancel = true;
                Helper.OpenApp(e.Uri.AbsoluteUri);
            };

            return wv;
        }

        #endregion

        #region Events

        public void SaveChanges(ref WhatsChanging whatchanged)
        {
            if (_showOnOpenCommand != null && _showOnOpenCommand.HasValue)
                SetShowOnOpen(_details._selection, _showOnOpenCommand.Value.Value);
        }

        public static void ShowIfRequired(IMarkEx markex)
        {
            // The legend and settings lookups run on a worker thread, and only the dialog creation
            // is marshalled back through Application.Instance.Invoke.
            System.Threading.Tasks.Task.Run(() =>
            {
                string filepath;
                bool webview;
                // A Selection over one mark yields a single flag value, so First reads that mark's
                // choice.
                if (GetLegn(markex, out filepath, out webview) &&
                    GetShowOnOpen(new Selection(markex)).First())
                    Application.Instance.Invoke<DetailsControl>(() =>
                    {
                        return QvxApp.XplorerManager.InfoDialogs.ShowInfo(new Selection(markex), null, null, typeof(MapLegend), null, null, null);
                    });
            });
        }

        #endregion

        #region Helpers

        private static bool GetLegn(IMarkEx markex, out string filepath, out bool webview)
        {
            // fileorg stays empty unless MapEx.GetLegend sets it, and drawings and waypoints
            // always report a web legend.
            string fileorg = "";
            webview = false;
            filepath = "";
            if (markex is MapEx)
            {
                filepath = (markex as MapEx).GetLegend(out fileorg, out webview);
            }
            else if (markex is DrawingEx)
            {
                filepath =(markex as DrawingEx).LegendFile;
                webview = true;
            }
            else if (markex is WaypointEx)
            {
                filepath = (markex as WaypointEx).LegendFile;
                webview = true;
            }

            if (String.IsNullOrEmpty(filepath))
            {
                // On failure filepath is replaced by fileorg converted through
                // Rootfolder.ToRealPath, which Refresh uses for the hint text.
                filepath = LanraVia.Files.Rootfolder.ToRealPath(fileorg);
                return false;
            }

            return true;
        }

        private static List<bool> GetShowOnOpen(Selection e)
        {
            if (e.IsNewMark)
            {
                if (QvxApp.Settings.Maps.DontShowLegendOnLoad == null)
                    return new List<bool> { true };

                var item1 = e.MarkExFirstItem;
                // Only drawings and waypoints supply a legend key, so other mark kinds look up the
                // empty string.
                var i = String.Empty;
                if (item1 is DrawingEx)
                    i = (item1 as DrawingEx).LegendFile;
                else if (item1 is WaypointEx)
                    i = (item1 as WaypointEx).LegendFile;

                return new List<bool> { !QvxApp.Settings.Maps.DontShowLegendOnLoad.Contains(i) };
            }
            else
            {
                // For stored marks, bit 512 of Flags holds the choice; Distinct collapses the
                // values, so three marks with true, false, true give [true, false].
                return e.Select(s => HelperX.IsFlagSet(s.Mark.Flags, 512)).Distinct().ToList();
            }
        }

        private static void SetShowOnOpen(Selection e, bool show)
        {
            foreach (var item in e)
            {
                // An Id of 0 marks an unsaved mark, whose choice goes to settings because it has
                // no stored Flags to hold it.
                if (item.Mark.Id == 0)
                {
                    if (QvxApp.Settings.Maps.DontShowLegendOnLoad == null)
                        QvxApp.Settings.Maps.DontShowLegendOnLoad = new List<string>();
                    var i = String.Empty;
                    if (item is DrawingEx)
                        i = (item as DrawingEx).LegendFile;
                    else if (item is WaypointEx)
                        i = (item as WaypointEx).LegendFile;
                    // Removing before the conditional add means repeated saves of the same file
                    // add at most one entry each time.
                    QvxApp.Settings.Maps.DontShowLegendOnLoad.Remove(i);
                    if (!show)
                        QvxApp.Settings.Maps.DontShowLegendOnLoad.Add(i);
                }
                else
                {
                    int f = item.Mark.Flags;
                    // Flags is copied to a local because a property cannot be passed by ref.
                    HelperX.FlagSet(ref f, 512, show);
                    item.Mark.Flags = f;
                }
            }
        }

        private Control CreateContent()
        {
            _panel = new Panel();

            _showOnOpenCommand = new LabelCheckbox(AppResources.LegendShowOnLoad);
            _showOnOpenCommand.OnNewValue += OnShow;

            return StandardLayouts.StdLayoutVLRStd(
                new StackLayoutItem(_panel, HorizontalAlignment.Stretch, true),
                _showOnOpenCommand
             );
        }

        private void OnShow(Control control)
        {
            // Unsaved marks write their choice to settings at once, while stored marks report the
            // change through afterChange.
            if (_details._selection.IsNewMark)
            {
                var changes = WhatsChanging.Flags;
                SaveChanges(ref changes);
            }
            else
                _details.afterChange(true, true);
        }

        #endregion
    }
}
