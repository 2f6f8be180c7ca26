/*
 * Keeps the global list of local elevation models in step with a name search over the user's files
 * and locations, and reads map metadata from a single elevation file. Both members are static and
 * report progress through the delegate they receive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Dems;
using LanraVia.Geo;
using LanraVia.Portal;
using LanraVia.Search;
using BelviVo;
using SylaNor.Maps.Dems;

namespace SylaNor.Maps.Dems
{
    public class DemManager
    {
        /// <summary>
        /// Rebuilds DemTools.LocalDems from the DEM hits of the search, or sets it to null when the
        /// search finds nothing. Existing entries whose Uid matches are kept as the same objects,
        /// and all others are dropped.
        /// </summary>
        public static async Task LoadDemsIntoZip(LanraVia.ReportProgressDelegate reportprogress = null)
        {
            try
            {
                reportprogress?.Invoke("Find localized Elevation files...", LanraVia.eReportStatus.Busy);
                var dbs = await QvxApp.ConnectionManager.GetDatabasesByWhereAsync(SearchParameter.eWhere.MyFilesAndMylocation, null);
                
                var s = new LanraVia.Portal.MultiSearch(null);
                // Searches the Name field of all found databases with empty search text; the hits
                // are filtered down to DEMs below.
                s.AddDatabaseSearch(dbs, "", null, null, LanraVia.Portal.eSearchInWhichDbs.All, LanraVia.Portal.eSearchDbFieldsFlags.Name, null);
                // Search progress goes to the main window's status, not to reportprogress.
                var txt = await s.AsyncSearchAllJobs(QvxApp.MainWindow.ReportStatus); 

                if (txt.HasResult)
                {
                    var dems = new List<LanraVia.Dems.LocalDem>();
                    foreach (var m in txt.Marks)
                    {
                        if (!DemTools.IsDem(m.Mark)) continue;
                        var uid = LanraVia.Db.UID.Create(m).ToString();
                        var added = LanraVia.Dems.DemTools.LocalDems?.Find(dm => dm.Uid == uid);
                        if(added != null)
                        {
                            dems.Add(added);
                            continue;
                        }
                        dems.Add(new LanraVia.Dems.LocalDem
                        {
                            Name = m.Mark.Name,
                            Uid = uid,
                            LocalPath = LanraVia.Files.Rootfolder.ToRealPath((m.Mark as MapItem).Url)
                        });
                    }
                    LanraVia.Dems.DemTools.LocalDems = dems;
                }
                else
                {
                    LanraVia.Dems.DemTools.LocalDems = null;
                }
                reportprogress?.Invoke("", LanraVia.eReportStatus.Finished);
                return;
            }
            catch(Exception ex)
            {
                reportprogress?.Invoke(ex.Message, LanraVia.eReportStatus.Error);
            }
        }
  

        /// <summary>
        /// Opens the file only to read its MapInfo, and the reader is disposed on return.
        /// ReportProgress is invoked without a null check, so callers must pass one.
        /// </summary>
        public static LanraVia.Db.MapItem FillDemInfos(string url, LanraVia.ReportProgressDelegate ReportProgress)
        {
            using (var reader = DemTools.CreateDemReader(url))
            {
                ReportProgress(" > Reading Dem " + Path.GetFileName(url), LanraVia.eReportStatus.Busy);
                var mapinfo = reader.MapInfo;
                ReportProgress("", LanraVia.eReportStatus.Finished);
                return mapinfo;
            }
        }
    }
}
