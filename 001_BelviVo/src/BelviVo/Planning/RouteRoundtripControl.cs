/*
 * Runs a roundtrip-planning panel that holds one route mark while planning is active.
 * SetActive(true) builds a new route whose profile flags come from settings, links it back to this
 * planner and shows its selection in the details panel. AddPoint records undo history, replaces
 * every point with the given start point and recalculates the route. SetActive(false) clears the
 * panel, saves the profile flags back to settings, deletes the route if it is empty and detaches
 * it. Both activation states also switch the map's magnet for this planner.
 */
using System;
using System.Threading.Tasks;
using Eto.Forms;
using LanraVia.Db;
using SylaNor.Maps;
using BelviVo.UI;
using BelviVo.UI.Xplorer;

namespace BelviVo.Planning
{
	/// <summary>
	/// Standard QvxN UI element 
	/// </summary>
	public class RouteRoundtripControl : TableLayout, IControl, ITourPlanner
	{
		static RouteRoundtripControl _instance { get; set; }
		public static RouteRoundtripControl Instance
		{
			get
			{
				// Created on first read, so later reads return the same panel and its current
				// MarkEx.
				if (_instance == null) _instance = new RouteRoundtripControl();
				return _instance;
			}
		}
		/// <summary>
		/// Null until SetActive(true) and again after SetActive(false); AddPoint and deactivation
		/// dereference it.
		/// </summary>
		public IMarkEx MarkEx   { get; private set; }

		public string   Typename { get { return nameof(RouteRoundtripControl); } }

		DetailsControl  _details;

		/// <summary>
		/// The planning panel: the details of the mark being planned.
		/// </summary>
		public RouteRoundtripControl()
		{
			Title = LanraVia.Localization.AppResources.TextNewRoundtrip;
			// Created once and reused for every activation.
			_details = QvxApp.XplorerManager.InfoDialogs.NewInfoPanel(null);
			Rows.Add(new TableRow(_details) { ScaleHeight = true });
		}


		// IControl
		public string  AddCommandText => LanraVia.Localization.AppResources.RoundtripSetStart;
		public string  AddCommandIcon => FileResources.Planning_Route;
		public async Task AddPoint(IMarkPoint point, Action<Selection> afterundoaction, LanraVia.ReportProgressDelegate progress)
		{
			// History is added before the points change, so undo restores the earlier mark and
			// then reassigns MarkEx from the restored selection before running the caller's
			// action.
			QvxApp.UndoManager.AddHistory(MarkEx, WhatsChanging.Content, s =>
			{
				MarkEx = s.MarkExFirstItem as RouteEx;
				afterundoaction?.Invoke(s);
			});
			(MarkEx as IMarkWithPointsEx).ClearPoints();
			(MarkEx as IMarkWithPointsEx).AddPoint(point, int.MaxValue);
			// Recalculation starts from the single point just set, with progress reported through
			// the given delegate.
			await QvxApp.CommandManager.CalculateRouteCmd(MarkEx, progress, false);
		}
		public async Task SetActive(bool active)
		{
			if (active)
			{
				// Flags saved at the last deactivation become this route's starting profile.
				MarkEx = new RouteEx(new Route() { Name = LanraVia.Localization.AppResources.TextNewRoundtrip, Profile = new LanraVia.Navi.Profiles.Profile(QvxApp.Settings.Navi.RoundtripProfileFlags, "", null) }, null) { TourPlanner = this };

				Selection selection = await TourPlanning.CreateTourSelection(MarkEx);
				// Show details
				await _details.ShowDetails(selection, typeof(BelviVo.UI.Xplorer.RouteControl));
			}
			else
			{
				await _details.ClearDetails();
				// The flags are read before DeleteIfEmpty, so they are stored even when the route
				// is discarded.
				LanraVia.Navi.Profiles.Profile profile = (MarkEx.Mark as Route).Profile;
				QvxApp.Settings.Navi.RoundtripProfileFlags = (int)profile.Flags;
				await TourPlanning.DeleteIfEmpty(MarkEx);

				(MarkEx as RouteEx).TourPlanner = null;
				// Clearing the link and MarkEx leaves the planner empty until the next activation.
				MarkEx = null;
			}
			(QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.PerformCommand(LanraVia.Maps.MapHelpers.Commands.GetIMapControlQvx1)  as IMapControlQvx1)?.DrawInMap?.SetMagnetActive(active, this);
		}

		// ITourPlanner
		public int      UniqueId    { get; private set; }
		/// <summary>
		/// Set in the constructor to the localized new-roundtrip text.
		/// </summary>
		public string   Title       { get; set; }
		public int      Order       { get; set; }
		public UID      Content     { get; }
		public void Close()
		{
			throw new NotImplementedException();
		}
		public void ActiveChanged(bool active)
		{
			throw new NotImplementedException();
		}
		public Task Init(UID content)
		{
			throw new NotImplementedException();
		}
		public void SetFocus()
		{
		}
	}
}
