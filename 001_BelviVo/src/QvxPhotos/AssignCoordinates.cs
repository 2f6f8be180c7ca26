/*
 * Shows a small window that places the selected photos on a loaded GPS track by time. It first
 * checks three conditions: the active map has a track with more than three points, the selection
 * holds a photo with a valid coordinate, and more than one item is selected. Each failed check
 * adds an error text to the description and turns off the assignment part. When all checks pass,
 * it picks the track that `ClosestPointTime` reports as nearest to the reference photo and uses
 * that value as the starting offset. It then repositions every other selected photo once at once,
 * and again each time the offset stepper changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Eto.Forms;
using Eto.Drawing;
using LanraVia;
using LanraVia.Db;
using static LanraVia.Db.EnumsConsts;
using LanraVia.Geo;
using LanraVia.Localization;
using BelviVo;
using BelviVo.Database;
using BelviVo.Settings;
using BelviVo.UI;
using BelviVo.UI.Maps;

namespace QvxPhotos
{
    public class AssignCoordinates
    {
        public async static Task ShowDialog(Selection selection)
        {

            LabelNumericStepper offsetpicker;
            LanraVia.Db.Selection selection0 = selection;
            {
                // Tracks with three or fewer points are left out; the list is null when there is
                // no active map instance.
                var foundtrackelement=(QvxApp.MapsManager.ActiveInstance?.GetLoadedMarks(eDatatypes.Track).Where(t=>t.Track.CountPoints>3).ToList());



                IMarkEx photowithcoordinate = selection.Find(p => Coordinate.IsCoordinateOk(p.Mark.Coordinate()));

                Label description = new Label{Text=AppResources.PhotoAssign1};
                offsetpicker = new LabelNumericStepper(AppResources.TimeDifference, 0, -10000000, 10000000, 10,0);
                bool allok = true;

                // A null track list (no active map) counts as having no tracks.
                if (foundtrackelement == null || foundtrackelement.Count == 0)
                {
                    // no tracks
                    allok = false;
                    description.Text = description.Text + L.blk0 + AppResources.PhotoAssignErr1;
                }
                if (photowithcoordinate == null)
                {
                    // no photos with coordinates
                    allok = false;
                    description.Text = description.Text + L.blk0 + AppResources.PhotoAssignErr2;
                }
                // One selected item can't be both the reference photo and a photo to move, so at
                // least two are needed.
                if (selection.Count <= 1)
                {
                    allok = false;
                    description.Text = description.Text + L.blk0 + AppResources.PhotoAssignErr3;
                }

                if (allok)
                {
                    // It is assigned by the track loop below, which runs before the first call of
                    // the closure.
                    IMarkEx phototrack = null;
                    QvxApp.MapsManager.Active.ShowInMap(selection ,MapSettings.ShowInMapParameters.JustAddToMapCurrent);
              

                    System.Action findlocationaction = async () =>
                    {
                        // The offset is read again on every run; it is passed as +offset to the
                        // closest-point search and as -offset to the interpolation.
                        int offset = (int)offsetpicker.Value;
                        var sel2 = new Selection((from s in selection0 where s!=photowithcoordinate select s).ToList());
                        foreach (var selected in sel2)
                        {
                            IMarkPoint photolml = selected.Mark as IMarkPoint;
                            var closestpoint = phototrack.Track.ClosestPointTime(photolml, offset, out var dist);
                            phototrack.Track.InterpolateTime(photolml , closestpoint ,-offset);
                            await HelperPhotos.GetAddress(selected.Mark as Photo);
                        }
                        // All moved photos are saved together after the loop, and then one change
                        // notification for coordinates is sent for the whole set.
                        sel2.Save(true);
                        await QvxApp.CommandManager.UpdateAfterChange(sel2, null, WhatsChanging.Coordinates);
                    };


                    // With Int32.MaxValue as the start, any reported distance below it replaces
                    // the current candidate. The track with the smallest value wins.
                    int smallestdist = Int32.MaxValue;
                    foreach (var track in foundtrackelement)
                    {
                        int dist;
                        track.Track.ClosestPointTime(photowithcoordinate.Mark as IMarkPoint,0, out dist);
                        if (dist < smallestdist)
                        {
                            smallestdist = dist;
                            phototrack = track;
                        }

                    }
                    offsetpicker.Value = smallestdist;
                    // The photos are placed at the start offset at once, then at each offset set.
                    offsetpicker.OnNewValue += (v) => findlocationaction();
                    findlocationaction();
                 }

                var dialogcontent = StandardLayouts.StdLayoutVLRStd( description, offsetpicker);
                // The window opens without blocking, whether or not the checks passed, so error
                // texts in the description are shown too.
                new BelviVo.UI.Controls.FormEx(AppResources.PhotoAssign2, L.blk1, dialogcontent, AppResources.TextClose, null, true) { Minimizable = false,ShowInTaskbar = false, Size = new Eto.Drawing.Size(300, 300) }.Show();
            }
        }
    }
}
