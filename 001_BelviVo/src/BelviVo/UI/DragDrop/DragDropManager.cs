/*
 * Connects Eto grid and tree-grid controls to drag-and-drop. HookDragDrop starts a drag from a
 * pressed row. On each DragOver it calls GetDropAction, which records the destination mark and the
 * drag source in static fields and asks the IDragDrop control what it allows. The source is either
 * the dropped file names or the current command selection. The chosen action sets the cursor
 * effect, and on drop ExecuteDrop hands the recorded source to the control. Because this state is
 * static, a drop uses whatever the last DragOver on any hooked control recorded.
 */
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.DragDrop;
using LanraVia.Db;
using BelviVo.UI.Xplorer;
using BelviVo.Native;

namespace BelviVo.UI.DragDrop
{
    public class DragDropManager
    {
        /// <summary>
        /// Destination mark set by the most recent GetDropAction and read by ExecuteDrop; it is
        /// null when the target is not a presenter item.
        /// </summary>
        static IMarkEx _destMarkEx = null;

        public static void HookDragDrop(IDragDrop dragdropcontrol, Control control, SelectionCreator selectionCreator, bool src, bool dst)
        {
            control.AllowDrop = dst;

            if (src)
            {
                // Per-hook closure state: allowstartdrag is decided at MouseDown, and isdragging
                // keeps a drag from starting on each move while it is true.
                var p0 = PointF.Empty;
                var isdragging = false;
                var allowstartdrag = false;

                // Only a hit on a GridView or TreeGridView row with an item counts. Any other
                // control, an empty spot, or an exception from GetCellAt gives false, so no drag
                // starts.
                Func<Control, PointF, bool> AllowStartDrag = (c, p) =>
                {
                    try
                    {
                        if (c is GridView gv)
                            return gv.GetCellAt(p).Item != null;

                        if (c is TreeGridView tgv)
                            return tgv.GetCellAt(p).Item != null;
                    }
                    catch (Exception)
                    {

                    }

                    return false;
                };

                control.MouseDown += (object sender, MouseEventArgs e) =>
                {
                    allowstartdrag = AllowStartDrag(sender as Control, e.Location);
                };

                control.MouseMove += (object sender, MouseEventArgs e) =>
                {
                    try
                    {
                        // A drag starts on a primary-button move after a press on a row. Any move
                        // that fails this test, including one made while isdragging is already
                        // true, takes the else branch and clears isdragging.
                        if ((e.Buttons == MouseButtons.Primary) && !isdragging && allowstartdrag)
                        {
                            var data = new DataObject();

                            // The payload is fixed text only; the dragged content comes from
                            // QvxApp.CommandManager.Selection inside GetDropAction.
                            data.Text = "Bookmarks Move Copy";

                            control.DoDragDrop(data, DragEffects.Move | DragEffects.Copy | DragEffects.Link);

                            e.Handled = true;
                            isdragging = true;
                        }
                        else
                        {
                            p0 = PointF.Empty;
                            isdragging = false;
                        }
                    }
                    catch (Exception)
                    {

                    }
                };
            }

            // These are shared by the DragOver and DragDrop handlers, so a drop acts on the action
            // and insertindex left by the last DragOver.
            var effects = DragEffects.None;
            var action = LanraVia.DragDrop.DropAction.Cancel;
            var insertindex = -1;

            Action<object, DragEventArgs> checkdragactions = (sender, e) =>
              {
                  var f = e.ControlObject;

                  // Holding Alt turns the default action from Move into Copy.
                  var copyDrag = e.Modifiers.HasFlag(Keys.Alt);

                  // File URIs become local paths, and other URIs become the original string plus a
                  // space and the host; xxx is null when the data carries no URIs.
                  var xxx = e.Data.Uris?.Select(u => u.IsFile ? FileSystem.GetFilePathFromUrl(u.OriginalString) : u.OriginalString + " " + u.Host).ToArray();

                  action = DragDropManager.GetDropAction(dragdropcontrol, xxx, copyDrag ? LanraVia.DragDrop.DropAction.Copy : LanraVia.DragDrop.DropAction.Move, f, out insertindex);



                  // Example: Copy and PasteAsNewMeasure both show the Copy cursor, the two filter
                  // actions show Link, and Cancel or any other value shows None.
                  switch (action)
                  {
                      case LanraVia.DragDrop.DropAction.Move: effects = DragEffects.Move; break;
                      case LanraVia.DragDrop.DropAction.Copy:
                      case LanraVia.DragDrop.DropAction.PasteAsNewMeasure:
                          effects = DragEffects.Copy; break;
                      case LanraVia.DragDrop.DropAction.PasteAndFilter:
                      case LanraVia.DragDrop.DropAction.PasteAsNewMeasureAndFilter: effects = DragEffects.Link; break;
                      default:
                          effects = DragEffects.None; break;
                  }


              };

            control.DragOver += (sender, e) =>
            {
                checkdragactions(sender, e);

                e.Effects = effects;


            };

            control.DragDrop += (sender, e) =>
            {
                if (action != LanraVia.DragDrop.DropAction.Cancel)
                    DragDropManager.ExecuteDrop(dragdropcontrol, action, insertindex);
            };


        }

        /// <summary>
        /// Fixes the insert position and destination mark from the platform drag info, stores the
        /// drag source in static fields, and returns the action the control allows, or Cancel.
        /// </summary>
        public static LanraVia.DragDrop.DropAction GetDropAction(IDragDrop dropdropcontrol, string[] filenames, DropAction defaultaction, object controlObject, out int insertindex)
        {
            insertindex = -1;

            if (controlObject is GridViewDragInfo gvdinfo)
            {

                // When insertion is not allowed, a grid drop targets no row (Index -1), while a
                // tree-grid drop is limited to landing on an item.
                if (dropdropcontrol.AllowInsert)
                    gvdinfo.RestrictToInsert();
                else
                    gvdinfo.Index = -1;

                insertindex = gvdinfo.InsertIndex;

                var m = (gvdinfo.Item as ListPresenterGridItem)?.Mark;

                _destMarkEx = m == null ? null : DbHelper.NewMarkEx(m, null, null, null);



            }
            else if (controlObject is TreeGridViewDragInfo tgvinfo)
            {
                if (dropdropcontrol.AllowInsert)
                    tgvinfo.RestrictToInsert();
                else
                    tgvinfo.RestrictToOver();

                insertindex = tgvinfo.InsertIndex;

                _destMarkEx = (tgvinfo.Item as ListPresenterTreeItem)?.MarkEx;
            }
            else
                _destMarkEx = null;


            var valid = LanraVia.DragDrop.DropAction.Cancel;

            // Files take precedence: when any names came in, the selection is cleared and only the
            // files are offered to the control.
            if (filenames?.Length > 0)
            {
                _dragFiles = filenames;
                _dragSelection = null;

                valid = dropdropcontrol.DropAllowFiles(_dragFiles, _destMarkEx);
            }
            else
            {
                // Without files the source is the current command selection; if that is null, the
                // result stays Cancel.
                _dragSelection = QvxApp.CommandManager.Selection;
                _dragFiles = null;

                if (_dragSelection != null)
                {
                    valid = dropdropcontrol.DropAllowSelection(_dragSelection, _destMarkEx, defaultaction);

                    // An allowed drop of a selection flagged IsBasicDatabaseMarkNew becomes
                    // PasteAsNewMeasure, whatever the control answered.
                    if (valid != DropAction.Cancel && _dragSelection.IsBasicDatabaseMarkNew)
                        valid = DropAction.PasteAsNewMeasure;
                }
            }

            return valid;
        }

        static Selection _dragSelection { get; set; }
        static string[] _dragFiles { get; set; }

        /// <summary>
        /// async void, so callers cannot await it. It reads the static fields set by the last
        /// GetDropAction, which leaves at most one of them non-null.
        /// </summary>
        public static async void ExecuteDrop(IDragDrop destinationcontrol, DropAction pasteaction, int insertindex = -1)
        {
            if (pasteaction == DropAction.Cancel)
                return;

            if (_dragSelection != null)
            {
                await destinationcontrol.DropSelection(_dragSelection, _destMarkEx, pasteaction, insertindex);
            }
            else if (_dragFiles != null)
            {
                await destinationcontrol.DropFiles(_dragFiles, _destMarkEx);
            }
        }

        /// <summary>
        /// Reads the FileName data as bytes from offset 76 up to the first zero byte, one character
        /// per byte, then removes a trailing ".lnk" in any case. Example: bytes for "a.lnk"
        /// followed by 0 give "a". Data shorter than 77 bytes gives "", and missing data gives
        /// null.
        /// </summary>
        private static string GetFnFromPath(DataObject d)
        {
            var f = d.GetData("FileName");


            if (f != null)
            {
                string s = "";
                for (int i = 76; i < f.Length; i++)
                {
                    if (f[i] == 0)
                        break;

                    s += (char)f[i];
                }

                if (s.EndsWith(".lnk", StringComparison.CurrentCultureIgnoreCase))
                    s = s.Substring(0, s.Length - 4);

                return s;
            }

            return null;


        }
    }
}
