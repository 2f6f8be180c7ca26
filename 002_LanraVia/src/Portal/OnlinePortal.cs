/*
 * Selects and drives online search portals. CreateInstance maps a server choice to a portal object
 * and the matching search mode. DownloadFullData fetches the full geometry of a mark found online.
 * It first reuses a mark of the same name and datatype already in the view model, and only when
 * none exists does it download the mark's Source as text. FullDataDownloaded then picks a parser
 * by a substring of the source address, recalculates the mark on success and reports Done, or
 * reports the parser's error.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Navi;
using LanraVia.Portal.Geonames;

namespace LanraVia.Portal {
    public class OnlinePortal {
        public enum eServer {
            easyROUTES,
            OSM_Pois,
            GPSies,
            GeoNamesOrg,
            Google,
            GooglePois,
            Wikidata
        }

        /// <summary>
        /// Names come back in declaration order, so an index into this array equals the enum's
        /// underlying value while members keep default numbering.
        /// </summary>
        public static string[] Servers => Enum.GetNames(typeof(eServer));

        public static IOnlinePortal CreateInstance(eServer server, out eSearchWhere searchwhere) {
            IOnlinePortal onlinePortal = null;
            // Every eServer member has a case. A value outside them, such as one cast from an int,
            // returns a null portal with Nominatim left as the search mode.
            searchwhere = eSearchWhere.Nominatim;
            switch (server) {
                case eServer.OSM_Pois:
                    onlinePortal = new OsmPoisOverpass();
                    searchwhere = eSearchWhere.OsmOverpass;
                    break;

                case eServer.GPSies:
                    onlinePortal = new GPSies();
                    searchwhere = eSearchWhere.GPSies;
                    break;

                case eServer.easyROUTES:
                    onlinePortal = new EllaRix();
                    searchwhere = eSearchWhere.easyROUTES;
                    break;

                case eServer.GeoNamesOrg:
                    onlinePortal = new GeoNamesOrg();
                    searchwhere = eSearchWhere.GeoNamesOrg;
                    break;

                case eServer.Google:
                    onlinePortal = new GoogleGeocode();
                    searchwhere = eSearchWhere.GoogleGeocode;
                    break;

                case eServer.GooglePois:
                    onlinePortal = new GooglePlaces();
                    searchwhere = eSearchWhere.GooglePlaces;
                    break;

                case eServer.Wikidata:
                    onlinePortal = new Wikidata();
                    searchwhere = eSearchWhere.Wikidata;
                    break;
            }

            return onlinePortal;
        }

        /// <summary>
        /// async. Download "full route" if available.
        /// Datatype route and track: geojson
        /// </summary>
        /// <returns>true=daten gefunden</returns>
        public static async Task<bool> DownloadFullData(IMarkEx markex, ViewModel viewmodel, ReportProgressDelegate reportaction) {
            var ret = false;
            try {
                // The download path is taken only when Flags equals exactly 65536 and Source is
                // set. Otherwise the method returns false without reporting anything.
                if (markex.Mark.Flags == 65536 &&
                    !string.IsNullOrEmpty(markex.Mark.Source)) {
                    // A local mark found by name and datatype replaces the online mark, and no
                    // download happens on this path.
                    var mvdbfile = viewmodel.FindFirstMark(markex.Mark.Name, markex.Datatype, 0);
                    if (mvdbfile != null) {
                        markex.Mark = mvdbfile;
                        markex.Viewmodel = viewmodel;
                    } else {
                        // Busy is reported before the network call, so the progress display shows
                        // the mark name while waiting.
                        reportaction(AppResources.MessageDownloadFull + "\n" + markex.Mark.Name, eReportStatus.Busy,
                            0);
                        var x = await HelperWeb.DownloadAsyncResult(markex.Mark.Source, HelperWeb.eWhat.text);
                        if (x.IsOk) {
                            var text = x.ResultAsString;
                            markex.Viewmodel = viewmodel;
                            // The view model must be assigned on the line above first, because
                            // this call goes through markex.Viewmodel.
                            markex.Viewmodel.SetDefaultCategorieIfNull(markex.Mark);
                            ret = await FullDataDownloaded(markex, text, reportaction);
                        } else {
                            reportaction(x.ErrorMessage, eReportStatus.Error, 0);
                            ret = false;
                        }
                    }
                }
            } catch (Exception ex) {
                // Any exception, including one thrown by the parser or the recalculation, is
                // reported with this prefix and yields false.
                reportaction("DownloadFullData: " + ex.Message, eReportStatus.Error, 0);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// not used
        /// </summary>
        public static async Task FullDataDownloaded_not_used(IMarkEx markex, string data) {
            if (markex.Mark.Source.ToLower().Contains("gpsies.com")) {
                GPSies.FullDataDownloaded(markex, data);
                markex.Mark.Source = null; //do not download again
                // Resetting Flags to 0 as well makes DownloadFullData's Flags test fail for this
                // mark afterwards.
                markex.Mark.Flags = 0;
            }
            else if (markex.Mark.Source.ToLower().Contains("brateto.de")) {
                await EllaRix.FullDataDownloaded(markex as RouteEx, data);
            }
        }

        /// <summary>
        /// route or track
        /// </summary>
        /// <param name="data">Format must be geojson (route or track)</param>
        public static async Task<bool> FullDataDownloaded(IMarkEx markex, string data,
            ReportProgressDelegate progress) {
            var ret = false;
            string errormessage = null;
            // ToLower makes the host match case-insensitive. A source matching neither substring
            // leaves errormessage null, which counts as success below.
            if (markex.Mark.Source.ToLower().Contains("gpsies.com")) {
                errormessage = GPSies.FullDataDownloaded(markex, data);
            } else if (markex.Mark.Source.ToLower().Contains("brateto.de")) {
                errormessage = await EllaRix.FullDataDownloaded(markex as RouteEx, data);
            }

            // A null or empty message from the parser means success, and the mark is then
            // recalculated with the progress callback before Done is reported.
            if (string.IsNullOrEmpty(errormessage)) {
                //jetzt noch drüberrechnen, damit alles wieder stimmig ist
                //da das detail immer im privaten db ist, passt das auch zu den navi-settings des Users
                await (markex as RouteEx).CalculateAsync(progress, false);
                progress?.Invoke("", eReportStatus.Done, 0);
                ret = true;
            } else {
                // The parser's message is forwarded as an error, and the method returns false
                // without recalculating.
                progress?.Invoke(errormessage, eReportStatus.Error, 0);
                ret = false;
            }

            return ret;
        }
    }
}
