/*
 * Provides two status-bar buttons. One opens the online manual and is also bound to F1. The other
 * starts a problem report, which after a yes/no prompt opens a mail draft whose body carries
 * assembly, application and account details.
 */
using Eto;
using Eto.Forms;
using System;
using SimpleAuth;
using LanraVia;
using QvLoc.Resources;
using LanraVia.Diagnose;
using LanraVia.Localization;
using BelviVo.UI;

namespace BelviVo
{
    internal static class Support
    {
        internal static StatusButtonEx SupoortCommand { get; } =
          new StatusButtonEx((s, e) => ReportProblem()) { Text = AppResources.ReportProblem + AppResources.More };

        internal static StatusButtonEx WikiCommand { get; } =
          new StatusButtonEx((s, e) => Helper.OpenApp(@"https://docs.example/en/XPlorer/Manual/"))
          {
              Text = AppResources.OnlineManual + " / " + AppResources.OnlineManualPdf + AppResources.More,
              Shortcut = Keys.F1
          };

        private static void ReportProblem()
        {
            // Without a GUI nothing happens, because the report begins with a dialog.
            if (!XC.HasGui)
                return;

            if (Helper.AskYesNo(AppResources.SupportEmailHint, null, MessageBoxDefaultButton.Yes))
            {
                // The body starts with a line for the user's description and two blank lines,
                // followed by assembly info, about info and the account summary, each separated by
                // blank lines.
                var body = "Write your problem here: " +
                AppResources.SupportEmailPleaseAddHere + "." + Environment.NewLine +
                Environment.NewLine +
                Environment.NewLine +
                "AboutInfo: " + Environment.NewLine +
                HelperAssemblies.AllAssemblyInfos + Environment.NewLine +
                Environment.NewLine +
                QvxApp.AboutInfo + Environment.NewLine +
                Environment.NewLine +
                  QvxApp.AccountManager.GetAccountSummary()
                  ;
                // The fixed support recipient, subject and body are handed to Helper.mailto.
                Helper.mailto("support@helpdesk.example", "Support Problem QV-XPlorer", body);
            }
        }
    }
}
