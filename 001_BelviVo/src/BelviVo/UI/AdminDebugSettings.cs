/*
 * Builds a debug settings block made of a label, an option picker and a button. The option picker
 * switches QvxApp.ActualVersion or creates simulation accounts. The button keeps triggering the
 * route planning command. The chosen option is kept in a static field, so a later call to
 * AdminSettings preselects it again within the same process.
 */
using Eto.Forms;
using LanraVia;
using BelviVo.Gps;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BelviVo.UI
{
    public class AdminDebugSettings
    {
        public AdminDebugSettings()
        {
        }

        /// <summary>
        /// Because this is static, it outlives each layout that AdminSettings builds. Null or empty
        /// means no choice has been made yet, and the picker then falls back to the first entry.
        /// </summary>
        private static string _lastChoice;   // remember last picked option

        public TableLayout AdminSettings()
        {
            var et3 = new Eto.Forms.Button() { Text = "Start loop" };
            // Each click starts an endless loop. The button text becomes "Start loop0", then
            // "Start loop1" and so on, the planning command's button is clicked, and the loop
            // pauses for about one second. The sleep runs on a pool thread, so the UI stays
            // responsive between rounds.
            et3.Click += async (s, e) =>
            {
                int i = 0;
                void setText() { et3.Text = "Start loop" + i++; }
                while (true)
                {
                    setText();
                    BelviVo.Planning.TourPlanning.PlanNewRouteCommand.Button.PerformClick();
                    await Task.Run(() => { Thread.Sleep(1000); });
                }
            };
            var values = new List<string>();
            values.Add(@"Account Test");
            values.Add(@"Router multi Simulation");
            values.Add(@"driver full except cyclist and claire");
            values.Add(@"driver full except cyclist ");
            values.Add(@"Cyclist");
            values.Add(@"Group Only");
            if (string.IsNullOrEmpty(_lastChoice))
            { _lastChoice = values[0]; }
            var opt = new OptionPicker<string>("Try options!");
            // The handler matches the picked string against the list by value. The first entry
            // creates simulation accounts and the second sets the simulation route version. Each
            // of the last four builds a version object, gives it clsUtilities.GetWinUIVersion()
            // and makes it QvxApp.ActualVersion. Any other string is only remembered.
            opt.Values = values; opt.SelectValue(_lastChoice); opt.OnNewValue += (s) =>
            {
                _lastChoice = s;
                if (s == values[0]) { QvxApp.AccountManager.CreateSimulationAccounts(); return; }
                if (s == values[1]) { QvxApp.ActualVersion = IVersionR4.SetRoute_4InSimulation(); return; }
                if (s == values[2]) { var v = new IVersionClaire(); v.SetVersion(clsUtilities.GetWinUIVersion()); QvxApp.ActualVersion = v; return; }
                if (s == values[3]) { var v = new IVersionDriver(); v.SetVersion(clsUtilities.GetWinUIVersion()); QvxApp.ActualVersion = v; return; }
                if (s == values[4]) { var v = new IVersionCyclist(); v.SetVersion(clsUtilities.GetWinUIVersion()); QvxApp.ActualVersion = v; return; }
                if (s == values[5]) { var v = new IVersionGroup(); v.SetVersion(clsUtilities.GetWinUIVersion()); QvxApp.ActualVersion = v; return; }
            };
            return StandardLayouts.StdLayoutVLRStd(StandardLayouts.Label(Helper._RequireRestart), opt, et3);
        }
    }
}
