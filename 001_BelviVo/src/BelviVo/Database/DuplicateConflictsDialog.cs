/*
 * Asks the user how to resolve a duplicate-name conflict for a selection's first marked item, in a
 * modal dialog built on the UI thread. Ask shows the dialog and returns the shared Solution only
 * when the dialog's confirm callback ran, otherwise null. create_controls binds the Solution's
 * action, NewName and CreateNew settings to controls.
 */
using Eto.Drawing;
using Eto.Forms;
using Newtonsoft.Json;
using QvLoc.Resources;
using LanraVia.Db;
using static LanraVia.Db.DuplicateConflicts;
using BelviVo.Settings.Controls;
using BelviVo.UI;
using System;
using System.Collections.Generic;
using Resources = QvLoc.Resources.Resources7;

namespace BelviVo.Database
{

    public class DuplicateConflictsDialog
    {
        /// <summary>
        /// One instance is shared by every call, so the chosen action and CreateNew carry over
        /// between dialogs, and each confirmed call returns this same object.
        /// </summary>
        static Solution _solution = new Solution();
        public static Solution Ask(string query,Selection selection)
        {
            bool ok = false;

            // Invoke runs the body on the UI thread and waits, so ok is settled before the check
            // below reads it.
            Application.Instance.Invoke(() =>
            {
                var c = create_controls(_solution, selection.MarkFirstItem);
                var d = new DialogEx(
                    Resources.r0457,
                    Resources.r0474,
                    c, "refsolution",() =>
                    {
                        ok = true;
                    }
                    , true, true);

              

                d.HideKeepOpen();
                d.ShowModal();

            });

            // ok is set only by the callback handed to DialogEx, so null means no answer was
            // confirmed.
            if (ok) return _solution;
            return null;
        }

        static Control create_controls(Solution solution,IMark mark)
        {
            // Overwritten on each call: a mark named Pad1 gives Pad1_.
            solution.NewName = mark.Name + "_";

            var newnametextbox = new NumericSettingControl<string>(QvLoc.Resources.Resources7.r1335, solution, "NewName", 0, 0, 250,false) { Enabled = solution.Action == eAction.eActionRename };

            // The initializer above sets the enable state only once, so this handler updates it
            // whenever the action changes, leaving the name box usable only for rename.
            Action<object, object> onchanged = (s, v) =>
             {
                 newnametextbox.Enabled = solution.Action == eAction.eActionRename;
             };

            var c = StandardLayouts.StdLayoutVLRStd(
                
                new Label() { Text= Resources.r0468 },
                new Label() { Text = mark.Name },
                
               new EnumSettingGroupboxControl<eAction>("", solution, QvLoc.Resources.Resources7.r0472, new List<eAction>()
               {
               eAction.eActionAsk,
               eAction.eActionAdd,
               eAction.eActionUpdate,
               eAction.eActionRename
               },new List<string>()
               {
                Resources.r0459,
                Resources.r0460,
                Resources.r0306,
                Resources.r0471
               },null,Orientation.Vertical, onchanged),
                newnametextbox,
                new BoolSettingControl(QvLoc.Resources.Resources7.r1619,solution,"CreateNew")
                
               
              );

            return c;
        }
    }
}
