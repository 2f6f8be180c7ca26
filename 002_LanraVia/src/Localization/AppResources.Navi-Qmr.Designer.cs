namespace LanraVia.Localization {
    public partial class AppResources {
        
        public static string NaviStop {
            get {
                return ResourceManager.GetString("NaviStop", resourceCulture);
            }
        }
        
        public static string NaviSymbol {
            get {
                return ResourceManager.GetString("NaviSymbol", resourceCulture);
            }
        }
        
        public static string NaviSymbolTip {
            get {
                return ResourceManager.GetString("NaviSymbolTip", resourceCulture);
            }
        }
        
        public static string NaviTextArrival {
            get {
                return ResourceManager.GetString("NaviTextArrival", resourceCulture);
            }
        }
        
        public static string NaviTextDest {
            get {
                return ResourceManager.GetString("NaviTextDest", resourceCulture);
            }
        }
        
        public static string NaviTextDests {
            get {
                return ResourceManager.GetString("NaviTextDests", resourceCulture);
            }
        }
        
        public static string NaviTextNext {
            get {
                return ResourceManager.GetString("NaviTextNext", resourceCulture);
            }
        }
        
        public static string NaviTextRoute {
            get {
                return ResourceManager.GetString("NaviTextRoute", resourceCulture);
            }
        }
        
        public static string NaviTextStopover {
            get {
                return ResourceManager.GetString("NaviTextStopover", resourceCulture);
            }
        }
        
        public static string NaviTrackBack {
            get {
                return ResourceManager.GetString("NaviTrackBack", resourceCulture);
            }
        }
        
        public static string NaviWaitingFix {
            get {
                return ResourceManager.GetString("NaviWaitingFix", resourceCulture);
            }
        }
        
        public static string NetdropCantscan {
            get {
                return ResourceManager.GetString("NetdropCantscan", resourceCulture);
            }
        }
        
        public static string NetdropNotActiveMessage {
            get {
                return ResourceManager.GetString("NetdropNotActiveMessage", resourceCulture);
            }
        }
        
        public static string NetDropNotAvailable {
            get {
                return ResourceManager.GetString("NetDropNotAvailable", resourceCulture);
            }
        }
        
        public static string NetdropPleaseActivate {
            get {
                return ResourceManager.GetString("NetdropPleaseActivate", resourceCulture);
            }
        }
        
        public static string NetDropReceivedShow {
            get {
                return ResourceManager.GetString("NetDropReceivedShow", resourceCulture);
            }
        }
        
        public static string NetdropSend {
            get {
                return ResourceManager.GetString("NetdropSend", resourceCulture);
            }
        }
        
        public static string NewCloudConnection {
            get {
                return ResourceManager.GetString("NewCloudConnection", resourceCulture);
            }
        }
        
        public static string NewMarkDrawHint {
            get {
                return ResourceManager.GetString("NewMarkDrawHint", resourceCulture);
            }
        }
        
        public static string NewMarkHint {
            get {
                return ResourceManager.GetString("NewMarkHint", resourceCulture);
            }
        }
        
        public static string NewMarkHintCursor {
            get {
                return ResourceManager.GetString("NewMarkHintCursor", resourceCulture);
            }
        }
        
        public static string NewMarkHintLocation {
            get {
                return ResourceManager.GetString("NewMarkHintLocation", resourceCulture);
            }
        }
        
        public static string NewMeasurement {
            get {
                return ResourceManager.GetString("NewMeasurement", resourceCulture);
            }
        }
        
        public static string NewQvmConnection {
            get {
                return ResourceManager.GetString("NewQvmConnection", resourceCulture);
            }
        }
        
        public static string NewRoundtripHint1 {
            get {
                return ResourceManager.GetString("NewRoundtripHint1", resourceCulture);
            }
        }
        
        public static string NewRouteHint1 {
            get {
                return ResourceManager.GetString("NewRouteHint1", resourceCulture);
            }
        }
        
        public static string NextMap {
            get {
                return ResourceManager.GetString("NextMap", resourceCulture);
            }
        }
        
        public static string NoActiveRoute {
            get {
                return ResourceManager.GetString("NoActiveRoute", resourceCulture);
            }
        }
        
        public static string NoHighways {
            get {
                return ResourceManager.GetString("NoHighways", resourceCulture);
            }
        }
        
        public static string NoInternetRecalc {
            get {
                return ResourceManager.GetString("NoInternetRecalc", resourceCulture);
            }
        }
        
        public static string NoLicenceViewerHint {
            get {
                return ResourceManager.GetString("NoLicenceViewerHint", resourceCulture);
            }
        }
        
        public static string NoMessagesOnRoute {
            get {
                return ResourceManager.GetString("NoMessagesOnRoute", resourceCulture);
            }
        }
        
        public static string NoPreview {
            get {
                return ResourceManager.GetString("NoPreview", resourceCulture);
            }
        }
        
        public static string NoRating {
            get {
                return ResourceManager.GetString("NoRating", resourceCulture);
            }
        }
        
        public static string Notification {
            get {
                return ResourceManager.GetString("Notification", resourceCulture);
            }
        }
        
        public static string OnlineManual {
            get {
                return ResourceManager.GetString("OnlineManual", resourceCulture);
            }
        }
        
        public static string OnlineManualPdf {
            get {
                return ResourceManager.GetString("OnlineManualPdf", resourceCulture);
            }
        }
        
        public static string OnlineMapsAdded {
            get {
                return ResourceManager.GetString("OnlineMapsAdded", resourceCulture);
            }
        }
        
        public static string OpenWebpage {
            get {
                return ResourceManager.GetString("OpenWebpage", resourceCulture);
            }
        }
        
        public static string OpenWith {
            get {
                return ResourceManager.GetString("OpenWith", resourceCulture);
            }
        }
        
        public static string OpenXmlExtern {
            get {
                return ResourceManager.GetString("OpenXmlExtern", resourceCulture);
            }
        }
        
        public static string OptionAvoidFerries {
            get {
                return ResourceManager.GetString("OptionAvoidFerries", resourceCulture);
            }
        }
        
        public static string OptionAvoidHighway {
            get {
                return ResourceManager.GetString("OptionAvoidHighway", resourceCulture);
            }
        }
        
        public static string OptionAvoidToll {
            get {
                return ResourceManager.GetString("OptionAvoidToll", resourceCulture);
            }
        }
        
        public static string OriginalPhoto {
            get {
                return ResourceManager.GetString("OriginalPhoto", resourceCulture);
            }
        }
        
        public static string PackageDeleteMessage {
            get {
                return ResourceManager.GetString("PackageDeleteMessage", resourceCulture);
            }
        }
        
        public static string PackageDownload {
            get {
                return ResourceManager.GetString("PackageDownload", resourceCulture);
            }
        }
        
        public static string PackageDownloadHint {
            get {
                return ResourceManager.GetString("PackageDownloadHint", resourceCulture);
            }
        }
        
        public static string PackageImport {
            get {
                return ResourceManager.GetString("PackageImport", resourceCulture);
            }
        }
        
        public static string PackageInstallHint {
            get {
                return ResourceManager.GetString("PackageInstallHint", resourceCulture);
            }
        }
        
        public static string PackageInstallMenu {
            get {
                return ResourceManager.GetString("PackageInstallMenu", resourceCulture);
            }
        }
        
        public static string PackageInstallNo {
            get {
                return ResourceManager.GetString("PackageInstallNo", resourceCulture);
            }
        }
        
        public static string PackageUpdatesAvailable {
            get {
                return ResourceManager.GetString("PackageUpdatesAvailable", resourceCulture);
            }
        }
        
        public static string ParameterAlt {
            get {
                return ResourceManager.GetString("ParameterAlt", resourceCulture);
            }
        }
        
        public static string ParameterCacheOnly {
            get {
                return ResourceManager.GetString("ParameterCacheOnly", resourceCulture);
            }
        }
        
        public static string ParameterCacheServer {
            get {
                return ResourceManager.GetString("ParameterCacheServer", resourceCulture);
            }
        }
        
        public static string ParameterColor {
            get {
                return ResourceManager.GetString("ParameterColor", resourceCulture);
            }
        }
        
        public static string ParameterColorBackground {
            get {
                return ResourceManager.GetString("ParameterColorBackground", resourceCulture);
            }
        }
        
        public static string ParameterCourse {
            get {
                return ResourceManager.GetString("ParameterCourse", resourceCulture);
            }
        }
        
        public static string ParameterDate {
            get {
                return ResourceManager.GetString("ParameterDate", resourceCulture);
            }
        }
        
        public static string ParameterLat {
            get {
                return ResourceManager.GetString("ParameterLat", resourceCulture);
            }
        }
        
        public static string ParameterLineWidth {
            get {
                return ResourceManager.GetString("ParameterLineWidth", resourceCulture);
            }
        }
        
        public static string ParameterLon {
            get {
                return ResourceManager.GetString("ParameterLon", resourceCulture);
            }
        }
        
        public static string ParameterMapAutorefresh {
            get {
                return ResourceManager.GetString("ParameterMapAutorefresh", resourceCulture);
            }
        }
        
        public static string ParameterServerOnly {
            get {
                return ResourceManager.GetString("ParameterServerOnly", resourceCulture);
            }
        }
        
        public static string ParameterSpeed {
            get {
                return ResourceManager.GetString("ParameterSpeed", resourceCulture);
            }
        }
        
        public static string ParameterSymbolSize {
            get {
                return ResourceManager.GetString("ParameterSymbolSize", resourceCulture);
            }
        }
        
        public static string ParameterTime {
            get {
                return ResourceManager.GetString("ParameterTime", resourceCulture);
            }
        }
        
        public static string ParameterVisibleInMap {
            get {
                return ResourceManager.GetString("ParameterVisibleInMap", resourceCulture);
            }
        }
        
        public static string ParamNext {
            get {
                return ResourceManager.GetString("ParamNext", resourceCulture);
            }
        }
        
        public static string ParamNumber {
            get {
                return ResourceManager.GetString("ParamNumber", resourceCulture);
            }
        }
        
        public static string ParamTileWifi {
            get {
                return ResourceManager.GetString("ParamTileWifi", resourceCulture);
            }
        }
        
        public static string PermissionLocationAlways {
            get {
                return ResourceManager.GetString("PermissionLocationAlways", resourceCulture);
            }
        }
        
        public static string PhotoAssign1 {
            get {
                return ResourceManager.GetString("PhotoAssign1", resourceCulture);
            }
        }
        
        public static string PhotoAssign2 {
            get {
                return ResourceManager.GetString("PhotoAssign2", resourceCulture);
            }
        }
        
        public static string PhotoAssignErr1 {
            get {
                return ResourceManager.GetString("PhotoAssignErr1", resourceCulture);
            }
        }
        
        public static string PhotoAssignErr2 {
            get {
                return ResourceManager.GetString("PhotoAssignErr2", resourceCulture);
            }
        }
        
        public static string PhotoAssignErr3 {
            get {
                return ResourceManager.GetString("PhotoAssignErr3", resourceCulture);
            }
        }
        
        public static string PhotoImport1 {
            get {
                return ResourceManager.GetString("PhotoImport1", resourceCulture);
            }
        }
        
        public static string PhotoImport2 {
            get {
                return ResourceManager.GetString("PhotoImport2", resourceCulture);
            }
        }
        
        public static string PhotoImportNewDb {
            get {
                return ResourceManager.GetString("PhotoImportNewDb", resourceCulture);
            }
        }
        
        public static string PhotoImportSelectFolder {
            get {
                return ResourceManager.GetString("PhotoImportSelectFolder", resourceCulture);
            }
        }
        
        public static string PhotoImportSelectPhotos {
            get {
                return ResourceManager.GetString("PhotoImportSelectPhotos", resourceCulture);
            }
        }
        
        public static string PhotoImportTable {
            get {
                return ResourceManager.GetString("PhotoImportTable", resourceCulture);
            }
        }
        
        public static string PhotoLoadOriginal {
            get {
                return ResourceManager.GetString("PhotoLoadOriginal", resourceCulture);
            }
        }
        
        public static string PhotoSettings1 {
            get {
                return ResourceManager.GetString("PhotoSettings1", resourceCulture);
            }
        }
        
        public static string PhotoSettings2 {
            get {
                return ResourceManager.GetString("PhotoSettings2", resourceCulture);
            }
        }
        
        public static string PhotoSettings3 {
            get {
                return ResourceManager.GetString("PhotoSettings3", resourceCulture);
            }
        }
        
        public static string PlanNewDrawing {
            get {
                return ResourceManager.GetString("PlanNewDrawing", resourceCulture);
            }
        }
        
        public static string PlanNewRoute {
            get {
                return ResourceManager.GetString("PlanNewRoute", resourceCulture);
            }
        }
        
        public static string PlanNewTrack {
            get {
                return ResourceManager.GetString("PlanNewTrack", resourceCulture);
            }
        }
        
        public static string PlanNewWps {
            get {
                return ResourceManager.GetString("PlanNewWps", resourceCulture);
            }
        }
        
        public static string PleaseRestartApp {
            get {
                return ResourceManager.GetString("PleaseRestartApp", resourceCulture);
            }
        }
        
        public static string PleaseRestartAppSetting {
            get {
                return ResourceManager.GetString("PleaseRestartAppSetting", resourceCulture);
            }
        }
        
        public static string PmDrawOnlySelected {
            get {
                return ResourceManager.GetString("PmDrawOnlySelected", resourceCulture);
            }
        }
        
        public static string PmTextGroupByDatasource {
            get {
                return ResourceManager.GetString("PmTextGroupByDatasource", resourceCulture);
            }
        }
        
        public static string PmTextGroupByDatatype {
            get {
                return ResourceManager.GetString("PmTextGroupByDatatype", resourceCulture);
            }
        }
        
        public static string PmTextHighlightSelectedInMap {
            get {
                return ResourceManager.GetString("PmTextHighlightSelectedInMap", resourceCulture);
            }
        }
        
        public static string PrintErrorTooMuch {
            get {
                return ResourceManager.GetString("PrintErrorTooMuch", resourceCulture);
            }
        }
        
        public static string Printersettings {
            get {
                return ResourceManager.GetString("Printersettings", resourceCulture);
            }
        }
        
        public static string Printing {
            get {
                return ResourceManager.GetString("Printing", resourceCulture);
            }
        }
        
        public static string PrintingSending {
            get {
                return ResourceManager.GetString("PrintingSending", resourceCulture);
            }
        }
        
        public static string PrintRecreateArea {
            get {
                return ResourceManager.GetString("PrintRecreateArea", resourceCulture);
            }
        }
        
        public static string ProfileHintVehicleBicycle {
            get {
                return ResourceManager.GetString("ProfileHintVehicleBicycle", resourceCulture);
            }
        }
        
        public static string ProfileHintVehicleHiking {
            get {
                return ResourceManager.GetString("ProfileHintVehicleHiking", resourceCulture);
            }
        }
        
        public static string ProfileHintVehicleMotorcycleCurvy {
            get {
                return ResourceManager.GetString("ProfileHintVehicleMotorcycleCurvy", resourceCulture);
            }
        }
        
        public static string ProfileHintVehicleMoutainbike {
            get {
                return ResourceManager.GetString("ProfileHintVehicleMoutainbike", resourceCulture);
            }
        }
        
        public static string ProfileHintVehicleRacebike {
            get {
                return ResourceManager.GetString("ProfileHintVehicleRacebike", resourceCulture);
            }
        }
        
        public static string ProfileHintVehicleScooter {
            get {
                return ResourceManager.GetString("ProfileHintVehicleScooter", resourceCulture);
            }
        }
        
        public static string ProfileHintVehicleSmallTruck {
            get {
                return ResourceManager.GetString("ProfileHintVehicleSmallTruck", resourceCulture);
            }
        }
        
        public static string ProfileHintVehicleTruck {
            get {
                return ResourceManager.GetString("ProfileHintVehicleTruck", resourceCulture);
            }
        }
        
        public static string ProfileHintVehicleWalking {
            get {
                return ResourceManager.GetString("ProfileHintVehicleWalking", resourceCulture);
            }
        }
        
        public static string ProjectLoadError {
            get {
                return ResourceManager.GetString("ProjectLoadError", resourceCulture);
            }
        }
        
        public static string Properties {
            get {
                return ResourceManager.GetString("Properties", resourceCulture);
            }
        }
        
        public static string QmrEstimations {
            get {
                return ResourceManager.GetString("QmrEstimations", resourceCulture);
            }
        }
        
        public static string QmrHint {
            get {
                return ResourceManager.GetString("QmrHint", resourceCulture);
            }
        }
        
        public static string QmrMergePbfs {
            get {
                return ResourceManager.GetString("QmrMergePbfs", resourceCulture);
            }
        }
        
        public static string QmrNew {
            get {
                return ResourceManager.GetString("QmrNew", resourceCulture);
            }
        }
        
        public static string QmrParameterContracted {
            get {
                return ResourceManager.GetString("QmrParameterContracted", resourceCulture);
            }
        }
        
        public static string QmrSelectPbf {
            get {
                return ResourceManager.GetString("QmrSelectPbf", resourceCulture);
            }
        }
    }
}
