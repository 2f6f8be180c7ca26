namespace LanraVia.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class AppResources {

        /// <summary>
        ///   Looks up a localized string similar to  Expert Mode &gt;.
        /// </summary>
        public static string CyterixExpertMode {
            get {
                return ResourceManager.GetString("CyterixExpertMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable QVMobile Expert Mode for edit QMVs.
        /// </summary>
        public static string CyterixExpertModeTooltip {
            get {
                return ResourceManager.GetString("CyterixExpertModeTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tap the point to load his record into the CYTERIX editor.
        /// </summary>
        public static string CyterixHint {
            get {
                return ResourceManager.GetString("CyterixHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New CYTERIX.
        /// </summary>
        public static string CyterixNew {
            get {
                return ResourceManager.GetString("CyterixNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shapefile {0} not found! Please install or update.
        /// </summary>
        public static string CyterixShpnotfoundDownload {
            get {
                return ResourceManager.GetString("CyterixShpnotfoundDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to map key does not match.
        /// </summary>
        public static string QmzKeyNoMatch {
            get {
                return ResourceManager.GetString("QmzKeyNoMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transmission failed. Try again?.
        /// </summary>
        public static string QuestionSendAgain {
            get {
                return ResourceManager.GetString("QuestionSendAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include {0}.
        /// </summary>
        public static string Qvc_addland {
            get {
                return ResourceManager.GetString("Qvc_addland", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File {0} is already in data list!.
        /// </summary>
        public static string Qvc_alreadyincluded {
            get {
                return ResourceManager.GetString("Qvc_alreadyincluded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create QvMobile map archive (CYTERIX).
        /// </summary>
        public static string Qvc_createmap {
            get {
                return ResourceManager.GetString("Qvc_createmap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create QvMobile installation archive (QMP).
        /// </summary>
        public static string Qvc_createpackage {
            get {
                return ResourceManager.GetString("Qvc_createpackage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create QvMobile RoutingDB (PBF-File).
        /// </summary>
        public static string Qvc_createrouting {
            get {
                return ResourceManager.GetString("Qvc_createrouting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use drag and drop to add vector data to the map package.
        ///Make sure that the vector data is in one of the coordinate systems that are fixed in the software.
        /// </summary>
        public static string Qvc_draghint {
            get {
                return ResourceManager.GetString("Qvc_draghint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Where do you find the data? In a single shape-file or in a sub-directory..
        /// </summary>
        public static string Qvc_labellanguages {
            get {
                return ResourceManager.GetString("Qvc_labellanguages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do not mix shapefiles with OSM raster data!.
        /// </summary>
        public static string Qvc_notmixed {
            get {
                return ResourceManager.GetString("Qvc_notmixed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select only one QvMobile RoutingDB! Without additional libraries!.
        /// </summary>
        public static string Qvc_routingsinglepbf {
            get {
                return ResourceManager.GetString("Qvc_routingsinglepbf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to shapefiles have to match the database!.
        /// </summary>
        public static string Qvc_shpadded {
            get {
                return ResourceManager.GetString("Qvc_shpadded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shapefile not found!.
        /// </summary>
        public static string Qvc_shpnotfound {
            get {
                return ResourceManager.GetString("Qvc_shpnotfound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vector data.
        /// </summary>
        public static string Qvc_sourcefiles {
            get {
                return ResourceManager.GetString("Qvc_sourcefiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export key location.
        /// </summary>
        public static string QvKeyMapexport {
            get {
                return ResourceManager.GetString("QvKeyMapexport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sometimes necessary. Default value is the internal storage.
        /// </summary>
        public static string QvKeyMapexportHint {
            get {
                return ResourceManager.GetString("QvKeyMapexportHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ValidUntil.
        /// </summary>
        public static string QVMPEavailableuntil {
            get {
                return ResourceManager.GetString("QVMPEavailableuntil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please use only a valid profile with your license.
        ///The profile from map is not suitable!.
        /// </summary>
        public static string QVMPEcantuseprofile {
            get {
                return ResourceManager.GetString("QVMPEcantuseprofile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expired!.
        /// </summary>
        public static string QVMPEexpired {
            get {
                return ResourceManager.GetString("QVMPEexpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This map use an OsmAnd profile.
        ///Without a valid license no commercial usage is permitted..
        /// </summary>
        public static string QVMPEnotavailable {
            get {
                return ResourceManager.GetString("QVMPEnotavailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to QvMobile shop account.
        /// </summary>
        public static string QvShopAccount {
            get {
                return ResourceManager.GetString("QvShopAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your account where you can find your downloads and can check the order status.
        ///Please note that the purchase requires registration!.
        /// </summary>
        public static string QvShopAccountHint {
            get {
                return ResourceManager.GetString("QvShopAccountHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The QvMobile maps cover all areas and are offered for specific routing software.
        ///The authorized password required for the purchase is sent with the purchase confirmation. .
        /// </summary>
        public static string QvShopHint1 {
            get {
                return ResourceManager.GetString("QvShopHint1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Imports are only possible on a fully unlocked device!.
        /// </summary>
        public static string QvShopLockedImportError {
            get {
                return ResourceManager.GetString("QvShopLockedImportError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Login failed - Check Login name and password!.
        /// </summary>
        public static string QvShopLoginError {
            get {
                return ResourceManager.GetString("QvShopLoginError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download purchased QvMobile maps.
        /// </summary>
        public static string QvShopMyDownloadsHint {
            get {
                return ResourceManager.GetString("QvShopMyDownloadsHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select region....
        /// </summary>
        public static string QvShopMyMaps {
            get {
                return ResourceManager.GetString("QvShopMyMaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My purchased maps.
        /// </summary>
        public static string QvShopMyPurchases {
            get {
                return ResourceManager.GetString("QvShopMyPurchases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Order Number.
        /// </summary>
        public static string QvShopOrder {
            get {
                return ResourceManager.GetString("QvShopOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ordernumber and the bank account are mentioned in the purchase confirmation e-mail.
        ///.
        /// </summary>
        public static string QvShopOrderHint {
            get {
                return ResourceManager.GetString("QvShopOrderHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Results.
        /// </summary>
        public static string QvShopResults {
            get {
                return ResourceManager.GetString("QvShopResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rastermaps.
        /// </summary>
        public static string Rastermaps {
            get {
                return ResourceManager.GetString("Rastermaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rating.
        /// </summary>
        public static string Rating {
            get {
                return ResourceManager.GetString("Rating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recent Items.
        /// </summary>
        public static string RecentItems {
            get {
                return ResourceManager.GetString("RecentItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} record(s) deleted.
        /// </summary>
        public static string RecordsDeleted {
            get {
                return ResourceManager.GetString("RecordsDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} records selected.
        /// </summary>
        public static string RecordsSelected {
            get {
                return ResourceManager.GetString("RecordsSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a unique name. The formerly saved route with this name will be overwritten..
        /// </summary>
        public static string RenameRouteHint {
            get {
                return ResourceManager.GetString("RenameRouteHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All Routes will be renamed to {0} + Number of Route.
        ///Route name:.
        /// </summary>
        public static string RenameText {
            get {
                return ResourceManager.GetString("RenameText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit/Export as template QMD for QVMapEditor.
        /// </summary>
        public static string RenderthemeExportEditTooltip {
            get {
                return ResourceManager.GetString("RenderthemeExportEditTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset to default settings from new library.
        /// </summary>
        public static string RenderthemeReloadTooltip {
            get {
                return ResourceManager.GetString("RenderthemeReloadTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renumber Points.
        /// </summary>
        public static string RenumberPoints {
            get {
                return ResourceManager.GetString("RenumberPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is required if you insert points. Those may have the same NR.
        ///All points are newly numbered 0-(n-1) after renumbering. A subsequent reversal of the route is therefore not possible. Make a backup first!.
        /// </summary>
        public static string RenumberPointsHint {
            get {
                return ResourceManager.GetString("RenumberPointsHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BugReport.
        /// </summary>
        public static string ReportProblem {
            get {
                return ResourceManager.GetString("ReportProblem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Support.
        /// </summary>
        public static string RequestSupport {
            get {
                return ResourceManager.GetString("RequestSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset placements.
        /// </summary>
        public static string ResetDefaultValues {
            get {
                return ResourceManager.GetString("ResetDefaultValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ltr.
        /// </summary>
        public static string ResourceFlowDirection {
            get {
                return ResourceManager.GetString("ResourceFlowDirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to en.
        /// </summary>
        public static string ResourceLanguage {
            get {
                return ResourceManager.GetString("ResourceLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore Purchase.
        /// </summary>
        public static string RestorePurchase {
            get {
                return ResourceManager.GetString("RestorePurchase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Revert.
        /// </summary>
        public static string Revert {
            get {
                return ResourceManager.GetString("Revert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Roadbook.
        /// </summary>
        public static string Roadbook {
            get {
                return ResourceManager.GetString("Roadbook", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to *Please load a map that includes the starting point by itself.
        ///It is best to centre the map on the desired starting point by loading the map..
        /// </summary>
        public static string RoundtripHint1 {
            get {
                return ResourceManager.GetString("RoundtripHint1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Without startpoint.
        /// </summary>
        public static string RoundtripNoStart {
            get {
                return ResourceManager.GetString("RoundtripNoStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select startpoint by centre of display.
        /// </summary>
        public static string RoundtripSetStart {
            get {
                return ResourceManager.GetString("RoundtripSetStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Collapse route details.
        /// </summary>
        public static string RouteCollapse {
            get {
                return ResourceManager.GetString("RouteCollapse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Changes in waypoints were made, recalculate the route.
        /// </summary>
        public static string RouteNeedRecalc {
            get {
                return ResourceManager.GetString("RouteNeedRecalc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TSP ordering.
        /// </summary>
        public static string RouteOptimize {
            get {
                return ResourceManager.GetString("RouteOptimize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to For route optimization QvMobile requires a different way calculation strategy (e.g. variation of the temperature also required). Warning: affects new routes only..
        /// </summary>
        public static string RouteOptimizeHint {
            get {
                return ResourceManager.GetString("RouteOptimizeHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Route options.
        /// </summary>
        public static string RouteOption {
            get {
                return ResourceManager.GetString("RouteOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Want to delete also old RoutingDb (PBF)?.
        /// </summary>
        public static string RouterDbAskDeleteOld {
            get {
                return ResourceManager.GetString("RouterDbAskDeleteOld", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please copy a PBF file to the maps folder first or load a CYTERIX with embedded PBF..
        /// </summary>
        public static string RouterDbNoInstalledHint {
            get {
                return ResourceManager.GetString("RouterDbNoInstalledHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recalculate route.
        /// </summary>
        public static string RouteRecalc {
            get {
                return ResourceManager.GetString("RouteRecalc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Revert route.
        /// </summary>
        public static string RouteRevert {
            get {
                return ResourceManager.GetString("RouteRevert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OsmAnd Engine.
        /// </summary>
        public static string RoutingEngine {
            get {
                return ResourceManager.GetString("RoutingEngine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profile.
        /// </summary>
        public static string RoutingProfile {
            get {
                return ResourceManager.GetString("RoutingProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Offline Routing Database.
        /// </summary>
        public static string RoutingProvider {
            get {
                return ResourceManager.GetString("RoutingProvider", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OSM-Navigation provider settings.
        /// </summary>
        public static string RoutingProviderOptions {
            get {
                return ResourceManager.GetString("RoutingProviderOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Routing Proccess finished:.
        /// </summary>
        public static string RtprocLabel {
            get {
                return ResourceManager.GetString("RtprocLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only 25 Stations allowed!.
        /// </summary>
        public static string RtTooMuchStations {
            get {
                return ResourceManager.GetString("RtTooMuchStations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move down.
        /// </summary>
        public static string RwpDown {
            get {
                return ResourceManager.GetString("RwpDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move up.
        /// </summary>
        public static string RwpUp {
            get {
                return ResourceManager.GetString("RwpUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Area of search not found!.
        /// </summary>
        public static string SarchErrorNoArea {
            get {
                return ResourceManager.GetString("SarchErrorNoArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save all.
        /// </summary>
        public static string SaveAll {
            get {
                return ResourceManager.GetString("SaveAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save and exit editor.
        /// </summary>
        public static string SaveAndExit {
            get {
                return ResourceManager.GetString("SaveAndExit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save as new.
        /// </summary>
        public static string SaveAsNew {
            get {
                return ResourceManager.GetString("SaveAsNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save route.
        /// </summary>
        public static string SaveRouteQuestion {
            get {
                return ResourceManager.GetString("SaveRouteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Would you like to save all waypoints in the names of the query result in the data base?. 
        /// </summary>
        public static string SaveRouteWp {
            get {
                return ResourceManager.GetString("SaveRouteWp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Would you like to save the waypoints into database?. 
        /// </summary>
        public static string SaveRouteWpAsk {
            get {
                return ResourceManager.GetString("SaveRouteWpAsk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Tracklog.
        /// </summary>
        public static string SaveTracklog {
            get {
                return ResourceManager.GetString("SaveTracklog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save the position of the cursor as a waypoint into database.
        /// </summary>
        public static string SaveWpCursor {
            get {
                return ResourceManager.GetString("SaveWpCursor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to From online address.
        /// </summary>
        public static string SaveWpGetAddress {
            get {
                return ResourceManager.GetString("SaveWpGetAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save waypoint.
        /// </summary>
        public static string SaveWpPageTitle {
            get {
                return ResourceManager.GetString("SaveWpPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark Point.
        /// </summary>
        public static string SaveWpPosition {
            get {
                return ResourceManager.GetString("SaveWpPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scale {0} pixels = 1 cm.
        /// </summary>
        public static string ScaleInfo {
            get {
                return ResourceManager.GetString("ScaleInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scan current map for internal DEMs.
        /// </summary>
        public static string ScanDems {
            get {
                return ResourceManager.GetString("ScanDems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to nothing was found in the vicinity.
        /// </summary>
        public static string SearchNothingFound {
            get {
                return ResourceManager.GetString("SearchNothingFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radius in km.
        /// </summary>
        public static string SearchRadiusAround {
            get {
                return ResourceManager.GetString("SearchRadiusAround", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Startpoint.
        /// </summary>
        public static string SearchStartpoint {
            get {
                return ResourceManager.GetString("SearchStartpoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select all.
        /// </summary>
        public static string SelectAll {
            get {
                return ResourceManager.GetString("SelectAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select coordinate systems.
        /// </summary>
        public static string SelectCoordinateSystems {
            get {
                return ResourceManager.GetString("SelectCoordinateSystems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select database.
        /// </summary>
        public static string SelectDatabase {
            get {
                return ResourceManager.GetString("SelectDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected points.
        /// </summary>
        public static string SelectedPoints {
            get {
                return ResourceManager.GetString("SelectedPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected points from {0}.
        /// </summary>
        public static string SelectedPointsFrom {
            get {
                return ResourceManager.GetString("SelectedPointsFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select map file.
        /// </summary>
        public static string SelectMapOnDisk {
            get {
                return ResourceManager.GetString("SelectMapOnDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select POIs.
        /// </summary>
        public static string SelectPois {
            get {
                return ResourceManager.GetString("SelectPois", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select root tiles.
        /// </summary>
        public static string SelectRootTiles {
            get {
                return ResourceManager.GetString("SelectRootTiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select two points in map.
        /// </summary>
        public static string SelectTwoPointsInMap {
            get {
                return ResourceManager.GetString("SelectTwoPointsInMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select type of new map.
        /// </summary>
        public static string SelectTypeOfMap {
            get {
                return ResourceManager.GetString("SelectTypeOfMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a map....
        /// </summary>
        public static string SeletcAMap {
            get {
                return ResourceManager.GetString("SeletcAMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to I want to report a problem.
        ///Describe the problem with the app as precisely as possible in the English language or German language as appropriate. .
        /// </summary>
        public static string SendBugReportHint1 {
            get {
                return ResourceManager.GetString("SendBugReportHint1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to I would like to request a new feature or software improvement that has not implemented yet...
        /// </summary>
        public static string SendBugReportHint2 {
            get {
                return ResourceManager.GetString("SendBugReportHint2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameter.
        /// </summary>
        public static string SendBugReportParameter {
            get {
                return ResourceManager.GetString("SendBugReportParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No device was able to receive your data..
        /// </summary>
        public static string SendNoDeviceFound {
            get {
                return ResourceManager.GetString("SendNoDeviceFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send usage statistics.
        /// </summary>
        public static string SendUsageStats {
            get {
                return ResourceManager.GetString("SendUsageStats", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialNo.
        /// </summary>
        public static string SerialNo {
            get {
                return ResourceManager.GetString("SerialNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set route startpoint.
        /// </summary>
        public static string SetRouteStartpoint {
            get {
                return ResourceManager.GetString("SetRouteStartpoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set startpoint manually.
        /// </summary>
        public static string SetStartpoint {
            get {
                return ResourceManager.GetString("SetStartpoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create defaults for whole current map set.
        /// </summary>
        public static string SettingCreateDefaultDbs {
            get {
                return ResourceManager.GetString("SettingCreateDefaultDbs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use current visible mapwindow.
        /// </summary>
        public static string SettingCurrentMapwindow {
            get {
                return ResourceManager.GetString("SettingCurrentMapwindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Globe.
        /// </summary>
        public static string SettingGlobe {
            get {
                return ResourceManager.GetString("SettingGlobe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current place.
        /// </summary>
        public static string SettingInitialZoomCurrent {
            get {
                return ResourceManager.GetString("SettingInitialZoomCurrent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Map-extent.
        /// </summary>
        public static string SettingInitialZoomExtent {
            get {
                return ResourceManager.GetString("SettingInitialZoomExtent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Startpoint.
        /// </summary>
        public static string SettingInitialZoomStartpoint {
            get {
                return ResourceManager.GetString("SettingInitialZoomStartpoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attention: Replace main maps for ALL Profiles!.
        /// </summary>
        public static string SettingReplaceMainmap {
            get {
                return ResourceManager.GetString("SettingReplaceMainmap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allow gps background.
        /// </summary>
        public static string SettingsAllowGpsBackground {
            get {
                return ResourceManager.GetString("SettingsAllowGpsBackground", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  autoCenter.
        /// </summary>
        public static string SettingsAutoCenter {
            get {
                return ResourceManager.GetString("SettingsAutoCenter", resourceCulture);
            }
        }
    }
}
