/*
 * Coordinates interactive drawing on the map. One drawing mode at a time is held in _active, and
 * mouse, key and context-menu input goes to it along with a shared rubber band and magnet. Toolbar
 * buttons made in CreateEditCommands each toggle one mode through Activate, which switches off the
 * current mode, hides the rubber band and magnet, and falls back to a not-drawing mode.
 * CreateEditCommands must run before ProcessKeys, SetMagnetActive or CanChangeRouting, because it
 * creates the modes and commands those methods use. SelectArea swaps in an area selection for a
 * while and restores the earlier mode when it finishes.
 */
using Eto.Forms;
using OpenTK;
using QvLoc;
using QvLoc.Resources;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using BelviVo;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using BelviVo.UI.Maps;
using SylaNor.Maps.World.Shape;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ScreenVector = kG.IntRectangle;
using Features = kG.Feature;

namespace SylaNor.Maps.World.Draw
{
	public class DrawManager:IRenderObject
	{
		private ObjectsUnderMouse _objectsUnderMouse;
		private Rubberband _rubberBand;
		private Magnet _magnet;
		private EnterCoordinate _enterCoordinate;
		private IMapControlQvx1 _mapControl;
		private IDrawInMap _notDrawing;
		/// <summary>
		/// _active is never null: it starts as a not-drawing mode, and Activate resets it to
		/// _notDrawing whenever a mode is switched off.
		/// </summary>
		private IDrawInMap _active;
		private IDrawInMap _drawRoute;
		private IDrawInMap _drawTrack;
		private IDrawInMap _drawInsert;
		private IDrawInMap _drawAppend;
		private IDrawInMap _drawCut;
		private IDrawInMap _drawJoin;
		private IDrawInMap _drawMove;
		private IDrawInMap _drawDelete;
		private IDrawInMap _drawSelect;
		/// <summary>
		/// Write-only; the shape is handed straight to the rubber band.
		/// </summary>
		public IWorldShape WorldShape { set { _rubberBand.WorldShape = value; } }
		private string _cursor;
		/// <summary>
		/// The mode to restore after an area selection ends, or null when nothing was active at the
		/// time SelectArea was called. It is a single field, so only one pending selection is
		/// remembered.
		/// </summary>
		private IDrawInMap _resume;

		internal StatusButtonEx DrawingPolylineCommand;
		internal StatusButtonEx DrawAppendCommand, DrawCutCommand, DrawJoinCommand, DrawMoveCommand, DrawInsertCommand, DrawDeleteCommand, DrawSelectionCommand;
		internal CheckButtonEx DrawMagnetCommand, DrawEnterCoordinateCommand;
		/// <summary>
		/// The seven mode buttons, filled by CreateEditCommands and scanned by ProcessKeys for
		/// their shortcut keys.
		/// </summary>
		private List<StatusButtonEx> _allCommands;

		public DrawManager(ObjectsUnderMouse f, WaypointEx w, IMapControlQvx1 m)
		{

			// Both start as not-drawing modes, so CursorName, Render and NewContextMenu see an
			// inactive mode until a command activates one.
			_notDrawing = new NotDrawing ();
			_active = new NotDrawing ();

			_objectsUnderMouse = f;
			_mapControl = m;
			_rubberBand = new Rubberband (m);
			_magnet = new Magnet (w);
		}

		public ReportProgressDelegate ReportProgress { get { return _mapControl.ReportProgress; } }

		/// <summary>
		/// Empty while no mode is active, so leaving a drawing mode clears the cursor name.
		/// </summary>
		public string CursorName { get { return _active.IsActive?_active.CursorName:string.Empty; } }

		public void CursorChanged()
		{
			// Compares with the last reported name, so the status report fires only on a real
			// change, such as switching from move to delete mode, and not on every call.
			if (_cursor != CursorName) 
			{
				_cursor = CursorName;
				_mapControl.ReportProgress.Invoke (kG.lyn.QeBC (5070), eReportStatus.StatusOnly, 0);
			}
		}

		public async Task<bool> ProcessMouse(CurrentMouseKeysStatus mouse, Coordinate c)
		{
			// Input with Control held is left unhandled (false), so the map processes it instead.
			if (mouse.KeyControl)
			{
				return false;
			}
			try
			{
				// The magnet marker is hidden before each event; the active mode may show it
				// again.
				_magnet.Hide ();
				bool handled=await _active.Mousedown(mouse, c, _objectsUnderMouse._found, _rubberBand, _magnet);
				// If the mode ignored the event and key 27 is down while drawing, the mode is
				// switched off on the UI thread and the event counts as handled.
				if(handled == false && mouse.Key(27) && _active.IsActive)
				{
					Application.Instance.Invoke (()=>EscapePressed());
					handled = true;
				}
				return handled;
			}
			catch(Exception ex)
			{
				// Errors are reported and the event is treated as handled, so it goes no further.
				Helper.ExceptionHandler (ex,true);
				return true;
			}
		}

		public void SetCoordinate(Coordinate c)
		{
			// Feeds a typed coordinate to the active mode as a synthetic mouse-up with no objects
			// under the pointer, the same path a click release takes.
			_active.Mousedown (new CurrentMouseKeysStatus { state = eMouseStatus.MouseUp }, c, null, _rubberBand, _magnet);
		}


		private void EscapePressed()
		{
			Activate (_active, false);
		}
		/// <summary>
		/// The current mode is always deactivated first, even when a is a different mode, so
		/// Activate(x, false) ends whatever is drawing. Example: with append active,
		/// Activate(_drawMove, true) turns append off and makes move current; a later
		/// Activate(_drawMove, false) leaves _notDrawing current. Focus moves to the map only when
		/// a mode is turned on.
		/// </summary>
		private void Activate(IDrawInMap a, bool b)
		{
			_active.IsActive = false;
			_rubberBand.Hide ();
			_magnet.Hide ();
			a.IsActive = b;
			_active = b ? a : _notDrawing;
			if (b)
			{
				_mapControl.SetFocus ();
			}
		}
		public void Render(List<System.Tuple<string, object>> shader_params)
		{
			// The rubber band preview is drawn only while a mode is active.
			if (_active.IsActive && (_rubberBand!=null)) 
			{
				_rubberBand.Render (shader_params);
			}
		}

		public void SelectArea(Action<LocationArea> a)
		{
			// Remember the current mode so it can be resumed once the selection callback runs.
			_resume = _active.IsActive ? _active : null;
			Action<LocationArea> c = area =>
			{
				// A null area means nothing was selected: the caller's action is skipped, but the
				// earlier mode is still restored.
				if (area != null)
				{
					a.Invoke (area);
				}
				if (_resume != null) 
				{
					Activate (_resume,true);
				} 
				else 
				{
					// No earlier mode, so the selection mode is switched off and _notDrawing
					// becomes current.
					Activate (_active,false);
				}
			};
			SelectInMap b = new SelectInMap (c);
			Activate (b, true);
		}

		public bool NewContextMenu(MenuItemCollection menus, IMark m, bool isFirstContextMenu, bool needsSeparator)
		{
			IMarkPoint p;
			// For a non-point mark, or when nothing is drawing, no item is added and the result
			// just reports whether a mode is active.
			if ((p = m as IMarkPoint) == null || _active.IsActive == false)
			{
				return _active.IsActive;
			}
			// Only modes that accept a picked point get a menu item; the method returns true
			// whether or not one is added.
			if(_active.CanUsePoint)
			{
				PopupMenuCommandEx c = new PopupMenuCommandEx (async (s, e) =>
				{
					// The magnet is forced on for the simulated click and set back to its previous
					// state afterwards.
					bool magnetWasActive = _magnet.IsActive;
					_magnet.IsActive = true;
					try
					{
						// A full click is simulated at the mark's coordinate. The mouse-down goes
						// to the mode captured here, with no rubber band. The mouse-up goes to
						// whichever mode is active once the down has finished.
						IDrawInMap il = _active;
						await il.Mousedown (new CurrentMouseKeysStatus { state = eMouseStatus.MouseDown }, p.Coordinate, new List<IMarkEx> { DbHelper.NewMarkEx (m) }, null, _magnet);
						await _active.Mousedown (new CurrentMouseKeysStatus { state = eMouseStatus.MouseUp }, p.Coordinate, new List<IMarkEx> { DbHelper.NewMarkEx (m) }, _rubberBand, _magnet);
					}
					catch (Exception)
					{
					}
					// Failures in the simulated click are ignored; cleanup and a render request
					// always follow.
					_magnet.Hide ();
					_magnet.IsActive = magnetWasActive;
					_mapControl.RenderLoopController (eRenderLoopFlags.Render);
				})
				{ MenuText = _active.UsePointCommandLabel + kG.lyn.QeBC (6242) + m.Name, AllowedInitially=Features.EditInMap };
				// On the first context menu the item ends up at the top with the separator below
				// it, because both are inserted at index 0 in reverse order.
				if (isFirstContextMenu)
				{
					if (needsSeparator)
					{
						menus.Insert(0,new SeparatorMenuItem());
					}
					menus.Insert (0,c);
				}
				else
				{
					if (needsSeparator)
					{
						menus.Add (new SeparatorMenuItem ());
					}
					menus.Add (c, 0);
				}
			}
			return true;
		}

		public void SetMagnetActive(bool on, ITourPlanner p)
		{
			// Keeps the check button, the magnet and append mode in step. Turning it off also ends
			// whatever mode is active, through Activate.
			DrawMagnetCommand.SetCheckedSilently (on);
			_magnet.IsActive = on;
			Activate (_drawAppend, on);
			if (on)
			{
				(_drawAppend as AppendPoints).StartFromPlanner(p);
				QvxApp.MapsManager.ActiveInstance?.SetFocus ();
			}
		}

		internal void CreateDrawingCommands(MapControlWithToolbar a)
		{
			DrawingPolylineCommand = new StatusButtonEx (
			 (s, e) => {
					QvxApp.MapsManager.Active = a;
					Activate (_drawSelect, !_drawSelect.IsActive);
				}) 
			 { Image = IconFactory.GetToolbarIcon(kG.lyn.QeBC (6252), 0, 2), ToolbarGroup = kG.lyn.QeBC (6276), ToolTip = kG.lyn.QeBC (6294), Allowed = Features.EditInMap2 };
		}

		public bool ProcessKeys(CurrentMouseKeysStatus a)
		{
			bool ret = false;
			// Runs on the UI thread; ret is read after Invoke returns, which relies on Invoke
			// finishing the action first.
			Application.Instance.Invoke(() =>
			{
				bool handled = false;
				foreach(StatusButtonEx ex in _allCommands)
				{
					// A shortcut is matched by the first character of its key name; for example,
					// Keys.A gives 'A'. Every matching command runs, not just the first.
					char c = ex.Shortcut.ToString().ToCharArray()[0];
					if(a.Key(c))
					{
						ex.Execute();
						handled = true;
					}
				}
				char ch = DrawMagnetCommand.Shortcut.ToString().ToCharArray()[0];
				if (a.Key(ch))
				{
					// The check buttons flip their Checked state instead of executing a command.
					DrawMagnetCommand.Checked = !DrawMagnetCommand.Checked;
					handled = true;
				}
				char ch2 = DrawEnterCoordinateCommand.Shortcut.ToString().ToCharArray()[0];
				if (a.Key(ch2))
				{
					DrawEnterCoordinateCommand.Checked = !DrawEnterCoordinateCommand.Checked;
					handled = true;
				}
				ret = handled;
			}
		   );
		   return ret;
	
		}
		internal void CreateEditCommands(MapControlWithToolbar a)
		{
			// The lambda reads _enterCoordinate only when clicked, so it can be created on the
			// next lines. EnterCoordinate receives the command so it can uncheck it when its
			// window closes.
			DrawMagnetCommand = new CheckButtonEx ((b) => _magnet.IsActive=b , LanraVia.Localization.AppResources.DrawSnap+kG.lyn.QeBC(6340), Keys.S, kG.lyn.QeBC(6352), kG.lyn.QeBC(6378), Features.EditInMap);
			DrawEnterCoordinateCommand = new CheckButtonEx ((b) => _enterCoordinate.IsActive = b , Resources7.r3962 + kG.lyn.QeBC(6400), Keys.C, kG.lyn.QeBC(6412), kG.lyn.QeBC(6378), Features.EditInMap2);
			_enterCoordinate = new EnterCoordinate (DrawEnterCoordinateCommand,this);
			DrawSelectionCommand = new StatusButtonEx (
					 (s, e) => {
							QvxApp.MapsManager.Active = a;
							Activate (_drawSelect, !_drawSelect.IsActive);
						}) 
					 { Image = IconFactory.GetToolbarIcon(kG.lyn.QeBC(6442), 0, 2), ToolbarGroup = kG.lyn.QeBC(6378), ToolTip = kG.lyn.QeBC(6294), AllowedInitially = Features.EditInMap2, Shortcut = Keys.O };
			// Each mode is built after its button and receives that button, so each button must be
			// created first.
			_drawSelect = new SelectInMap (DrawSelectionCommand.Button);
			DrawAppendCommand = new StatusButtonEx ((s, e) => { QvxApp.MapsManager.Active = a; Activate (_drawAppend, !_drawAppend.IsActive); }) { Image = IconFactory.GetToolbarIcon(kG.lyn.QeBC(6468), 0, 2), ToolbarGroup = kG.lyn.QeBC(6378), ToolTip = LanraVia.Localization.AppResources.DrawAddPoints, Allowed = Features.EditInMap, Shortcut = Keys.A };
			_drawAppend = new AppendPoints (DrawAppendCommand.Button,this);
			DrawMoveCommand = new StatusButtonEx ((s, e) => { QvxApp.MapsManager.Active = a; Activate (_drawMove, !_drawMove.IsActive); }) { Image = IconFactory.GetToolbarIcon(kG.lyn.QeBC(6220), 0, 2), ToolbarGroup = kG.lyn.QeBC(6378), ToolTip = LanraVia.Localization.AppResources.DrawMovePoints, AllowedInitially = Features.EditInMap, Shortcut = Keys.M };
			_drawMove = new MovePoints (DrawMoveCommand.Button,this);
			DrawInsertCommand = new StatusButtonEx ((s, e) => { QvxApp.MapsManager.Active = a; Activate (_drawInsert, !_drawInsert.IsActive); }) { Image = IconFactory.GetToolbarIcon(kG.lyn.QeBC(6194), 0, 2), ToolbarGroup = kG.lyn.QeBC(6378), ToolTip = LanraVia.Localization.AppResources.DrawInsert, AllowedInitially = Features.EditInMap, Shortcut = Keys.I };
			_drawInsert = new InsertPoints (DrawInsertCommand.Button, this);
			DrawDeleteCommand = new StatusButtonEx ((s, e) => { QvxApp.MapsManager.Active = a; Activate (_drawDelete, !_drawDelete.IsActive); }) { Image = IconFactory.GetToolbarIcon(kG.lyn.QeBC(6168), 0, 2), ToolbarGroup = kG.lyn.QeBC(6378), ToolTip = LanraVia.Localization.AppResources.DrawDeletePoints, AllowedInitially = Features.EditInMap, Shortcut = Keys.D };
			_drawDelete = new DeletePoints (DrawDeleteCommand.Button,this);
			DrawCutCommand = new StatusButtonEx ((s, e) => { QvxApp.MapsManager.Active = a; Activate (_drawCut, !_drawCut.IsActive); }) { Image = IconFactory.GetToolbarIcon(kG.lyn.QeBC(6494), 0, 2), ToolbarGroup = kG.lyn.QeBC(6378), ToolTip = Resources7.r3960, AllowedInitially = Features.EditInMap2, Shortcut = Keys.T };
			_drawCut = new DrawCut (DrawCutCommand.Button,this);
			DrawJoinCommand = new StatusButtonEx ((s, e) => { QvxApp.MapsManager.Active = a; Activate (_drawJoin, !_drawJoin.IsActive); }) { Image = IconFactory.GetToolbarIcon(kG.lyn.QeBC(6528), 0, 2), ToolbarGroup = kG.lyn.QeBC(6378), ToolTip = Resources7.r3961, AllowedInitially = Features.EditInMap2, Shortcut = Keys.J };
			_drawJoin = new DrawJoin (DrawJoinCommand.Button,this);
			_allCommands = new List<StatusButtonEx>{ DrawAppendCommand,DrawCutCommand, DrawJoinCommand,DrawMoveCommand,DrawInsertCommand,DrawDeleteCommand,DrawSelectionCommand};
			// Shortcut names are appended to the tooltips; for example, the append tooltip gains a
			// separator followed by "A".
			foreach(StatusButtonEx b in _allCommands)
			{
				b.ToolTip = b.ToolTip + kG.lyn.QeBC(6560) + b.Shortcut.ToString();
			}

		
		}

		public bool CanChangeRouting(Selection s, Coordinate c, out MenuItem ruldchangeItem)
		{
			ruldchangeItem = null;
			// No routing change is offered while a drawing mode is active.
			if (_active.IsActive)
			{
				return false;
			}
			// Offered only when move mode accepts the selection as a next point. The item
			// activates move mode and feeds it the selection at c as a mouse move.
			if (_drawMove.IsPossibleNextPoint (s))
			{
				PopupMenuCommandEx p = new PopupMenuCommandEx ((se,ev) =>
				{
					Activate (_drawMove, true);
					_drawMove.Mousemove(s,_rubberBand, _magnet, c);
				}) {MenuText = AppResources.DrawMove, Image = IconFactory.GetToolbarIcon(kG.lyn.QeBC(6220), 0, 2), AllowedInitially=Features.EditInMap};
				ruldchangeItem = p.CreateMenuItem();
				return true;
			}
			else
			{
				return false;
			}
		}

		#region unused
		public void Place(IRenderObject owner, ScreenVector layer, bool flag)
		{
		}

		/// <summary>
		/// Always false. The other IRenderObject members have empty bodies or plain
		/// auto-properties.
		/// </summary>
		public bool CanInteract(Vector3 m, Coordinate c, ref List<object> f)
		{
			return false;
		}

		public void Dispose()
		{
		}

		public void RenderLoopChanged(eRenderLoopFlags flags)
		{
		}

		public void Update(object sender, WhatsChanging what)
		{
		}

		public bool RenderLast { get; set; }
		public bool Hidden { get; set; }
		public bool Selected { get; set; }
		public bool IsChanging { get; set; }
		public bool IsMouseOver { get; set; }
		public Vector3 Location { get; set; }
		public Vector3 Size { get; set; }
		public Vector4 Rotation { get; set; }
		public string Key { get; set; }
		public string Name { get; set; }

		#endregion
	}
}
