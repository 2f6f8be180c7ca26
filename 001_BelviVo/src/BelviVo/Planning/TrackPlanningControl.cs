/*
 * Runs a track-planning panel that holds one track mark while planning is active. SetActive(true)
 * creates a new named track, links it back to this planner and shows its selection in the details
 * panel. AddPoint records undo history and then appends the point, so the track grows one point
 * per call and nothing is recalculated. SetActive(false) clears the panel, deletes the track if it
 * is empty and detaches it. Both activation states also switch the map's magnet for this planner.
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
	public class TrackPlanningControl : TableLayout, IControl, ITourPlanner
	{
		static TrackPlanningControl _instance { get; set; }
		public static TrackPlanningControl Instance
		{
			get
			{
				// The first read creates the panel, and later reads share it.
				if (_instance == null) _instance = new TrackPlanningControl();
				return _instance;
			}
		}
		/// <summary>
		/// Null outside an active session; AddPoint casts and dereferences it.
		/// </summary>
		public IMarkEx MarkEx       { get; private set; }

		DetailsControl  _details;

		/// <summary>
		/// The planning panel: the details of the mark being planned.
		/// </summary>
		public TrackPlanningControl()
		{
			Title = LanraVia.Localization.AppResources.TextNewTrack;
			// The same details panel serves every activation.
			_details = QvxApp.XplorerManager.InfoDialogs.NewInfoPanel(null);
			Rows.Add(new TableRow(_details) { ScaleHeight = true });
		}


		// IControl
		public string  AddCommandText => LanraVia.Localization.AppResources.AddToTrack;
		public string  AddCommandIcon => "";
		public async Task AddPoint(IMarkPoint point, Action<Selection> afterundoaction, LanraVia.ReportProgressDelegate progress)
		{
			// Registering history first keeps the pre-append state for undo; the callback
			// reassigns MarkEx from the restored selection's first item.
			QvxApp.UndoManager.AddHistory(MarkEx, WhatsChanging.Content, s =>
			{
				MarkEx = s.MarkExFirstItem as TrackEx;
				afterundoaction?.Invoke(s);
			});
			(MarkEx as IMarkWithPointsEx).AddPoint(point, int.MaxValue);
		}
		public async Task SetActive(bool active)
		{
			if (active)
			{
				// TourPlanner ties the new track to this panel until deactivation clears it.
				MarkEx = new TrackEx(new Track() { Name = LanraVia.Localization.AppResources.TextNewTrack }, null) { TourPlanner = this };

				Selection selection = await TourPlanning.CreateTourSelection(MarkEx);
				// Show details
				await _details.ShowDetails(selection, typeof(BelviVo.UI.Xplorer.TrackDetailsControl));
			}
			else
			{
				await _details.ClearDetails();
				// Empty tracks are removed before the mark is detached.
				await TourPlanning.DeleteIfEmpty(MarkEx);

				(MarkEx as TrackEx).TourPlanner = null;
				MarkEx = null;
			}
			(QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.PerformCommand(LanraVia.Maps.MapHelpers.Commands.GetIMapControlQvx1)  as IMapControlQvx1)?.DrawInMap?.SetMagnetActive(active, this);
		}

		// ITourPlanner
		public int      UniqueId    { get; private set; }
		/// <summary>
		/// Holds the localized new-track text set in the constructor.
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
