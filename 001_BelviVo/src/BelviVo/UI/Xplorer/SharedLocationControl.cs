/*
 * A tab that builds its content lazily and shows or edits the sharing options of the selected
 * waypoints. Refresh reads four bits of each selected mark's Flags into checkboxes and the shared
 * status into a text field. SaveChanges writes back only the checkboxes that hold a value, leaving
 * other bits as they were. Checkbox edits notify the details control through afterChange. Two
 * buttons call QvxApp.LiveManager, both reporting to the same progress control: one updates each
 * selected waypoint, and the other downloads a track for the single selected waypoint into a new
 * TrackEx and opens it in an info dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;

namespace BelviVo.UI.Xplorer
{
    public class SharedLocationControl : LazyTabPage, IDetails
    {
        private DetailsControl _details;

        LabelCheckbox chkSavetracklog;
        LabelCheckbox chkCenter;
        LabelCheckbox chkSpeed;
        LabelCheckbox chkSayName;
        LabelTextbox txtInfo;

        Button btnDownloadTrack;

        /// <summary>
        /// Shared by both button handlers and reset to idle on every Refresh.
        /// </summary>
        ReportProgressControl _progress;

        private TrackEx _downloadedTrackEx;
        private Track _downloadedTrack;


        public SharedLocationControl(DetailsControl details)
        {
            _details = details;
            _isScrollable = false;

            Text = LanraVia.Localization.AppResources.TextShared;

            CreateContentFunc = CreateContentLazy;
        }




        private Control CreateContentLazy()
        {
            chkSavetracklog = new LabelCheckbox(LanraVia.Localization.AppResources.SaveTracklog);
            chkSavetracklog.OnNewValue += OnChkValueChanged;

            chkCenter = new LabelCheckbox(LanraVia.Localization.AppResources.CenterOnNewLocation);
            chkCenter.OnNewValue += OnChkValueChanged;

            chkSpeed = new LabelCheckbox(LanraVia.Localization.AppResources.ParameterSpeed);
            chkSpeed.OnNewValue += OnChkValueChanged;

            chkSayName = new LabelCheckbox(LanraVia.Localization.AppResources.SharedNewLocationSayName);
            chkSayName.OnNewValue += OnChkValueChanged;

            txtInfo = new LabelTextbox(LanraVia.Localization.AppResources.ParameterInfo, "", 40);

            _progress = new ReportProgressControl();

            var btnUpdate = new Button { Text = LanraVia.Localization.AppResources.TextUpdate };
            // Updates run one after another, each awaited before the next; items are cast with as,
            // so one that is not a WaypointEx is passed as null.
            btnUpdate.Click += async (s, e) =>
            {
                foreach (var item in _details._selection)
                {
                    await QvxApp.LiveManager.UpdateWaypoint(item as LanraVia.Db.WaypointEx, _progress.ReportProgress);
                }
            };

            btnDownloadTrack = new Button { Text = "\ud83d\udde0\ufe0f" + LanraVia.Localization.AppResources.KmlExportDownloadTrack, Visible = false };
            btnDownloadTrack.Click += async (s, e) =>
            {
                // Takes the first selected item; Refresh enables this button only when exactly one
                // item is selected.
                var wpex = _details._selection.MarkExFirstItem as LanraVia.Db.WaypointEx;
                var viewmodel = wpex.Viewmodel;

                // The download window starts 300 days before today's local date, and that same
                // date goes into the new track's name.
                var fromdate = DateTime.Today - TimeSpan.FromDays(300);

                // The new track gets the view model's category id for Track, a UTC timestamp, and
                // then the default line style.
                var track = new Track() { Name = wpex.Mark.Name + " " + HelperX.DateToString(fromdate), IdCat = viewmodel.GetOrCreateCategorieId(typeof(Track)), Visible = true, Datetime = DateTime.UtcNow };
                LanraVia.Db.Style.DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.Line, track);

                var newtrackex = new TrackEx(track, viewmodel);
                // The download runs on a thread-pool task, and the info dialog opens only after it
                // has completed.
                await Task.Run(async () =>
                {
                    await QvxApp.LiveManager.DownloadTrack(wpex, newtrackex, fromdate, _progress.ReportProgress);
                });

                QvxApp.XplorerManager.InfoDialogs.NewInfo(newtrackex, null, null, typeof(TrackDetailsControl));
            };





            return StandardLayouts.StdLayoutVLRStd(chkSavetracklog,
                                                     chkCenter,
                                                     chkSpeed,
                                                     chkSayName,
                                                     StandardLayouts.StdLayoutV(btnUpdate, btnDownloadTrack, _progress, 6, new Eto.Drawing.Padding(0, 6, 0, 6)),
                                                     txtInfo);
        }


        void OnChkValueChanged(Control sender)
        {
            _details.afterChange(true, true);
        }

        internal override void LazyLoad()
        {
            base.LazyLoad();
            Refresh();
        }

        List<Command> IDetails.ToolbarCommands { get { return new List<Command>(); } }

        private void OnPositionChanged(Control sender)
        {
            _details.afterChange(true, true);
        }

        void OnNameChanged(string text)
        {
            _details.afterChange(true, true);
        }

        private void OnPoiGroupChanged(LanraVia.Cyterix.PoiGroup sender)
        {
            _details.afterChange(true, true);
        }

        public void Refresh()
        {
            if (NeedLazyLoad) return;

            // Clears any progress message left from an earlier selection or download.
            _progress.ReportProgress("", LanraVia.eReportStatus.Idle, 0);

            btnDownloadTrack.Enabled = _details._selection.IsSingle;

            // Each checkbox gets the distinct values across the selection: one value when all
            // items agree, both when they differ, which SetState can show as mixed.
            var flagss = _details._selection.Select(s => HelperX.IsFlagSet(s.Mark.Flags, 8)).Distinct().ToList();
            chkCenter.SetState(flagss);

            flagss = _details._selection.Select(s => HelperX.IsFlagSet(s.Mark.Flags, 131072)).Distinct().ToList();
            chkSayName.SetState(flagss);

            flagss = _details._selection.Select(s => HelperX.IsFlagSet(s.Mark.Flags, 4)).Distinct().ToList();
            chkSavetracklog.SetState(flagss);

            flagss = _details._selection.Select(s => HelperX.IsFlagSet(s.Mark.Flags, 524288)).Distinct().ToList();
            chkSpeed.SetState(flagss);

            // Each mark is cast to Waypoint; txtInfo only displays these statuses, since
            // SaveChanges writes nothing from it.
            var txt = _details._selection.Select(s => (s.Mark as Waypoint).SharedStatus).Distinct().ToList();
            txtInfo.SetListValues(txt);

        }

        public void SaveChanges(ref WhatsChanging whatChanged)
        {
            if (NeedLazyLoad) return;

            // Flags are copied into a local int, changed and written back per item; a checkbox
            // without a value is never passed to FlagSet, so its bit keeps each item's own state.
            foreach (var item in _details._selection)
            {
                int flags = item.Mark.Flags;
                if (chkCenter.HasValue) HelperX.FlagSet(ref flags, 8, chkCenter.Value.Value);
                if (chkSayName.HasValue) HelperX.FlagSet(ref flags, 131072, chkSayName.Value.Value);
                if (chkSavetracklog.HasValue) HelperX.FlagSet(ref flags, 4, chkSavetracklog.Value.Value);
                if (chkSpeed.HasValue) HelperX.FlagSet(ref flags, 524288, chkSpeed.Value.Value);
                item.Mark.Flags = flags;
            }
        }
    }
}
