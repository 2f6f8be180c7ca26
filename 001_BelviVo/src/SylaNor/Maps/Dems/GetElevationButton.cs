/*
 * A horizontal strip that fetches terrain elevations for a selection and picks the elevation
 * source. The main button only raises OnGetElevationsClicked; the lookup itself happens in
 * Elevate, which disables both buttons, runs the query on a background task and reports status or
 * the exception message in the shared progress control. The options button opens a popup of local
 * DEMs, a Google elevation entry and a rescan command that also reports into that control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Eto.Forms;

using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;

using LanraVia.Dems;
using LanraVia.Localization;

using BelviVo.UI;
using BelviVo.UI.Icons;

namespace SylaNor.Maps.Dems
{
   public class GetElevationButton : StackLayout
   {
      public event EventHandler OnGetElevationsClicked;

      ReportProgressControl _progress;
      Button _button;
      Button _options;

      public GetElevationButton()
      {
         _progress = new ReportProgressControl(false,false,false);
         _button = new Button() { Text = AppResources.GetElevetion };
         _button.Click += OnBtnGetElevationClicked;

         _options = new Button() { Image = IconFactory.GetWindowIcon("AltitudeSymbol.png", EtoHelper.ButtonImageSize),Size = EtoHelper.ButtomImageSize };
         _options.Click += OnElevationModesClicked;

         WikiHelpButton help = new WikiHelpButton(cStr.cStr.cWikiHelpButton96);

         Padding = 0;
         Spacing = 6;
         Orientation = Orientation.Horizontal;
         Items.Add(new StackLayoutItem(_button,VerticalAlignment.Center,false));
         Items.Add(new StackLayoutItem(_options, VerticalAlignment.Center, false));
         Items.Add(new StackLayoutItem(help, VerticalAlignment.Center, false));
         // Only the progress control stretches, so it takes up whatever width the three buttons
         // leave.
         Items.Add(new StackLayoutItem(_progress, VerticalAlignment.Center, true));

      }

      public async Task<bool> Elevate(Selection selection)
      {
         _button.Enabled = false;
         _options.Enabled = false;
         bool result = false;
         // The catch sits inside the task, so the await below never throws and the buttons are
         // always re-enabled.
         Task task = Task.Run(async () =>
         {
            try
            {
               _progress.ReportProgress("", eReportStatus.Started,0);

               if (selection.IsIMarkPoints == true)
               {
                  // Coordinates are taken in selection order, because the loop below maps loc[i]
                  // back to selection[i] and relies on GetElevations having set their Altitude.
                  Coordinate[] loc = selection.Select(m => (m.Mark as IMarkPoint).Coordinate).ToArray();

                  result = await DemTools.GetElevations(loc);

                  for (int i = 0; i < loc.Length; i++)
                  {
                     (selection[i].Mark as IMarkPoint).Alt = loc[i].Altitude;
                  }

               }
               else if (selection.IsTracks == true || selection.IsRoutes == true)
               {
                  foreach (var track in selection)
                  {
                     // Result is overwritten on each pass, so it holds only the last track's
                     // outcome.
                     result = await DemTools.GetElevations(track.Track);
                  }
               }

               // On success, DemTools.LastError() becomes the finish message.
               _progress.ReportProgress(DemTools.LastError(), eReportStatus.Finished, 0);

            }
            catch (Exception ex)
            {
               _progress.ReportProgress(ex.Message, eReportStatus.FinishedWithErrors, 0);
            }
         });

         await task;

         _button.Enabled = true;
         _options.Enabled = true;
         return result;
      }

      void OnElevationModesClicked(object sender, EventArgs args)
      {
         List<MenuItem> items = new List<MenuItem>();
         if (DemTools.LocalDems != null)
         {
            foreach (var dem in DemTools.LocalDems)
            {
               // The check mark shows which DEM was active when the menu was built; choosing an
               // entry makes that DEM active.
               var itm = new PopupMenuCheckCommand(async (e, s) => { DemTools.SetActive(dem); }) { Text = dem.Name, Checked = dem.Active };
               items.Add(itm);
            }
            items.Add(new SeparatorMenuItem());
         }

         // A null active DEM selects Google elevation, so this entry is checked only when no local
         // DEM is active.
         var m1 = new PopupMenuCheckCommand(
            async (e, s) => {  DemTools.SetActive(null); }) 
            { Text = AppResources.UseGoogleElevation, Checked = DemTools.ActiveDem == null};


         items.Add(m1);

         var itmUpdate = new PopupMenuCommandEx(OnScanLocalDems) { Text = AppResources.ScanDems };
         items.Add(new SeparatorMenuItem());

         items.Add(itmUpdate);
         ContextMenuEx menu = new ContextMenuEx();
         menu.Items.AddRange(items);
         menu.Show();
      }
     async void OnScanLocalDems(object sender, EventArgs e)
      {
         await DemManager.LoadDemsIntoZip(_progress.ReportProgress);
      }

      void OnBtnGetElevationClicked(object sender, EventArgs e)
      {
         // Handlers receive _button as sender and empty event args.
         OnGetElevationsClicked?.Invoke(_button, EventArgs.Empty);
      }
   }
}
