/*
 * Implements a map tool that joins two routes, or two tracks, at their ends in two clicks. Before
 * the first click, each move uses GetDist to find an editable route or track under the pointer and
 * to choose whichever of its end points is nearer. The first click fixes that end as mx1 and
 * starts a rubberband in the line's colour. Later moves drag the rubberband and snap it to an end
 * of a different line whose end point is the same type as mx1. The second click joins the second
 * line into the first, records undo history and force-deletes the second line. Pressing key 27
 * (Escape in ASCII) cancels the first choice.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eto.Forms;
using OpenTK.Graphics.OpenGL;
using OpenTK.Graphics;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps;
using BelviVo;
using BelviVo.UI;
using BelviVo.UI.Maps;
using BelviVo.UI.Xplorer.Dialogs;
using SylaNor.Maps.OTK;


namespace SylaNor.Maps.World.Draw
{

	public class DrawJoin : IDrawInMap
	{
		private StatusButton _button;
		private DrawManager _manager;
		private string _defaultCursor;
		private string cursor;
		private bool _isActive;
		/// <summary>
		/// Line found by the last IsPossibleNextPoint call. GetDist reads its ends, and the first
		/// click takes its colour from it.
		/// </summary>
		private IMarkEx _parent;
		private Color4 _col4;

		/// <summary>
		/// End point chosen by the latest GetDist call. GetDist resets it to null when nothing is
		/// found, so a click uses only what the latest move found.
		/// </summary>
		private IMarkEx mx;
		/// <summary>
		/// mx1 holds the end fixed by the first click and mx2 the end fixed by the second.
		/// </summary>
		private IMarkEx mx1;
		private IMarkEx mx2;

		public DrawJoin(StatusButton a, DrawManager b)
		{
			_defaultCursor = Translator.LibMap.DrawJoin;
			KeyForActivation = 'J';
			_manager = b;
			_button = a;
		}


		public string CursorName
		{
			get => cursor;
			private set
			{
				cursor = value;
				_manager.CursorChanged();
			}
		}

		public string UsePointCommandLabel => Translator.LibMap.DrawJoinChange;

		public bool CanUsePoint { get; }

		public char KeyForActivation { get; }

		public bool IsActive
		{
			get => _isActive;
			set
			{
				// Toggling the tool abandons a half-made join, but it does not hide the
				// rubberband.
				mx1 = null;
				mx2 = null;
				_isActive = value;
				Application.Instance.Invoke(() => _button.Status = IsActive ? StatusButton.eStatus.on : StatusButton.eStatus.off);
			}
		}


		/// <summary>
		/// Returns the nearer end of _parent as o. g is 0 for the first point and int.MaxValue for
		/// the last. For example, d1 = 120 m and d2 = 40 m gives the last point and int.MaxValue.
		/// Equal distances also pick the last point. No caller uses g.
		/// </summary>
		private bool GetDist(List<IMarkEx> objects, Coordinate c, out IMarkEx o, out int g)
		{
			o = null;
			g = 0;
			if (IsPossibleNextPoint(objects))
			{
				IMarkEx c1 = _parent.FirstPoint();
				IMarkEx c2 = _parent.LastPoint();

				// A line without points yields false, but _parent stays set.
				if (c1 == null || c2 == null)
					return false;

				double d1 = Calculations.CalcDistanceMeter(c, c1.Coordinate());
				double d2 = Calculations.CalcDistanceMeter(c, c2.Coordinate());
				o = d1 < d2 ? c1 : c2;
				// g marks the chosen end: 0 for the start, int.MaxValue for the end.
				g = d1 < d2 ? 0 : int.MaxValue;
				return true;
			}

			return false;
		}

		public bool IsPossibleNextPoint(List<IMarkEx> objs)
		{
			if (objs == null)
				return false;

			_parent = objs.Find(o =>
			{
				if (o.IsEditable())
				{
					if (o is RouteEx || o is TrackEx)
					{
						return ProjectManagerControl.SelectableInPmUi(o, o.Parent());
					}
				}

				return false;
			});
			return _parent != null;
		}


		/// <summary>
		/// Acts once on the objects at coo, as moving onto them and clicking would.
		/// </summary>
		public async Task Mousemove(List<IMarkEx> objects, Rubberband rubberband, Magnet magnet, Coordinate coo)
		{
			await Mousedown(new CurrentMouseKeysStatus { state = eMouseStatus.Moving }, coo, objects, rubberband, magnet);
			await Mousedown(new CurrentMouseKeysStatus { state = eMouseStatus.ButtonLeftUp }, coo, objects, rubberband, magnet);
		}

		public async Task<bool> Mousedown(CurrentMouseKeysStatus mouse, Coordinate coo, List<IMarkEx> objects, Rubberband rubberband, Magnet magnet)
		{
			if (IsActive)
			{
				if (mouse.state == eMouseStatus.Moving)
				{
					// Before the first click, the tool only highlights a candidate end.
					if (mx1 == null)
					{
						if (GetDist(objects, coo, out mx, out var g))
						{
							CursorName = Translator.LibMap.Cursor_Edit;
							magnet.ShowHighlight((mx.Mark as IMarkPoint).Coordinate);
							return false;
						}
					}

					if (mx1 != null)
					{
						// While the second end is being chosen, key 27 (Escape in ASCII) drops the
						// first choice and hides the rubberband.
						if (mouse.Key(27))
						{
							mx1 = null;
							rubberband?.Hide();
							return true;
						}

						// The rubberband follows the pointer first. It is moved onto a snap point
						// only if a valid target is found.
						rubberband?.Update(coo, WhatsChanging.Moving);
						if (GetDist(objects, coo, out mx, out var g1))
						{
							// Both ends must have the same runtime type, so a track can't be
							// joined to a route. They must also belong to different lines, so a
							// line can't be joined to itself.
							if (mx1.GetType() == mx.GetType() && !mx1.Parent().IsSame(mx.Parent()))
							{
								magnet.ShowHighlight((mx.Mark as IMarkPoint).Coordinate);
								rubberband?.Update((mx.Mark as IMarkPoint).Coordinate, WhatsChanging.Moving);
								return true;
							}
						}

						return true;
					}

					// This is reached only with no first end chosen and nothing under the pointer.
					CursorName = _defaultCursor;
				}
				else if (mouse.state == eMouseStatus.ButtonLeftUp)
				{
					// The first click needs an end found by the preceding move.
					if (mx1 == null && mx != null)
					{
						mx1 = mx;
						_col4 = HelperOGL.ToColor4((_parent.Mark as IMarkStyle).Color1);
						var c = mx1.Coordinate();
						rubberband?.Start(_col4, c, c, DrawingEntityType.Point);
						return true;
					}

					// The same checks as in the Moving branch are repeated, because mx comes from
					// whichever move happened last.
					if (mx1 != null && mx != null && mx1.GetType() == mx.GetType() && !mx1.Parent().IsSame(mx.Parent()))
					{
						CursorName = Translator.LibMap.Cursor_Wait;

						mx2 = mx;

						var p1 = mx1.Parent();
						var p2 = mx2.Parent();

						// Only the surviving line is recorded as changed. The absorbed line is
						// recorded as deleted just before it is removed.
						QvxApp.UndoManager.AddHistory(p1, WhatsChanging.Moving, null);
						if (p1 is TrackEx)
						{
							TrackProzessor.JoinTracks((TrackEx) p1, (Trackpoint) mx1.Mark, (TrackEx) p2, (Trackpoint) mx2.Mark);
							QvxApp.CommandManager.SaveTrackAndUpdate(p1, false, true);
						}
						else if (p1 is RouteEx)
						{
							TrackProzessor.JoinRoutes((RouteEx) p1, (RouteWaypoint) mx1.Mark, (RouteEx) p2, (RouteWaypoint) mx2.Mark);
							await QvxApp.CommandManager.CalculateRouteCmd(p1, _manager.ReportProgress, true);
						}

						QvxApp.UndoManager.AddHistory(p2, WhatsChanging.Deleted, null);

						await Delete.EditX(p2, DeleteMode.ForceDelete);

						CursorName = _defaultCursor;
						mx1 = null;
						mx2 = null;
						// Both ends are cleared and a new rubberband is started at the click
						// point, ready for another join.
						rubberband?.Start(_col4, coo, coo, DrawingEntityType.Point);
						return true;
					}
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
