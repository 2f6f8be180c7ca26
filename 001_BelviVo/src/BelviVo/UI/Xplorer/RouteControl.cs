/*
 * Edits routing for the routes selected in a shared details control and triggers their
 * recalculation. The page builds its controls only when its content is first created. Refresh then
 * reads the first selected route and syncs the auto-recalculation checkbox, the profile parameter
 * and the waypoint control. Profile changes, the recalc button and the checkbox all lead to
 * CalculateRoute. On success it flags changed geometry, switches to the roadbook tab and shows
 * summaries or a chooser for alternative routes. SaveChanges writes the checkbox state back and
 * reports RouteChanged when geometry or points changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Forms;
using kG;
using LanraVia.Db;
using LanraVia.Navi.Profiles;
using BelviVo.UI.Routing;

namespace BelviVo.UI.Xplorer
{
	public class RouteControl : LazyTabPage, IDetails
	{
		private ReportProgressControl	_status;
        private RoutingParameterControl  _parameter;
        private RouteWpsControl      _rwpsControl;

        /// <summary>
        /// Set by Refresh from the first selected item; SaveChanges uses its profile, so Refresh
        /// must have run first.
        /// </summary>
        private		RouteEx			_routex;
        internal	DetailsControl	_details;
        private		Button			_recalcButton;
        private		LabelCheckbox	_chkAutorecalc;
		private		Panel			_alternativeRoutesSelectorPanel;
		/// <summary>
		/// Set by a successful calculation, by choosing an alternative or by changed waypoints;
		/// SaveChanges turns it into WhatsChanging.RouteChanged.
		/// </summary>
		private		bool			_geometryChanged;

		public RouteControl(DetailsControl a)
		{
			Text   = LanraVia.Localization.AppResources.TextDbRoute;
			_isScrollable=true;
			_details=a;

			// Every handler below relies on these controls, which is why Refresh and SaveChanges
			// return early while NeedLazyLoad is set.
			CreateContentFunc = () =>
			{
				_status=new ReportProgressControl(false, false, false) { Width=350 };

				_recalcButton = new Button{ Text=LanraVia.Localization.AppResources.RouteRecalc };
				_recalcButton.Click += AfterButtonClick;

				_chkAutorecalc = new LabelCheckbox(LanraVia.Localization.AppResources.TextAutomatic);
				_chkAutorecalc.OnNewValue += _chkAutorecalc_OnNewValue;

				// Round-trip parameter mode is decided from the first selected item only.
				bool isRoundTrip = _details._selection.MarkExFirstItem is RouteEx r && r.TourPlanner is BelviVo.Planning.RouteRoundtripControl;
				_parameter=new RoutingParameterControl(isRoundTrip);
				_parameter.OnParameterChanged += ProfileChanged;

				_rwpsControl = new RouteWpsControl(this);

                _alternativeRoutesSelectorPanel = new Panel();
                
                var lay = new TableLayout{ Padding=0, Spacing=new Eto.Drawing.Size(3,6) };
				lay.Rows.Add(new TableRow(_status));
				lay.Rows.Add(new TableRow(_alternativeRoutesSelectorPanel));
				lay.Rows.Add(new TableRow(StandardLayouts.StdLayoutV( _recalcButton, _chkAutorecalc )));
				_rwpsControl.CreateControl(lay, _parameter.EtoGui(true));
				lay.Rows.Add(null);

				return lay;
			};
		}

		/// <summary>
		/// Value.Value assumes the checkbox holds a definite state, not a mixed one.
		/// </summary>
		async void _chkAutorecalc_OnNewValue(Control sender)
		{
			foreach (RouteEx r in _details._selection)
			{
				r.AutoCalcRoute = _chkAutorecalc.Value.Value;
				if (r.NeedRecalc)
					await CalculateRoute(r);
			}
			_details.afterChange(true, true);
			_recalcButton.Enabled = !_chkAutorecalc.Value.Value;
		}

		void TestButtonAvailability()
		{
			// A mixed selection yields two distinct values, e.g. [true, false], so the checkbox
			// can show it has no single state.
			var st = _details._selection.Select(r => (r as RouteEx).AutoCalcRoute).Distinct().ToList();
			_chkAutorecalc.SetState(st);

			bool isOffroad= _details._selection.Any(r => (r as RouteEx).Profile.IsOffroad);

			_chkAutorecalc.Enabled = !isOffroad;
			// Manual recalculation is offered only when the checkbox definitely reads false and no
			// selected route is offroad.
			_recalcButton.Enabled = _chkAutorecalc.HasValue && _chkAutorecalc.Value.Value==false && _chkAutorecalc.Enabled;
		}

		async void ProfileChanged(Profile profile)
		{
			try
			{
				foreach (RouteEx r in _details._selection)
					{ if (r!=null) r.Profile = profile; }
				TestButtonAvailability();
				await DoCalculateRoute();
			}
			catch(Exception)
			{
			}
		}
		
		/// <summary>
		/// AutoCalcRoute is forced true so the calculation runs in automatic mode, then restored
		/// from the checkbox for each route.
		/// </summary>
		async void AfterButtonClick(object sender, EventArgs e)
			{
			var recalculated=false;

			foreach (RouteEx r in _details._selection)
			{
				r.AutoCalcRoute=true;
				if (await CalculateRoute(r))
					recalculated=true;
				r.AutoCalcRoute=_chkAutorecalc.Value.Value;
			}
			if (recalculated)
				_details.afterChange(true, true);
		}

		/// <summary>
		/// Marks every selected route as needing recalculation; routes with automatic recalculation
		/// off get a "needs recalculation" message instead.
		/// </summary>
		internal async Task DoCalculateRoute(bool force = false)
		{
			var recalculated=false;

			foreach (RouteEx r in _details._selection)
			{
				r.NeedRecalc=true;
				if (await CalculateRoute(r))
					recalculated=true;
				if (!r.AutoCalcRoute)
					_status.ReportProgress(LanraVia.Localization.AppResources.NaviMessRouteNeedRecalc,LanraVia.eReportStatus.SUCCESSFUL);
			}
			if (recalculated)
			{
				_details.afterChange(true, true);
				// With several routes selected, Refresh shows the joined summary instead of the
				// last route's statistics.
				if (_details._selection.Count>1)
					Refresh();
			}
		}

		internal override bool CheckSelectionAfterMouseDown()
		{
			return _rwpsControl != null && _rwpsControl.HandleStationsCommand();
		}

		/// <summary>
		/// Returns false for null. The second argument to CalculateAsync is true when no account
		/// covers the equivalent profiles or when automatic recalculation is off.
		/// </summary>
		async Task<bool> CalculateRoute(RouteEx routex)
		{
			if (routex!=null)
			{
                var profiles=LanraVia.Profiles.ProfileManager.TheManager.EquivalentProfiles(routex.Profile);
				bool onlyInternet = !QvxApp.AccountManager.IsAccountAvalable(profiles);

				_alternativeRoutesSelectorPanel.Content = null;
				routex.NeedRecalc = true;

				var nstat=await routex.CalculateAsync(_status.ReportProgress, onlyInternet || !routex.AutoCalcRoute);
				if (nstat.ResultOk)
				{
					_geometryChanged=true;

					if (routex.PointsCount > 0 && routex.RWPs[0].IsStartpointRoundtrip)
					{ // it can happen that we have calculated a the last part that resulted in a simple route to the FIRST ROUTE ELEMENT
						routex.RWPs[0].IsStartpointRoundtrip = false; // it is not longer a roundtrip
						routex.RWPs = RouteEx.JustStations(routex.Navi.ResultDirectons); // make it a simple segment
					}
					_details._lazyTabControl.SelectTab(typeof (RoadbookControl));
					ShowStaticsAndFuel(routex);
				}
				return nstat.ResultOk;
			}
			return false;
		}

		/// <summary>
		/// With one summary or none, the route summary is shown. With several, e.g. three, a radio
		/// list of three items appears, and picking the second calls SetAlternativeRoute(1) on the
		/// route stored in the item's Tag.
		/// </summary>
		private void ShowStaticsAndFuel(RouteEx routex)
		{
			_alternativeRoutesSelectorPanel.Content = null;
			var nstat=routex.Navi.Status;
			if (!nstat.ResultOk)	return;


			if (nstat.ResultSummaries is null || nstat.ResultSummaries.Count==1)
			{
				_status.ReportProgress(routex.Mark.Summary,LanraVia.eReportStatus.SUCCESSFUL);
			}
			else
			{
				_status.ReportProgress(string.Format(lyn.QeBC(165008),nstat.ResultSummaries.Count),LanraVia.eReportStatus.SUCCESSFUL);
				var rbs = new RadioButtonList() { Orientation=Orientation.Vertical };
				rbs.DataStore = nstat.ResultSummaries.Select(s => new ListItem(){Text=s, Tag=routex});

				rbs.SelectedIndexChanged += (s,e) =>
					{
						((rbs.SelectedValue as ListItem).Tag as RouteEx).SetAlternativeRoute(rbs.SelectedIndex);
						_geometryChanged=true;
						_details.afterChange(true, true);
					};
				rbs.SelectedIndex = 0;
				_alternativeRoutesSelectorPanel.Content = rbs;
			}
		}

		internal override void LazyLoad()
		{
			base.LazyLoad();

			Refresh();
		}

		public    void Refresh()
		{
			if (NeedLazyLoad)										return;

			_routex = _details._selection.MarkExFirstItem as RouteEx;

			// A pending automatic recalculation runs through the button's click handler.
			if (_routex.NeedRecalc && _routex.AutoCalcRoute)			_recalcButton.PerformClick();

			TestButtonAvailability();


			_rwpsControl.SetSelection(_details._selection);

			
			// Profiles are compared by their ToString text. Two different ones set NoProfile, and
			// an empty selection leaves the parameter unchanged.
			var profiles = _details._selection.Select(s => (s as RouteEx).Profile.ToString() ).Distinct().ToList();
			if (profiles.Count>1) 			_parameter.Profile=LanraVia.Navi.Profiles.Profile.NoProfile;
			else if (profiles.Count==1)	_parameter.Profile=_routex.Profile;

			if (_details._selection.Count>1)					_status.ReportProgress(_details._selection.JoinedSummary(),LanraVia.eReportStatus.SUCCESSFUL);
			else												ShowStaticsAndFuel(_routex);
		}

		public void SaveChanges(ref WhatsChanging whatChanged)
		{
			if (NeedLazyLoad)	return;

			// Skipped for a mixed checkbox state, so each route keeps its own setting.
			if (_chkAutorecalc.HasValue)
			foreach (RouteEx r in _details._selection)
			{
				r.AutoCalcRoute = _chkAutorecalc.Value.Value;
			}
			// A new mark stores its profile as the default routing parameter in the settings.
			if (_details._selection.IsBasicDatabaseMarkNew)
			{
				QvxApp.Settings.Navi.SetRoutingParameter(_routex.Profile);
			}
			// The check also resets the waypoint control's flag, so it must run once per save.
			if (_rwpsControl.CheckAndResetPointsChanged())
			{
				_geometryChanged=true;
			}
			if (_geometryChanged) whatChanged=WhatsChanging.RouteChanged;
		}

		List<Command> IDetails.ToolbarCommands => new List<Command>();

	}
}
