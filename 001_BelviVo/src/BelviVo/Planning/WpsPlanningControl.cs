/*
 * Runs a waypoint-planning panel whose content is a details control. SetActive(true) creates an
 * empty waypoint linked to this planner and shows its selection. AddPoint replaces the held mark
 * with a new waypoint built from the given point and the current mark's view model. It then shows
 * that waypoint on the UI thread. No undo history is recorded. SetActive(false) clears the details
 * and drops the mark without deleting it. Both activation states switch the map's magnet.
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
	public class WpsPlanningControl : Panel, IControl, ITourPlanner
	{
		static int counter;

		static WpsPlanningControl _instance { get; set; }
		public static WpsPlanningControl Instance
		{
			get
			{
				// Created on first read and shared afterward.
				if (_instance == null) _instance = new WpsPlanningControl();
				return _instance;
			}
		}
		public IMarkEx MarkEx   { get; private set; }

		DetailsControl  _details;

		/// <summary>
		/// The planning panel: the details of the mark being planned.
		/// </summary>
		public WpsPlanningControl()
		{
			Title = LanraVia.Localization.AppResources.TextNewWp;
			// The panel's whole content is this details control.
			_details = new DetailsControl(null, null, null);
			base.Content = _details;
		}


		// IControl
		public async Task AddPoint(IMarkPoint point, Action<Selection> afterundoaction, LanraVia.ReportProgressDelegate progress)
		{
			// The current MarkEx's view model is read before MarkEx is replaced, so a session must
			// already be active.
			MarkEx = new WaypointEx(point as Waypoint, MarkEx.Viewmodel) { TourPlanner = this };
			// The details are shown through Application.Instance.Invoke so that the display runs
			// on the UI thread.
			Application.Instance.Invoke(() => RunDialog());
			Task RunDialog() // Needs to run in UI thread
			{
				return _details.ShowDetails(new Selection(MarkEx), null);
			}
		}
		public async Task SetActive(bool active)
		{
			if (active)
			{
				MarkEx = new WaypointEx(new Waypoint(), null) { TourPlanner = this };

				Selection selection = await TourPlanning.CreateTourSelection(MarkEx);
				// Show details
				await _details.ShowDetails(selection, null);
			}
			else
			{
				await _details.ClearDetails();
				// The waypoint is not deleted or detached here; only the reference is dropped.
				MarkEx = null;
			}
			(QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.PerformCommand(LanraVia.Maps.MapHelpers.Commands.GetIMapControlQvx1) as IMapControlQvx1)?.DrawInMap?.SetMagnetActive(active, this);
		}
		// ITourPlanner
		public int      UniqueId    { get; private set; }
		/// <summary>
		/// Set in the constructor to the localized new-waypoint text.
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
