/*
 * Plans a new route. Activation creates a route whose routing profile is built from the current
 * navigation settings, makes this object its planner and shows the route editor in an info panel.
 * Each point added from the map is recorded for undo, added to the route, and followed by a route
 * recalculation. Deactivation clears the panel, writes the route's profile back to the navigation
 * settings, lets the tour planning code delete the route if it is empty, detaches the planner and
 * restores the main window's center layout. Both paths then switch the map magnet on or off.
 */
namespace BelviVo.Planning
{
    using System;
    using System.Threading.Tasks;
    using Eto.Drawing;
    using Eto.Forms;
    using LanraVia;
    using LanraVia.Db;
    using LanraVia.Localization;
    using LanraVia.Navi.Profiles;
    using BelviVo.UI.Xplorer;
    using BelviVo.UI;

    public class RoutePlanningControl : TableLayout, IControl, ITourPlanner
    {
        private DetailsControl _details;

        /// <summary>
        /// The planning panel: the details of the mark being planned.
        /// </summary>
        public RoutePlanningControl()
        {
            Title = AppResources.TextNewRoute;
            _details = QvxApp.XplorerManager.InfoDialogs.NewInfoPanel(null);
            Rows.Add(new TableRow(_details) { ScaleHeight = true });
        }
        private MainWindowLayoutCenterMapOrDb _centerMapOrDb;

        private static RoutePlanningControl _instance { get; set; }
        /// <summary>
        /// The panel is created on the first read, and that same object is returned on every later
        /// read.
        /// </summary>
        public static RoutePlanningControl Instance => _instance = _instance == null ? new RoutePlanningControl() : _instance;
        public IMarkEx MarkEx { get; private set; }

        /// <summary>
        /// This getter returns the name of this planner type.
        /// </summary>
        public string Typename => nameof(RoutePlanningControl);
        public string AddCommandText => AppResources.AddToRoute;
        public string AddCommandIcon => "";
        async public Task AddPoint(IMarkPoint point, Action<Selection> afterundoaction, ReportProgressDelegate progress)
        {
            // On undo, the first mark of the restored selection becomes MarkEx again, so later
            // points go to the restored route; only then does the caller's callback run.
            Action<Selection> doafterwundo = (s) => { MarkEx = s.MarkExFirstItem as RouteEx; afterundoaction?.Invoke(s); };
            // The history entry is taken before the point is added, so undoing returns the route
            // to its state without that point.
            QvxApp.UndoManager.AddHistory(MarkEx, WhatsChanging.UnsertMark, doafterwundo);
            (MarkEx as IMarkWithPointsEx).AddPoint(point, int.MaxValue);
            // The route is recalculated after every added point, and progress is reported through
            // the given delegate.
            await QvxApp.CommandManager.CalculateRouteCmd(MarkEx, progress, false);
        }
        async public Task SetActive(bool active)
        {
            if (active)
            {
                MarkEx = new RouteEx(new Route { Name = AppResources.TextNewRoute, Profile = new Profile(QvxApp.Settings.Navi.ProfileFlags, QvxApp.Settings.Navi.RouterDb, QvxApp.Settings.Navi.Truck) }) { TourPlanner = this };
                Selection s = await TourPlanning.CreateTourSelection(MarkEx);
                await _details.ShowDetails(s, typeof(RouteControl));
            }
            else
            {
                await _details.ClearDetails();
                // The profile is read before DeleteIfEmpty runs and before MarkEx is cleared, so
                // the settings receive this route's routing choices even when the empty route is
                // removed.
                Profile profile =(MarkEx.Mark as Route).Profile;
				QvxApp.Settings.Navi.SetRoutingParameter(profile);
				await TourPlanning.DeleteIfEmpty(MarkEx);
                (MarkEx as IMarkWithPointsEx).TourPlanner = null;
                MarkEx = null;
                QvxApp.MainWindow.RestoreCenterLayout();
            }
            (
                QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.PerformCommand(LanraVia.Maps.MapHelpers.Commands.GetIMapControlQvx1)
                    as SylaNor.Maps.IMapControlQvx1
            )
            ?.DrawInMap?.SetMagnetActive(active, this);
        }

        public int UniqueId { get; private set; }
        public string Title { get; set; }
        public int Order { get; set; }
        public UID Content { get; }

        public void Close()
        {
        }

        public void ActiveChanged(bool active)
        {
        }

        public Task Init(UID uid)
        {
            return Task.CompletedTask;
        }

        public void SetFocus()
        {

        }
    }
}
