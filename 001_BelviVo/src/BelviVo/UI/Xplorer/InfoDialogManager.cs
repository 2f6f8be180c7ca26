/*
 * Keeps a list of open DetailsControl instances and routes selection, change, delete and units
 * updates to them. ShowInfo first looks for a registered control whose selection overlaps the
 * requested one and brings its window forward. If there is none, it builds a DetailsControl, or an
 * ActiveRouteDetailsControl for the active navigation route, registers it and wraps it in a
 * FormEx. ShowRouteInfo does the same inside a DialogEx that the caller shows. Both Closing
 * handlers ask the control about unsaved changes and remove it from the list only when the close
 * goes through.
 */
using Eto.Forms;
using LanraVia.Db;
using BelviVo.Planning;
using BelviVo.UI.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace BelviVo.UI.Xplorer
{
    public class InfoDialogManager : kG.ISelectionUpdater
    {
        /// <summary>
        /// Shared registry read by GetInfo, ShowInfo and the Update methods. Entries are added when
        /// a control is created and removed in this class only by the Closing handlers.
        /// </summary>
        List<DetailsControl> _allDetailInfos;
        public DetailsControl GetInfo(IMarkEx m)
        {
            // Returns the first registered control whose selection overlaps a single-mark
            // selection built from m, or null when none does.
            return _allDetailInfos.Find(d => d._selection.Intersects(new Selection(m)));
        }

        public void TriggerRefresh(IMarkEx m)
        {
            var i = GetInfo(m);
            if (i != null)
                Application.Instance.Invoke(() => { i.getChanges(out var dc); });
        }

        public DetailsControl NewInfo(IMarkEx m, Action<Selection> selectionChangedAction = null, string previewfilename = null, Type activateTab = null, Action cancelledstilldirtyaction = null, Action formclosedaction = null)
        {
            var sel = new Selection(m);
            return ShowInfo(sel, selectionChangedAction, previewfilename, activateTab, cancelledstilldirtyaction, formclosedaction);
        }

        public void CloseMarkInfos(IMarkEx m)
        {
            var px = GetInfo(m);
            if (px != null)
            {
                // If the control's parent is not a FormEx, f is null and nothing is closed.
                var f = px.Parent as BelviVo.UI.Controls.FormEx;
                f?.Close();
            }
        }

        public DetailsControl NewInfoPanel(string previewfilename)
        {
            // previewfilename is not passed on, and no Closing handler is attached, so nothing in
            // this class removes this control from the list.
            var dc = new DetailsControl(null, null, null);
            _allDetailInfos.Add(dc);
            return dc;
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        public DetailsControl ShowInfo(Selection selection, Action<Selection> selectionChangedAction = null, string previewfilename = null, Type activateTab = null, Action cancelledstilldirtyaction = null, Action formclosedaction = null, DetailsControl parentdetail = null)
        {
            BelviVo.UI.Controls.FormEx form = null;

            // Reuse check: an open control for overlapping marks gets its window shown again
            // instead of opening a second one.
            var details = _allDetailInfos.Find(d => d._selection.Intersects(selection));
            // A matching control whose parent is not a FormEx, such as a panel from NewInfoPanel,
            // leaves form null, so a new window and a second overlapping entry are created.
            if (details != null) form = details.Parent as BelviVo.UI.Controls.FormEx;

            if (form == null)
            {
                details = selection.IsActiveNavi ? new ActiveRouteDetailsControl(selectionChangedAction, previewfilename) : new DetailsControl(null, selectionChangedAction, previewfilename);
                details.ParentDetailsControl = parentdetail;

                details.ShowDetails(selection, activateTab);
                details.Padding = 0;

                _allDetailInfos.Add(details);

                // Title: the active navigation route uses NaviStartDest, a new mark uses
                // SaveAsNewString, and anything else uses Properties, a tab, and one datatype name
                // or several depending on IsSingle.
                form = new BelviVo.UI.Controls.FormEx(
                    selection.IsActiveNavi ? LanraVia.Localization.AppResources.NaviStartDest :
                    (selection.IsNewMark ? DbHelper.SaveAsNewString(selection) : LanraVia.Localization.AppResources.Properties + "	" + (selection.IsSingle ? DbHelper.DatatypeToString(selection.Datatype) : DbHelper.DatatypesToString(selection.Datatype))), details, true, true);
                form.Size = new Eto.Drawing.Size(500, 500);

                form.Closing += async (s, e) =>
                {
                    var cancelled = await details.CheckDirtySavedCancel();
                    if (cancelled)
                        e.Cancel = true;
                    else
                    {
                        // Cancel runs before removal, and removal means later Update calls no
                        // longer reach the closed control.
                        details.Cancel();
                        _allDetailInfos.Remove(details);
                    }

                    // cancelledstilldirtyaction runs whenever the selection is still dirty,
                    // whether or not the close was cancelled; formclosedaction runs only when it
                    // was not.
                    if (selection.Dirty)
                        cancelledstilldirtyaction?.Invoke();
                    if (!cancelled)
                        formclosedaction?.Invoke();
                };
            }
            // Runs for both new and reused forms, so an existing window is brought forward and
            // focused.
            form.Show();

            form.Focus();

            return details;
        }

        /// <summary>
        /// The details of a route in a dialog that the caller shows, modal or not; the active
        /// navigation route gets its own page set. Closing asks for unsaved changes like a
        /// window from ShowInfo.
        /// </summary>
        public DialogEx ShowRouteInfo(IMarkEx m, Action<Selection> selectionChangedAction, string title, Type activateTab, DetailsControl parentdetail)
        {
            var selection = new Selection(m);
            // title takes the place that ShowInfo gives to previewfilename.
            var details = selection.IsActiveNavi ? new ActiveRouteDetailsControl(selectionChangedAction, title) : new DetailsControl(null, selectionChangedAction, title);
            details.ParentDetailsControl = parentdetail;
            details.ShowDetails(selection, activateTab);
            details.Padding = 0;
            _allDetailInfos.Add(details);

            // The title always uses the single-datatype name, with none of ShowInfo's active-route
            // or new-mark variants.
            var dialog = new DialogEx(LanraVia.Localization.AppResources.Properties + "\t" + DbHelper.DatatypeToString(selection.Datatype), null, details);
            // Unlike ShowInfo, no caller callbacks run on close.
            dialog.Closing += async (s, e) =>
            {
                if (await details.CheckDirtySavedCancel())
                    e.Cancel = true;
                else
                {
                    details.Cancel();
                    _allDetailInfos.Remove(details);
                }
            };
            return dialog;
        }

        public async Task UpdateAfterChange(Selection selection, Control control, WhatsChanging sections)
        {
            // The control that made the change is skipped. Overlapping controls take the new
            // selection object but keep their own Dirty flag, which is copied onto it first; the
            // others get UpdateSelection.
            foreach (var d in _allDetailInfos)
                if (d != control)
                {
                    if (d._selection.Intersects(selection))
                    {
                        selection.Dirty = d._selection.Dirty;
                        d._selection = selection;
                        d.RefreshSelection();
                    }
                    else
                        d.UpdateSelection(selection);
                }
        }
        public async Task UpdateAfterDelete(Selection selection)
        {
            // Only the first overlapping control is handled.
            foreach (var d in _allDetailInfos)
                if (d._selection.Intersects(selection))
                {
                    var f = d.Parent as Form;
                    if (f != null)
                        f.Close();
                    else
                        TourPlanning.CloseIfActive(selection.MarkExFirstItem);
                    // Stopping here keeps the loop from going on over a list that the form's
                    // Closing handler may shrink.
                    break;
                }
        }
        public async Task UpdateAfterNew(Selection selection, bool force)
        {
        }
        /// <summary>
        /// Every registered control refreshes, so values shown in units are redrawn.
        /// </summary>
        public async Task UpdateAfterUnitsChange()
        {
            foreach (var d in _allDetailInfos)
            {
                d.RefreshSelection();
            }
        }


        public InfoDialogManager()
        {
            _allDetailInfos = new List<DetailsControl>();
        }

    }
}
