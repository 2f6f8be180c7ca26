/*
 * Implements a map tool that splits a route or a track in two at a point the user picks. While the
 * tool is active, each Moving event looks through the objects under the pointer for an editable
 * trackpoint or route waypoint that the project manager allows to be selected. It stores that
 * point in _cutObject, highlights it and switches to the edit cursor. A following left-button-up
 * cuts the parent at that point, then saves the new piece, adds it to the current map and records
 * it in the undo history.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps;
using BelviVo;
using BelviVo.Settings;
using BelviVo.UI;
using BelviVo.UI.Maps;
using BelviVo.UI.Xplorer.Dialogs;
using SylaNor.Maps.OTK;

namespace SylaNor.Maps.World.Draw
{
	public class DrawCut : IDrawInMap
	{
		private StatusButton _button;
		private DrawManager _manager;
		private string _defaultCursor;
		private string cursor;
		private bool _isActive;

		/// <summary>
		/// Point found by the last Moving event. A button-up acts only on this point, so a click
		/// with no earlier successful move does nothing.
		/// </summary>
		private IMarkEx _cutObject;

		public DrawCut(StatusButton a, DrawManager b)
		{
			_defaultCursor = Translator.LibMap.DrawCut;
			// The tool is switched on with the 'T' key.
			KeyForActivation = 'T';
			_manager = b;
			_button = a;
		}


		public string CursorName
		{
			get => cursor;
			private set
			{
				cursor = value;
				// Tells the manager so it can pick up the new cursor.
				_manager.CursorChanged();
			}
		}

		public string UsePointCommandLabel => Translator.LibMap.DrawCutChange;

		/// <summary>
		/// This has no setter and no initializer, so it is always false.
		/// </summary>
		public bool CanUsePoint { get; }

		public char KeyForActivation { get; }

		public bool IsActive
		{
			get => _isActive;
			set
			{
				// Switching the tool on or off drops any point found earlier, so a later click
				// can't cut at a stale point.
				_cutObject = null;
				_isActive = value;
				// The button status is set on the UI thread through Invoke.
				Application.Instance.Invoke(() => _button.Status = IsActive ? StatusButton.eStatus.on : StatusButton.eStatus.off);
			}
		}


		public bool IsPossibleNextPoint(List<IMarkEx> objs)
		{
			if (objs == null)
				return false;
			// Find returns the first match in list order, and a miss stores null. This means a
			// move over empty space also cancels the pending cut.
			_cutObject = objs.Find(o =>
			{
				if (o.IsEditable())
				{
					if (o is TrackpointEx || o is RouteWaypointEx)
					{
						return ProjectManagerControl.SelectableInPmUi(o, o.Parent());
					}
				}

				return false;
			});
			return _cutObject != null;
		}

		/// <summary>
		/// Acts once on the objects at coo, as moving onto them and clicking would.
		/// </summary>
		public async Task Mousemove(List<IMarkEx> objects, Rubberband rubberband, Magnet magnet, Coordinate coo)
		{
			// The Moving pass has to run first, because it fills the _cutObject that the button-up
			// pass reads.
			await Mousedown(new CurrentMouseKeysStatus { state = eMouseStatus.Moving }, coo, objects, rubberband, magnet);
			await Mousedown(new CurrentMouseKeysStatus { state = eMouseStatus.ButtonLeftUp }, coo, objects, rubberband, magnet);
		}

		public async Task<bool> Mousedown(CurrentMouseKeysStatus mouse, Coordinate coo, List<IMarkEx> objects, Rubberband rubberband, Magnet magnet)
		{
			if (IsActive)
			{
				if (mouse.state == eMouseStatus.Moving)
				{
					if (IsPossibleNextPoint(objects))
					{
						CursorName = Translator.LibMap.Cursor_Edit;
						magnet.ShowHighlight(_cutObject.Coordinate());
						return false;
					}

					// Nothing here can be cut, and IsPossibleNextPoint has already cleared
					// _cutObject.
					CursorName = _defaultCursor;
				}
				else if (mouse.state == eMouseStatus.ButtonLeftUp)
				{
					if (_cutObject == null)
					{
						return false;
					}

					var p = _cutObject.Parent();
					IMarkEx newObject = null;
					// The point and its parent must match in kind. Any other combination returns
					// false and changes nothing.
					if (_cutObject is RouteWaypointEx && p is RouteEx)
					{
						CursorName = Translator.LibMap.Cursor_Wait;
						// The parent is recorded before the cut so that undo restores it unsplit.
						QvxApp.UndoManager.AddHistory(p, WhatsChanging.Moving, null);
						newObject = TrackProzessor.Cut((RouteEx) p, (RouteWaypoint) _cutObject.Mark);
						// Both halves are recalculated because each one now has a changed waypoint
						// list.
						await QvxApp.CommandManager.CalculateRouteCmd(p, _manager.ReportProgress, true);
						await QvxApp.CommandManager.CalculateRouteCmd(newObject, _manager.ReportProgress, true);
					}
					else if (_cutObject is TrackpointEx && p is TrackEx)
					{
						CursorName = Translator.LibMap.Cursor_Wait;
						QvxApp.UndoManager.AddHistory(p, WhatsChanging.Moving, null);
						newObject = TrackProzessor.Cut((TrackEx) p, (Trackpoint) _cutObject.Mark);
						// Tracks are only saved and updated, not recalculated.
						QvxApp.CommandManager.SaveTrackAndUpdate(p, false, true);
					}
					else
					{
						return false;
					}

					// Both supported branches set newObject, so it is non-null here.
					newObject.Save(true);
					QvxApp.MapsManager.Active.ShowInMap(new Selection(newObject), MapSettings.ShowInMapParameters.JustAddToMapCurrent);
					QvxApp.UndoManager.AddHistory(newObject, WhatsChanging.Created, null);
					await QvxApp.CommandManager.UpdateAfterNew(new Selection(newObject), false);

					CursorName = _defaultCursor;
					return true;
				}
				else
				{
					CursorName = _defaultCursor;
				}
			}

			return false;
		}
	}
}
