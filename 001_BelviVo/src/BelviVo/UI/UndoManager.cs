/*
 * Keeps a bounded list of undo points for map and database selections, along with the toolbar
 * command that triggers undo. Before a change, AddHistory records a PreviousState whose snapshot
 * and UndoAction depend on the kind of change. Undo takes the newest entry and applies that
 * action: it deletes, restores, or saves the snapshot. It then notifies QvxApp.CommandManager,
 * runs the optional callback, and drops the entry. The command's Enabled flag follows whether any
 * entries remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Db;
using Eto.Drawing;
using Eto.Forms;
using BelviVo.UI.Icons;
using BelviVo.UI.Dialogs;

namespace BelviVo.UI
{
    public partial class UndoManager
    {
        public UndoManager(int maxItems = 5)
        {            
            // This argument replaces the field initializer value, so the default limit here is 5.
            _maxItems = maxItems;
            _prev = new List<PreviousState>();
            
            CreateCommands();
        }

        public void AddHistory(IMarkEx item, WhatsChanging whatsChanging, Action<Selection> afterAction = null)
        {
            AddHistory(new Selection(item), whatsChanging, afterAction);
        }

        /// <summary>
        /// Each member names what undo does, not what the original change did.
        /// </summary>
        private enum UndoAction
        {
            Delete,
            RestoreInfo,
            RestoreGeometry,
            SaveAsNew,
            SaveAsNewAndShowInMap,
            UnmarkDelete,
        }

        private partial class PreviousState
        {
            public PreviousState(UndoAction undoaction, WhatsChanging whatschanging, Action<Selection> afterundoaction)
            {
                UndoAction = undoaction;
                WhatsChanging = whatschanging;
                AfterUndoAction = afterundoaction;
                Selection = new Selection();
            }

            public Selection Selection { get; set; }
            public UndoAction UndoAction{ get; set; }
            public WhatsChanging WhatsChanging { get; set; }
            public Action<Selection> AfterUndoAction { get; set; }

            public string Name { get { return this.WhatsChanging.ToString() + "=>" + this.Selection.ToString(); } }


        }

        private List<PreviousState> _prev;
        private int _maxItems = 25;
        /// <summary>
        /// Created in CreateCommands; Undo is its click handler.
        /// </summary>
        public StatusButtonEx UndoCommand;

        public bool CanUndo { get { return _prev.Count > 0; } }

        /// <summary>
        /// This is an async void event handler. If any step throws, the empty catch ignores it, so
        /// the entry stays in _prev and the button stays disabled.
        /// </summary>
        private async void Undo(object sender, EventArgs args)
        {
            try
            {
                // The newest entry is undone first, so the list works as a stack.
                var pt = _prev.LastOrDefault();
                this.UndoCommand.Enabled = false;
                var sel = pt.Selection;

                switch (pt.UndoAction)
                {

                    // Undoing an Add deletes the stored selection completely.
                    case UndoAction.Delete:
                        sel.Delete(DeleteMode.Complete);
                        await QvxApp.CommandManager.UpdateAfterDelete(sel);
                        break;
                    case UndoAction.UnmarkDelete:
                        sel.Restore();
                        await QvxApp.CommandManager.UpdateAfterNew(sel, false);
                        break;

                    case UndoAction.SaveAsNew:
                    case UndoAction.SaveAsNewAndShowInMap:
                        // Ids are reset to 0 before the pre-change clones are saved, and the
                        // result is then reported as new marks.
                        sel.ForEach(m => m.Mark.Id = 0);
                        await sel.Save(true);
                        await QvxApp.CommandManager.UpdateAfterNew(sel, false);

                        // Only a JoinLine undo puts the restored marks back on the current map.
                        if (pt.UndoAction == UndoAction.SaveAsNewAndShowInMap)
                        {
                            QvxApp.MapsManager.Active.ShowInMap(sel, Settings.MapSettings.ShowInMapParameters.JustAddToMapCurrent);
                        }

                        break;

                    case UndoAction.RestoreGeometry:
                        // The database save is skipped when the mark counts as new; the change
                        // notification still runs.
                        if (!sel.IsBasicDatabaseMarkNew)
                        {
                            await sel.Save(true);
                        }
                        await QvxApp.CommandManager.UpdateAfterChange(sel, null, WhatsChanging.GeometryEdit);
                        break;

                    case UndoAction.RestoreInfo:
                        await sel.Save(false);
                        await QvxApp.CommandManager.UpdateAfterChange(sel, null, WhatsChanging.Info);
                        break;

                }

                // The callback runs before the entry is removed, so a throw here also leaves the
                // entry in place.
                pt.AfterUndoAction?.Invoke(sel);
                this._prev.Remove(pt);
                this.UndoCommand.Enabled = CanUndo;
            }
            catch { }
        }

        private bool UpdateCommandState()
        {            
            // The assignment yields the new Enabled value, which is then returned.
            return this.UndoCommand.Enabled = CanUndo;

        }

        private void CreateCommands()
        {
            this.UndoCommand = new StatusButtonEx(Undo)
            {
                Text = LanraVia.Localization.AppResources.Undo,
                Shortcut = CommandManager.ControlKey | Keys.Z,
                Image = IconFactory.GetToolbarIcon("Undo24", 0, 2),
                ToolbarGroup = "edit",
                Enabled = false,
                Allowed = kG.Feature.WriteableDbs,
            };
        }

        /// <summary>
        /// Callers must invoke this before the change is applied, because the snapshots read the
        /// current state.
        /// </summary>
        public void AddHistory(Selection sel, WhatsChanging whatsChanging, Action<Selection> afterAction = null)
        {
            // Databases, folders, connections and new marks get no undo entry and are not flagged.
            if (sel.IsDbs || sel.IsFolders || sel.IsConnection || sel.IsNewMark)
            {
                return;
            }

            // This is set for every remaining selection, even when whatsChanging matches no branch
            // below and nothing is recorded.
            sel.HasUndoPoint = true;

            if (whatsChanging == WhatsChanging.Info)
            {
                // For Info changes the snapshot comes from the stored database values, and undo
                // saves them back without geometry.
                var pt = new PreviousState(UndoAction.RestoreInfo, whatsChanging, afterAction);
                foreach (var row in sel)
                {
                    pt.Selection.Add(row.FullCloneFromDb());
                }

                _prev.Add(pt);

            }
            else if (whatsChanging == WhatsChanging.Add)
            {
                var pt = new PreviousState(UndoAction.Delete, whatsChanging, afterAction);
                // The live selection is kept instead of a clone, since undo only has to delete it.
                pt.Selection = sel;

                _prev.Add(pt);
            }
            else if (whatsChanging == WhatsChanging.Geometry || whatsChanging == WhatsChanging.JoinLine)
            {
                // Geometry maps to SaveAsNew and JoinLine to SaveAsNewAndShowInMap.
                var pt = new PreviousState(whatsChanging == WhatsChanging.Geometry ? UndoAction.SaveAsNew : UndoAction.SaveAsNewAndShowInMap, whatsChanging, afterAction);
                foreach (var row in sel)
                {
                    pt.Selection.Add(row.FullClone());
                }

                _prev.Add(pt);

            }
            else if (whatsChanging == WhatsChanging.MarkDelete)
            {
                var pt = new PreviousState(UndoAction.UnmarkDelete, whatsChanging, afterAction);
                foreach (var row in sel)
                {
                    pt.Selection.Add(row.FullClone());
                }

                _prev.Add(pt);

            }
            else if (whatsChanging == WhatsChanging.GeometryEdit)
            {
                var pt = new PreviousState(UndoAction.RestoreGeometry, whatsChanging, afterAction);
                foreach (var row in sel)
                {
                    // Point data is cloned too, so a geometry edit can be restored.
                    pt.Selection.Add(row.FullCloneWithPoints());
                }

                _prev.Add(pt);
            }

            // The oldest entries are trimmed; with a limit of 5, adding a sixth removes index 0.
            while (_prev.Count > _maxItems)
            {
                _prev.RemoveAt(0);
            }

            // The command state is updated through the application's UI-thread dispatcher.
            Eto.Forms.Application.Instance.Invoke(UpdateCommandState);
        }


    }
}
