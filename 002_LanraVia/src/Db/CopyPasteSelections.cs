/*
 * Decides whether and how a selection of marks, categories, files or points can be pasted onto a
 * single destination, and then carries out the paste. Init stores a source selection and an action
 * in static fields shared by the whole process; the one-argument CanPaste reads them and Clear
 * empties the selection. CanPaste(source, dest, action) maps the pair of selections to None, Link,
 * Copy or Move without changing any data. Paste moves the work onto a thread-pool task, wraps it
 * in a database transaction when it can, and hands it to DoPaste. DoPaste branches on the kind of
 * destination and may call itself for the contents of a category.
 */
using LanraVia.Files;
using LanraVia.Localization;
using SQLite;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace LanraVia.Db
{
    public class CopyPasteSelections
    {
        /// <summary>
        /// Set by Init and read by the one-argument CanPaste. Because it is static, only one
        /// pending source exists for the whole process.
        /// </summary>
        public static Selection SourceSelection = Selection.Empty;
        public static DragDrop.DropAction PasteAction;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init(Selection source_selection, DragDrop.DropAction pasteaction)
        {
            PasteAction = pasteaction;
            SourceSelection = source_selection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CanPaste(Selection dest_selection)
        {
            // Checks the destination against the stored source and action. Link, Copy and Move all
            // count as pasteable.
            return CanPaste(SourceSelection, dest_selection, PasteAction) != DragDrop.DropAction.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DragDrop.DropAction CanPaste(Selection source_selection, Selection dest_selection, DragDrop.DropAction requestedaction)
        {
            // Guard order: an empty source, a read-only destination, unsupported source kinds
            // (folders, cloud/FTP, QVMA), and a destination of more or fewer than one item are
            // each rejected before any duplicate check runs.
            if (source_selection.IsEmpty)
            {
                return DragDrop.DropAction.None;
            }

            if(!dest_selection.IsWritable)
            {
                return DragDrop.DropAction.None;
            }

            if (source_selection.Datatype == EnumsConsts.eDatatypes.Folder || source_selection.IsCloudOrFtp || source_selection.IsQVMA)
            {
                return DragDrop.DropAction.None;
            }

            if (dest_selection.Count != 1)
            {
                return DragDrop.DropAction.None;
            }

            bool ok = false;
            // Computed once here. The route and track branches use it directly; every other branch
            // reaches it through the duplicate check near the end.
            bool duplicate = CheckDuplicate(source_selection, dest_selection);

            if (dest_selection.IsSingleFolder)
            {
                // && binds tighter than ||, so a GpsDevice source needs a non-null DestViewmodel.
                // Database sources, and files whose content matches the Database type, pass with
                // no further condition.
                ok = source_selection.Datatype == EnumsConsts.eDatatypes.Database || source_selection.Datatype == EnumsConsts.eDatatypes.GpsDevice && source_selection.DestViewmodel != null || Filetypes.MatchContent(source_selection.Filenames, new List<EnumsConsts.eDatatypes> { EnumsConsts.eDatatypes.Database });
            }
            else if (dest_selection.IsCloudOrFtp || dest_selection.IsQVMA)
            {
                // Upload is offered only for sources that are not themselves cloud, FTP or plain
                // files, and only when the first destination item's provider accepts the
                // selection. The action is then forced to Copy.
                if (!source_selection.IsCloudOrFtpOrFile)
                {
                    ok = dest_selection.MarkExFirstItem.ExternalDataProvider().CanUpload(source_selection);

                    if (ok)
                    {
                        requestedaction = DragDrop.DropAction.Copy;
                    }
                }
            }
            else if (dest_selection.IsSingleDatabase)
            {
                // A database accepts only categories, and only when it has a suitable viewmodel.
                ok = source_selection.Datatype == EnumsConsts.eDatatypes.Categorie && dest_selection.HasProperViewmodel;
            }
            else if (dest_selection.IsSingleCategorie)
            {
                // Cloud files are judged by their content against the category's type. Otherwise,
                // waypoint categories also take POIs and route waypoints, photo categories take
                // waypoints, and any other category needs an exact datatype match.
                if (source_selection.Datatype == EnumsConsts.eDatatypes.CloudFile)
                {
                    ok = Filetypes.MatchContent(source_selection.Filenames, new List<EnumsConsts.eDatatypes> { dest_selection.CategorieDatatype });
                }
                else if (dest_selection.CategorieDatatype == EnumsConsts.eDatatypes.Waypoint)
                {
                    ok = source_selection.Datatype == EnumsConsts.eDatatypes.Poi || source_selection.Datatype == EnumsConsts.eDatatypes.Waypoint || source_selection.Datatype == EnumsConsts.eDatatypes.RouteWP;
                }
                else if (dest_selection.CategorieDatatype == EnumsConsts.eDatatypes.Photo)
                {
                    ok = source_selection.Datatype == EnumsConsts.eDatatypes.Waypoint;
                }
                else
                {
                    ok = dest_selection.CategorieDatatype == source_selection.Datatype;
                }
            }
            else if (dest_selection.IsSingleProject)
            {
                // Projects never take projects, and basic database marks are linked rather than
                // copied. Any other source leaves ok false and ends as None below.
                if (source_selection.Datatype == EnumsConsts.eDatatypes.Project)
                {
                    return DragDrop.DropAction.None;
                }

                if (source_selection.IsBasicDatabaseMark)
                {
                    return DragDrop.DropAction.Link;
                }
            }
            else if (dest_selection.IsSingleRoute)
            {
                // Points may go into a route even when duplicate, as long as they come from the
                // XplorerDetail creator. Points the route does not yet contain are copied;
                // otherwise the caller's requested action is kept.
                if (source_selection.IsIMarkPoints && (source_selection.Creator == SelectionCreator.XplorerDetail || !duplicate))
                {
                    if (!dest_selection.RouteContainsPoints(source_selection))
                    {
                        return DragDrop.DropAction.Copy;
                    }
                    else
                    {
                        return requestedaction;
                    }
                }
            }
            else if (dest_selection.IsSingleTrack)
            {
                // Tracks take only non-duplicate point sources. Anything other than trackpoints is
                // copied, while trackpoints keep the requested action.
                if (source_selection.IsIMarkPoints && !duplicate)
                {
                    if (source_selection.Datatype != EnumsConsts.eDatatypes.Trackpoint)
                    {
                        return DragDrop.DropAction.Copy;
                    }
                    else
                    {
                        return requestedaction;
                    }
                }
            }

            if (!ok)
            {
                return DragDrop.DropAction.None;
            }

            // Sources that are files, cloud or FTP items are copied, never moved.
            if(ok && source_selection.IsCloudOrFtpOrFile)
            {
                requestedaction = DragDrop.DropAction.Copy;
            }

            bool force = false;
            // Pasting back into the container the source came from, as detected by CheckDuplicate,
            // is refused.
            if (duplicate && !force)
            {
                return DragDrop.DropAction.None;
            }

            if (requestedaction == DragDrop.DropAction.Copy || duplicate)
            {
                return DragDrop.DropAction.Copy;
            }

            if (source_selection.IsCloudOrFtp || source_selection.IsQVMA)
            {
                return DragDrop.DropAction.Copy;
            }

            // The default outcome. For example, a Cut of waypoints into another waypoint category
            // passes the category branch with ok true, is neither a file nor a duplicate, and is
            // not Copy, so it ends here as Move.
            return DragDrop.DropAction.Move;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CheckDuplicate(Selection source_selection, Selection dest_selection)
        {
            // Duplicate means the destination's first item is the parent of the source's first
            // item, for example pasting a mark into the category it already lives in. Only the
            // first items are compared.
            return dest_selection.UidFirstItem.IsEqual(source_selection.UidFirstItem.Parent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<DragDrop.DropAction> Paste(Selection source_selection, Selection dest_selection, DragDrop.DropAction pasteaction, int insertindex, ReportProgressDelegate reportprogress)
        {
            DragDrop.DropAction action = DragDrop.DropAction.None;

            // Runs on the thread pool through Task.Run. The closure captures action, which is read
            // only after the task has completed.
            async Task r()
            {
                SQLiteConnectionEx dbconnection = dest_selection.DestViewmodel?.GetConenction();
                // A transaction is used only when the destination viewmodel supplies a connection
                // and insertindex is -1. Otherwise DoPaste runs without one.
                if (dbconnection != null && insertindex == -1)
                {
                    // RunInTransaction takes a synchronous delegate, so DoPaste is waited for inside
                    // it on this worker thread. The transaction ends only after DoPaste has finished.
                    dbconnection.RunInTransaction(() => action = DoPaste(source_selection, dest_selection, pasteaction, insertindex, reportprogress).GetAwaiter().GetResult());
                }
                else
                {
                    action = await DoPaste(source_selection, dest_selection, pasteaction, insertindex, reportprogress);
                }
            }

            await Task.Run(r);
            return action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static async Task<DragDrop.DropAction> DoPaste(Selection source_selection, Selection dest_selection, DragDrop.DropAction pasteaction, int insertindex, ReportProgressDelegate reportprogress)
        {
            try
            {
                // Re-checks the minimum preconditions, because DoPaste is also reached recursively
                // with the contents of a category and not only through CanPaste.
                if (source_selection.IsEmpty || dest_selection.Count != 1)
                {
                    reportprogress?.Invoke(AppResources.CopyPasteNothing, eReportStatus.Info, 0);
                    return DragDrop.DropAction.None;
                }

                reportprogress?.Invoke(AppResources.AppBarPaste + " " + source_selection.ToString(), eReportStatus.Busy, 0);

                bool duplicate = CheckDuplicate(source_selection, dest_selection);

                // Move and Cut both mean the source is deleted after its copy has been saved.
                bool realmove = pasteaction == DragDrop.DropAction.Move || pasteaction == DragDrop.DropAction.Cut;

                // A project only receives the source selection and is saved. This branch never
                // deletes the source.
                if (dest_selection.IsSingleProject)
                {
                    ProjectEx p = dest_selection.MarkExFirstItem as ProjectEx;
                    p.Add(source_selection);
                    await p.Save(true);
                }
                else if (dest_selection.IsCloudOrFtp || dest_selection.IsQVMA)
                {
                    // externe Quelle zur Uri hochladen
                    await dest_selection.MarkExFirstItem.ExternalDataProvider().Send(source_selection);
                }
                else if (dest_selection.IsSingleFolder)
                {
                    // alle Quelldateien kopieren
                    await (dest_selection.MarkExFirstItem as FolderEx).CopyMoveFiles(source_selection, realmove, duplicate);
                }
                else if (dest_selection.IsSingleCategorie && dest_selection.CategorieDatatype == EnumsConsts.eDatatypes.Project)
                {
                    // Creates a new project from the source instead of copying marks into the
                    // category.
                    ProjectEx.CreateNewProject(source_selection, dest_selection);
                }
                // IMark zu anderer IMark Linestring anfügen 
                else if ((dest_selection.IsSingleRoute || dest_selection.IsSingleTrack) && source_selection.IsIMarkPoints)
                {
                    // Points are appended to the single destination route or track, and the
                    // container is saved once. On a move, the source points are deleted only after
                    // that save.
                    IMarkWithPointsEx destcontainer = dest_selection.MarkExFirstItem as IMarkWithPointsEx;
                    foreach (IMarkEx cur in source_selection)
                    {
                        destcontainer.AddPoint(cur.Mark as Db.IMarkPoint, int.MaxValue);
                    }

                    await dest_selection.MarkExFirstItem.Save(true);

                    if (realmove)
                    {
                        foreach (IMarkEx cur in source_selection)
                        {
                            cur.Viewmodel?.DeleteItemKeepId(cur.Mark, DeleteMode.Delete);
                        }
                    }
                }
                else
                {
                    // Captured before the loop and compared below to recognise a move between two
                    // categories of the same viewmodel.
                    int sourceCatId = source_selection.Categorie.Id;
                    int destCatId = dest_selection.Categorie.Id;

                    foreach (IMarkEx cur in source_selection)
                    {
                        IMark curMark = cur.Mark;
                        // neue Kategorien in bestehender Datenbank
                        if (dest_selection.IsSingleDatabase)
                        {
                            if (dest_selection.HasProperViewmodel)
                            {
                                // Each source category is cloned into the destination viewmodel,
                                // renamed when it is a duplicate, and saved; its items are then
                                // pasted into the new category by a recursive DoPaste. On a move,
                                // the source category is deleted inside this branch, after its
                                // items have been pasted.
                                CatEx catex = new CatEx(cur.Mark.Clone as Categorie, dest_selection.DestViewmodel);
                                if (duplicate)
                                {
                                    DbHelper.AssignDuplicateName(catex);
                                }
                                await catex.Save(true);

                                Selection catitems = (cur as CatEx).GetAllItems();
                                if (catitems.Count > 0)
                                {
                                    // recursive copy of the catitems
                                    Selection destcatsel = new Selection(catex);
                                    await DoPaste(catitems, destcatsel, pasteaction, insertindex, reportprogress);

                                    if (realmove)
                                    {
                                        cur.Viewmodel.DeleteItemKeepId(cur.Mark, DeleteMode.Delete);
                                    }
                                }
                            }
                        }
                        // IMarks in bestehenden Kategorien
                        else if (dest_selection.IsSingleCategorie || dest_selection.IsSingleProject)
                        {
                            // A move to another category within the same viewmodel only rewrites
                            // IdCat on a clone that keeps the original Id. The mark is therefore
                            // saved in place instead of being copied and deleted.
                            if (dest_selection.DestViewmodel.IsSame(cur.Viewmodel) && sourceCatId != destCatId && realmove)
                            {
                                IMark armark = curMark.Clone;
                                armark.Id = curMark.Id;
                                armark.IdCat = destCatId;
                                dest_selection.DestViewmodel.SaveMark(armark);
                                continue;
                            }

                            IMarkEx curex = null;

                            // An unsaved mark (Id 0) without the highest flag bit (int.MinValue)
                            // is reused as it is. Every other mark is cloned, so the source object
                            // stays untouched.
                            if (cur.Mark.Id == 0 && HelperX.IsFlagNotSet(cur.Mark.Flags, int.MinValue))
                            {
                                curex = cur;
                            }
                            else
                            {
                                curex = cur.Clone;
                            }

                            // The copy is rebound to the destination viewmodel and category before
                            // saving, so Save writes it there.
                            curex.Viewmodel = dest_selection.DestViewmodel;

                            curex.Mark.IdCat = destCatId;
                            if (duplicate)
                            {
                                DbHelper.AssignDuplicateName(curex);
                            }
                            await curex.Save(true);

                            // The source is deleted through its own viewmodel after the copy is
                            // saved. Marks without a viewmodel are left in place.
                            if (realmove && cur.Viewmodel != null)
                            {
                                cur.Viewmodel.DeleteItemKeepId(curMark, DeleteMode.Delete);
                            }
                        }
                    }
                }

                reportprogress?.Invoke(string.Format(AppResources.CopyPastePasted, source_selection.ToString()), eReportStatus.Done, 0);
                // Returns the action the caller requested, not one recomputed by CanPaste.
                return pasteaction;
            }
            catch (Exception ex)
            {
                // Errors are reported to the progress callback and then rethrown, so they also
                // reach the caller awaiting Paste.
                reportprogress?.Invoke(ex.Message, eReportStatus.Error, 0);
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Clear()
        {
            // Clears the stored selection object itself. The SourceSelection field keeps referring
            // to the same instance.
            SourceSelection.Clear();
        }
    }
}
