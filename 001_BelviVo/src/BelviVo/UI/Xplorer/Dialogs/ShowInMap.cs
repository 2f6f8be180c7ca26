/*
 * Shows a selected database item on the map, choosing the track path or the mark path by the
 * selection's data type. Both paths read the shared show-in-map settings and map manager from
 * QvxApp, build a parameter dialog, and pass the map call to DialogEx as its action. The track
 * path skips the dialog when the settings say not to ask. Exceptions from either path are caught
 * and not reported.
 */
using System;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Localization;
using BelviVo.UI.Maps;
using SylaNor.Maps.Source;

namespace BelviVo.UI.Xplorer.Dialogs
{
    public class ShowInMap
    {
        public static async Task ShowSelection(Selection selection)
        {
            if (Selection.IsNullOrEmpty(selection)) return;
            try
            {
                // Data types other than the five listed fall through, and nothing is shown.
                switch (selection.Datatype)
                {
                    case LanraVia.Db.EnumsConsts.eDatatypes.Track:
                        await ShowTrackInMap(selection);
                        break;

                    case LanraVia.Db.EnumsConsts.eDatatypes.Link:
                    case LanraVia.Db.EnumsConsts.eDatatypes.Area:
                    case LanraVia.Db.EnumsConsts.eDatatypes.WayPoint:
                    case LanraVia.Db.EnumsConsts.eDatatypes.MapPart:

                        await ShowMarkInMap(selection);
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        private static async Task ShowTrackInMap(Selection selection)
        {
            String errorreason;
            // When the check fails, the reason text is shown as a warning and nothing else
            // happens.
            if (!MapSourceFactory.CheckMapsAvailable(selection, out errorreason))
            {
                Helper.ShowMessageBox(errorreason, MessageBoxType.Warning);
                return;
            }
            BelviVo.UI.Maps.MapsManager qmman = QvxApp.MapsManager;
            MainWindow mawin = QvxApp.MainWindow;
            BelviVo.Settings.MapSettings.ShowInMapParameters parameters = QvxApp.Settings.Maps.ShowInMap;

            // Cleared on every call so a detail from an earlier call is not reused; the action
            // sets it again only when it opens a new map window.
            parameters.MapDetalForNewMap = null;
            Label label1 = new Label();
            label1.Text = kG.lyn.QeBC(189706) + selection.ToString();

            Boolean firstonly = qmman.Active._mapControlQvm3.Worldmode == LanraVia.Maps.Worldmodes.Flat;


            StackLayout stc1 = StandardLayouts.StdLayoutV(parameters.CreateInitialZoomGroupBox(), parameters.CreateWhichWindowGroupBox(firstonly), VerticalAlignment.Top);

            TableLayout tlMain = StandardLayouts.Table(label1, stc1);
            // Captured before the dialog opens, so a new window started from the action gets the
            // detail that was visible in the active map at this point.
            LanraVia.Geo.LocationArea currentmapdetail = qmman.Active._mapControlQvm3.CurrentVisibleMapDetail;

            Action ac = delegate
            {
                // A new window is opened only when the manager already has a map and the setting
                // asks for a new window; otherwise the selection goes to the active map.
                if (!qmman.IsEmpty && parameters.WhichWin == BelviVo.Settings.MapSettings.ShowInMapParameters.WhichWinEnum.New)
                {
                    parameters.MapDetalForNewMap = currentmapdetail;
                    qmman.CreateNew();
                }

                qmman.Active.ShowInMap(selection, parameters);
            };

            // With AlwaysAskParameter off, the action runs at once with the stored parameters and
            // no dialog is shown.
            if (QvxApp.Settings.Maps.ShowInMap.AlwaysAskParameter == false) { ac(); }
            else
            {
                string title = QvLoc.Resources.Resources7.r3400;
                string desc = QvLoc.Resources.Resources7.r3402;
                DialogEx de = new DialogEx(title, desc, tlMain, kG.lyn.QeBC(189722), ac) { Size = new Size(400, 300), };
                de.SubscribeShownFocus();
                de.HideKeepOpen();
                await de.ShowModalAsync();
            }
        }

        public static async Task ShowMarkInMap(Selection selection)
        {
            // Repeats the empty check because this method is public and can be called without
            // going through ShowSelection.
            if (Selection.IsNullOrEmpty(selection)) return;
            try
            {
                BelviVo.Settings.MapSettings.ShowInMapParameters parameters = QvxApp.Settings.Maps.ShowInMap;
                BelviVo.UI.Maps.MapsManager qmman = QvxApp.MapsManager;
                MainWindow mawin = QvxApp.MainWindow;

                String label1t = selection.ToString();
                Label label1 = StandardLayouts.Label("");

                // Unlike the track path, this dialog has no which-window choice and offers only
                // the initial-zoom setting; the action always targets the active map.
                StackLayout stc1 = new StackLayout { Padding = 6, Spacing = 12, Orientation = Orientation.Vertical, };
                stc1.Items.Add(label1t);
                stc1.Items.Add(parameters.CreateInitialZoomGroupBoxWithFirstpoint());
                stc1.Items.Add(label1);

                Action ac = delegate
                {
                    qmman.Active.ShowInMap(selection, parameters);
                };

                DialogEx de = new DialogEx(kG.lyn.QeBC(184504) + AppResources.TextShowInMap, QvLoc.Resources.Resources7.r2202, stc1, kG.lyn.QeBC(189722), ac);

                de.HideKeepOpen();
                de.SubscribeShownFocus();
                await de.ShowModalAsync();
            }
            catch (Exception)
            {

            }
        }
    }
}
