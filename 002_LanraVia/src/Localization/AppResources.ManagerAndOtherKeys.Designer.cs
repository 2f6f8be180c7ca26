namespace LanraVia.Localization {
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc. This piece holds
    ///   the resource manager and culture, and the keys that the other pieces do not declare.
    /// </summary>
    public partial class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LanraVia.Localization.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string RoundTripStationsOrder {
            get {
                return ResourceManager.GetString("RoundTripStationsOrder", resourceCulture);
            }
        }
        
        public static string AccountActivateDemo {
            get {
                return ResourceManager.GetString("AccountActivateDemo", resourceCulture);
            }
        }
        
        public static string AccountArticleNoLicFound {
            get {
                return ResourceManager.GetString("AccountArticleNoLicFound", resourceCulture);
            }
        }
        
        public static string AccountAskGotoShop {
            get {
                return ResourceManager.GetString("AccountAskGotoShop", resourceCulture);
            }
        }
        
        public static string AccountFunctionNoLicFound {
            get {
                return ResourceManager.GetString("AccountFunctionNoLicFound", resourceCulture);
            }
        }
        
        public static string AccountImportHint1 {
            get {
                return ResourceManager.GetString("AccountImportHint1", resourceCulture);
            }
        }
        
        public static string AccountImportLic {
            get {
                return ResourceManager.GetString("AccountImportLic", resourceCulture);
            }
        }
        
        public static string AccountImportLic7Hint1 {
            get {
                return ResourceManager.GetString("AccountImportLic7Hint1", resourceCulture);
            }
        }
        
        public static string AccountManage {
            get {
                return ResourceManager.GetString("AccountManage", resourceCulture);
            }
        }
        
        public static string AccountManualImport {
            get {
                return ResourceManager.GetString("AccountManualImport", resourceCulture);
            }
        }
        
        public static string AccountManualImportHint1 {
            get {
                return ResourceManager.GetString("AccountManualImportHint1", resourceCulture);
            }
        }
        
        public static string AccountMyLicenses {
            get {
                return ResourceManager.GetString("AccountMyLicenses", resourceCulture);
            }
        }
        
        public static string AccountNewArticleNotActivated {
            get {
                return ResourceManager.GetString("AccountNewArticleNotActivated", resourceCulture);
            }
        }
        
        public static string AccountNotActivatedHint {
            get {
                return ResourceManager.GetString("AccountNotActivatedHint", resourceCulture);
            }
        }
        
        public static string AccountQvxVersionNeededForFunktion {
            get {
                return ResourceManager.GetString("AccountQvxVersionNeededForFunktion", resourceCulture);
            }
        }
        
        public static string AccountReadLic7 {
            get {
                return ResourceManager.GetString("AccountReadLic7", resourceCulture);
            }
        }
        
        public static string AccountTheseArticlesAreNew {
            get {
                return ResourceManager.GetString("AccountTheseArticlesAreNew", resourceCulture);
            }
        }
        
        public static string AccountThisArticleIsNew {
            get {
                return ResourceManager.GetString("AccountThisArticleIsNew", resourceCulture);
            }
        }
        
        public static string AccountVerify {
            get {
                return ResourceManager.GetString("AccountVerify", resourceCulture);
            }
        }
        
        public static string AccountVerifyHint1 {
            get {
                return ResourceManager.GetString("AccountVerifyHint1", resourceCulture);
            }
        }
        
        public static string AccountWelcome {
            get {
                return ResourceManager.GetString("AccountWelcome", resourceCulture);
            }
        }
        
        public static string AccountWelcomeNoDemoNoMaps {
            get {
                return ResourceManager.GetString("AccountWelcomeNoDemoNoMaps", resourceCulture);
            }
        }
        
        public static string Accounts {
            get {
                return ResourceManager.GetString("Accounts", resourceCulture);
            }
        }
        
        public static string ActivateAppTitle {
            get {
                return ResourceManager.GetString("ActivateAppTitle", resourceCulture);
            }
        }
        
        public static string ActivateCountWaiting {
            get {
                return ResourceManager.GetString("ActivateCountWaiting", resourceCulture);
            }
        }
        
        public static string ActiveTableActivate {
            get {
                return ResourceManager.GetString("ActiveTableActivate", resourceCulture);
            }
        }
        
        public static string ActiveTableActiveMark {
            get {
                return ResourceManager.GetString("ActiveTableActiveMark", resourceCulture);
            }
        }
        
        public static string ActiveTableShortcut {
            get {
                return ResourceManager.GetString("ActiveTableShortcut", resourceCulture);
            }
        }
        
        public static string ActiveTableTooltip {
            get {
                return ResourceManager.GetString("ActiveTableTooltip", resourceCulture);
            }
        }
        
        public static string AddToDrawing {
            get {
                return ResourceManager.GetString("AddToDrawing", resourceCulture);
            }
        }
        
        public static string AddToRoute {
            get {
                return ResourceManager.GetString("AddToRoute", resourceCulture);
            }
        }
        
        public static string AddToTrack {
            get {
                return ResourceManager.GetString("AddToTrack", resourceCulture);
            }
        }
        
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        public static string AppBarCopy {
            get {
                return ResourceManager.GetString("AppBarCopy", resourceCulture);
            }
        }
        
        public static string AppBarCut {
            get {
                return ResourceManager.GetString("AppBarCut", resourceCulture);
            }
        }
        
        public static string AppBarDeleteButtonText {
            get {
                return ResourceManager.GetString("AppBarDeleteButtonText", resourceCulture);
            }
        }
        
        public static string AppBarDuplicate {
            get {
                return ResourceManager.GetString("AppBarDuplicate", resourceCulture);
            }
        }
        
        public static string AppBarNewText {
            get {
                return ResourceManager.GetString("AppBarNewText", resourceCulture);
            }
        }
        
        public static string AppBarOptionsText {
            get {
                return ResourceManager.GetString("AppBarOptionsText", resourceCulture);
            }
        }
        
        public static string AppBarPaste {
            get {
                return ResourceManager.GetString("AppBarPaste", resourceCulture);
            }
        }
        
        public static string AppBarSaveText {
            get {
                return ResourceManager.GetString("AppBarSaveText", resourceCulture);
            }
        }
        
        public static string AppBarSelect {
            get {
                return ResourceManager.GetString("AppBarSelect", resourceCulture);
            }
        }
        
        public static string AppUI {
            get {
                return ResourceManager.GetString("AppUI", resourceCulture);
            }
        }
        
        public static string AppendToRoute {
            get {
                return ResourceManager.GetString("AppendToRoute", resourceCulture);
            }
        }
        
        public static string AroundMapCenter {
            get {
                return ResourceManager.GetString("AroundMapCenter", resourceCulture);
            }
        }
        
        public static string ArrangeHorizonzal {
            get {
                return ResourceManager.GetString("ArrangeHorizonzal", resourceCulture);
            }
        }
        
        public static string ArrangeIn {
            get {
                return ResourceManager.GetString("ArrangeIn", resourceCulture);
            }
        }
        
        public static string ArrangeTabs {
            get {
                return ResourceManager.GetString("ArrangeTabs", resourceCulture);
            }
        }
        
        public static string ArrangeVertical {
            get {
                return ResourceManager.GetString("ArrangeVertical", resourceCulture);
            }
        }
        
        public static string ArticleNo {
            get {
                return ResourceManager.GetString("ArticleNo", resourceCulture);
            }
        }
        
        public static string AskDeleteRelatedMapfiles {
            get {
                return ResourceManager.GetString("AskDeleteRelatedMapfiles", resourceCulture);
            }
        }
        
        public static string AskMoreFiles {
            get {
                return ResourceManager.GetString("AskMoreFiles", resourceCulture);
            }
        }
        
        public static string AskNewProject {
            get {
                return ResourceManager.GetString("AskNewProject", resourceCulture);
            }
        }
        
        public static string AskSaveChanged {
            get {
                return ResourceManager.GetString("AskSaveChanged", resourceCulture);
            }
        }
        
        public static string Backup {
            get {
                return ResourceManager.GetString("Backup", resourceCulture);
            }
        }
        
        public static string Be {
            get {
                return ResourceManager.GetString("Be", resourceCulture);
            }
        }
        
        public static string BratetoAboInput {
            get {
                return ResourceManager.GetString("BratetoAboInput", resourceCulture);
            }
        }
        
        public static string CalculatingExportsize {
            get {
                return ResourceManager.GetString("CalculatingExportsize", resourceCulture);
            }
        }
        
        public static string CheckingForOpenDBsBeforeBackup {
            get {
                return ResourceManager.GetString("CheckingForOpenDBsBeforeBackup", resourceCulture);
            }
        }
        
        public static string ColumnNumber {
            get {
                return ResourceManager.GetString("ColumnNumber", resourceCulture);
            }
        }
        
        public static string ColumnProj4 {
            get {
                return ResourceManager.GetString("ColumnProj4", resourceCulture);
            }
        }
        
        public static string ColumnRadius {
            get {
                return ResourceManager.GetString("ColumnRadius", resourceCulture);
            }
        }
        
        public static string ColumnUsedForTiles {
            get {
                return ResourceManager.GetString("ColumnUsedForTiles", resourceCulture);
            }
        }
        
        public static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        
        public static string CopyUrl {
            get {
                return ResourceManager.GetString("CopyUrl", resourceCulture);
            }
        }
        
        public static string CrossCursor {
            get {
                return ResourceManager.GetString("CrossCursor", resourceCulture);
            }
        }
        
        public static string Cursorlocation {
            get {
                return ResourceManager.GetString("Cursorlocation", resourceCulture);
            }
        }
        
        public static string DateQvNameCat {
            get {
                return ResourceManager.GetString("DateQvNameCat", resourceCulture);
            }
        }
        
        public static string DbCountLimitationFmt {
            get {
                return ResourceManager.GetString("DbCountLimitationFmt", resourceCulture);
            }
        }
        
        public static string DestImageAxportRasterImage {
            get {
                return ResourceManager.GetString("DestImageAxportRasterImage", resourceCulture);
            }
        }
        
        public static string DialogButtonCancel {
            get {
                return ResourceManager.GetString("DialogButtonCancel", resourceCulture);
            }
        }
        
        public static string DialogSearch {
            get {
                return ResourceManager.GetString("DialogSearch", resourceCulture);
            }
        }
        
        public static string DrawingPolygon {
            get {
                return ResourceManager.GetString("DrawingPolygon", resourceCulture);
            }
        }
        
        public static string DrawingSymbol {
            get {
                return ResourceManager.GetString("DrawingSymbol", resourceCulture);
            }
        }
        
        public static string ErrorFilenameIsEmpty {
            get {
                return ResourceManager.GetString("ErrorFilenameIsEmpty", resourceCulture);
            }
        }
        
        public static string ErrorLoadingFile2 {
            get {
                return ResourceManager.GetString("ErrorLoadingFile2", resourceCulture);
            }
        }
        
        public static string ExpireDate {
            get {
                return ResourceManager.GetString("ExpireDate", resourceCulture);
            }
        }
        
        public static string ExpireDaysLeft {
            get {
                return ResourceManager.GetString("ExpireDaysLeft", resourceCulture);
            }
        }
        
        public static string ExpireExpired {
            get {
                return ResourceManager.GetString("ExpireExpired", resourceCulture);
            }
        }
        
        public static string ExpireValidUntil {
            get {
                return ResourceManager.GetString("ExpireValidUntil", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string ExportFillupRoutepoints {
            get {
                return ResourceManager.GetString("ExportFillupRoutepoints", resourceCulture);
            }
        }
        
        public static string ExportFillupRwpsAsk {
            get {
                return ResourceManager.GetString("ExportFillupRwpsAsk", resourceCulture);
            }
        }
        
        public static string ExportRouteCapabilities {
            get {
                return ResourceManager.GetString("ExportRouteCapabilities", resourceCulture);
            }
        }
        
        public static string ExportSeparateFiles {
            get {
                return ResourceManager.GetString("ExportSeparateFiles", resourceCulture);
            }
        }
        
        public static string ExportToGpxFile {
            get {
                return ResourceManager.GetString("ExportToGpxFile", resourceCulture);
            }
        }
        
        public static string ExportToImage {
            get {
                return ResourceManager.GetString("ExportToImage", resourceCulture);
            }
        }
        
        public static string FileFilterPicture {
            get {
                return ResourceManager.GetString("FileFilterPicture", resourceCulture);
            }
        }
        
        public static string Fill {
            get {
                return ResourceManager.GetString("Fill", resourceCulture);
            }
        }
        
        public static string FillDatabase {
            get {
                return ResourceManager.GetString("FillDatabase", resourceCulture);
            }
        }
        
        public static string Filter_ {
            get {
                return ResourceManager.GetString("Filter_", resourceCulture);
            }
        }
        
        public static string FindAddressHint1 {
            get {
                return ResourceManager.GetString("FindAddressHint1", resourceCulture);
            }
        }
        
        public static string FindAll {
            get {
                return ResourceManager.GetString("FindAll", resourceCulture);
            }
        }
        
        public static string FindAreaCursor {
            get {
                return ResourceManager.GetString("FindAreaCursor", resourceCulture);
            }
        }
        
        public static string FindAreaLocation {
            get {
                return ResourceManager.GetString("FindAreaLocation", resourceCulture);
            }
        }
        
        public static string FindAreaMapdetail {
            get {
                return ResourceManager.GetString("FindAreaMapdetail", resourceCulture);
            }
        }
        
        public static string FindAreaWorld {
            get {
                return ResourceManager.GetString("FindAreaWorld", resourceCulture);
            }
        }
        
        public static string FindBusy {
            get {
                return ResourceManager.GetString("FindBusy", resourceCulture);
            }
        }
        
        public static string FindCursor {
            get {
                return ResourceManager.GetString("FindCursor", resourceCulture);
            }
        }
        
        public static string FindHintWhatWhere {
            get {
                return ResourceManager.GetString("FindHintWhatWhere", resourceCulture);
            }
        }
        
        public static string FindHits {
            get {
                return ResourceManager.GetString("FindHits", resourceCulture);
            }
        }
        
        public static string FindOptions {
            get {
                return ResourceManager.GetString("FindOptions", resourceCulture);
            }
        }
        
        public static string FindOtherMapsHint {
            get {
                return ResourceManager.GetString("FindOtherMapsHint", resourceCulture);
            }
        }
        
        public static string FindRegion {
            get {
                return ResourceManager.GetString("FindRegion", resourceCulture);
            }
        }
        
        public static string FindSpecFilter {
            get {
                return ResourceManager.GetString("FindSpecFilter", resourceCulture);
            }
        }
        
        public static string FindTooMuch {
            get {
                return ResourceManager.GetString("FindTooMuch", resourceCulture);
            }
        }
        
        public static string FindWhat {
            get {
                return ResourceManager.GetString("FindWhat", resourceCulture);
            }
        }
        
        public static string FindWhere {
            get {
                return ResourceManager.GetString("FindWhere", resourceCulture);
            }
        }
        
        public static string FindWhichFields {
            get {
                return ResourceManager.GetString("FindWhichFields", resourceCulture);
            }
        }
        
        public static string FontSize {
            get {
                return ResourceManager.GetString("FontSize", resourceCulture);
            }
        }
        
        public static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        public static string FreeLine {
            get {
                return ResourceManager.GetString("FreeLine", resourceCulture);
            }
        }
        
        public static string FrmFavoriteSearch {
            get {
                return ResourceManager.GetString("FrmFavoriteSearch", resourceCulture);
            }
        }
        
        public static string FtpActivateServer {
            get {
                return ResourceManager.GetString("FtpActivateServer", resourceCulture);
            }
        }
        
        public static string FtpHintLanravia {
            get {
                return ResourceManager.GetString("FtpHintLanravia", resourceCulture);
            }
        }
        
        public static string FtpPort {
            get {
                return ResourceManager.GetString("FtpPort", resourceCulture);
            }
        }
        
        public static string FtpServer {
            get {
                return ResourceManager.GetString("FtpServer", resourceCulture);
            }
        }
        
        public static string FtpSetup {
            get {
                return ResourceManager.GetString("FtpSetup", resourceCulture);
            }
        }
        
        public static string FtpSetup_help {
            get {
                return ResourceManager.GetString("FtpSetup_help", resourceCulture);
            }
        }
        
        public static string FtpUser {
            get {
                return ResourceManager.GetString("FtpUser", resourceCulture);
            }
        }
        
        public static string FullscreenFolderDocuments {
            get {
                return ResourceManager.GetString("FullscreenFolderDocuments", resourceCulture);
            }
        }
        
        public static string FullscreenImage {
            get {
                return ResourceManager.GetString("FullscreenImage", resourceCulture);
            }
        }
        
        public static string GECopyFirst {
            get {
                return ResourceManager.GetString("GECopyFirst", resourceCulture);
            }
        }
        
        public static string GarminExportOptions {
            get {
                return ResourceManager.GetString("GarminExportOptions", resourceCulture);
            }
        }
        
        public static string GetElevetion {
            get {
                return ResourceManager.GetString("GetElevetion", resourceCulture);
            }
        }
        
        public static string Global_Export {
            get {
                return ResourceManager.GetString("Global_Export", resourceCulture);
            }
        }
        
        public static string GpsComBaud {
            get {
                return ResourceManager.GetString("GpsComBaud", resourceCulture);
            }
        }
        
        public static string GpsComPort {
            get {
                return ResourceManager.GetString("GpsComPort", resourceCulture);
            }
        }
        
        public static string GpsDeviceDisconnected {
            get {
                return ResourceManager.GetString("GpsDeviceDisconnected", resourceCulture);
            }
        }
        
        public static string GpsDeviceReconnected {
            get {
                return ResourceManager.GetString("GpsDeviceReconnected", resourceCulture);
            }
        }
        
        public static string GpsInactiveTitle {
            get {
                return ResourceManager.GetString("GpsInactiveTitle", resourceCulture);
            }
        }
        
        public static string GpsInfo {
            get {
                return ResourceManager.GetString("GpsInfo", resourceCulture);
            }
        }
        
        public static string GpsNavi {
            get {
                return ResourceManager.GetString("GpsNavi", resourceCulture);
            }
        }
        
        public static string GpsNotFound {
            get {
                return ResourceManager.GetString("GpsNotFound", resourceCulture);
            }
        }
        
        public static string HeighModelMenu {
            get {
                return ResourceManager.GetString("HeighModelMenu", resourceCulture);
            }
        }
        
        public static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }
        
        public static string HelpCoordinateUnexpected {
            get {
                return ResourceManager.GetString("HelpCoordinateUnexpected", resourceCulture);
            }
        }
        
        public static string HelpPageTitle {
            get {
                return ResourceManager.GetString("HelpPageTitle", resourceCulture);
            }
        }
        
        public static string ImportFilesI {
            get {
                return ResourceManager.GetString("ImportFilesI", resourceCulture);
            }
        }
        
        public static string ImportGps {
            get {
                return ResourceManager.GetString("ImportGps", resourceCulture);
            }
        }
        
        public static string ImportHasErrorMessage {
            get {
                return ResourceManager.GetString("ImportHasErrorMessage", resourceCulture);
            }
        }
        
        public static string ImportNothingFound {
            get {
                return ResourceManager.GetString("ImportNothingFound", resourceCulture);
            }
        }
        
        public static string ImportOtherTypes {
            get {
                return ResourceManager.GetString("ImportOtherTypes", resourceCulture);
            }
        }
        
        public static string ImportSaveHint {
            get {
                return ResourceManager.GetString("ImportSaveHint", resourceCulture);
            }
        }
        
        public static string ImportSelectFile {
            get {
                return ResourceManager.GetString("ImportSelectFile", resourceCulture);
            }
        }
        
        public static string ImportSelectFolder {
            get {
                return ResourceManager.GetString("ImportSelectFolder", resourceCulture);
            }
        }
        
        public static string ImportSuccessful {
            get {
                return ResourceManager.GetString("ImportSuccessful", resourceCulture);
            }
        }
        
        public static string Importing {
            get {
                return ResourceManager.GetString("Importing", resourceCulture);
            }
        }
        
        public static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        public static string Info_ {
            get {
                return ResourceManager.GetString("Info_", resourceCulture);
            }
        }
        
        public static string InitialZoom {
            get {
                return ResourceManager.GetString("InitialZoom", resourceCulture);
            }
        }
        
        public static string InputNotification {
            get {
                return ResourceManager.GetString("InputNotification", resourceCulture);
            }
        }
        
        public static string Itinero {
            get {
                return ResourceManager.GetString("Itinero", resourceCulture);
            }
        }
        
        public static string KmlExportDownloadTrack {
            get {
                return ResourceManager.GetString("KmlExportDownloadTrack", resourceCulture);
            }
        }
        
        public static string Lab_Scr_Setting_GpsConnect {
            get {
                return ResourceManager.GetString("Lab_Scr_Setting_GpsConnect", resourceCulture);
            }
        }
        
        public static string Lab_Title_Instructions {
            get {
                return ResourceManager.GetString("Lab_Title_Instructions", resourceCulture);
            }
        }
        
        public static string Lab_scr_ProftTitle {
            get {
                return ResourceManager.GetString("Lab_scr_ProftTitle", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_ConnectedWith {
            get {
                return ResourceManager.GetString("Lab_scr_navi_ConnectedWith", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_Course {
            get {
                return ResourceManager.GetString("Lab_scr_navi_Course", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_Favorites {
            get {
                return ResourceManager.GetString("Lab_scr_navi_Favorites", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_PositionAccuracy {
            get {
                return ResourceManager.GetString("Lab_scr_navi_PositionAccuracy", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_PositionElevation {
            get {
                return ResourceManager.GetString("Lab_scr_navi_PositionElevation", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_SatellitesUsed {
            get {
                return ResourceManager.GetString("Lab_scr_navi_SatellitesUsed", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_TargetElevation {
            get {
                return ResourceManager.GetString("Lab_scr_navi_TargetElevation", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_TargetElevationOpen {
            get {
                return ResourceManager.GetString("Lab_scr_navi_TargetElevationOpen", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_TargetElevationSrtm {
            get {
                return ResourceManager.GetString("Lab_scr_navi_TargetElevationSrtm", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_TargetLatLong {
            get {
                return ResourceManager.GetString("Lab_scr_navi_TargetLatLong", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_TimeRemaining {
            get {
                return ResourceManager.GetString("Lab_scr_navi_TimeRemaining", resourceCulture);
            }
        }
        
        public static string Lab_scr_navi_gpsTurnedOff {
            get {
                return ResourceManager.GetString("Lab_scr_navi_gpsTurnedOff", resourceCulture);
            }
        }
        
        public static string Label {
            get {
                return ResourceManager.GetString("Label", resourceCulture);
            }
        }
        
        public static string LabelCopyFromMap {
            get {
                return ResourceManager.GetString("LabelCopyFromMap", resourceCulture);
            }
        }
        
        public static string LabelImageFormat {
            get {
                return ResourceManager.GetString("LabelImageFormat", resourceCulture);
            }
        }
        
        public static string LabelMinExportLevel {
            get {
                return ResourceManager.GetString("LabelMinExportLevel", resourceCulture);
            }
        }
        
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        public static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        public static string LegendHint1 {
            get {
                return ResourceManager.GetString("LegendHint1", resourceCulture);
            }
        }
        
        public static string LegendShowOnLoad {
            get {
                return ResourceManager.GetString("LegendShowOnLoad", resourceCulture);
            }
        }
        
        public static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }
        
        public static string LicDeactivateAllDevices {
            get {
                return ResourceManager.GetString("LicDeactivateAllDevices", resourceCulture);
            }
        }
        
        public static string LicDeactivateAllThisDevice {
            get {
                return ResourceManager.GetString("LicDeactivateAllThisDevice", resourceCulture);
            }
        }
        
        public static string LicDeactivateMenuAll {
            get {
                return ResourceManager.GetString("LicDeactivateMenuAll", resourceCulture);
            }
        }
        
        public static string LicDeactivateMenuThis {
            get {
                return ResourceManager.GetString("LicDeactivateMenuThis", resourceCulture);
            }
        }
        
        public static string LinkEnter {
            get {
                return ResourceManager.GetString("LinkEnter", resourceCulture);
            }
        }
        
        public static string LinkEnterAsk {
            get {
                return ResourceManager.GetString("LinkEnterAsk", resourceCulture);
            }
        }
        
        public static string Links {
            get {
                return ResourceManager.GetString("Links", resourceCulture);
            }
        }
        
        public static string M_DoneSuccess {
            get {
                return ResourceManager.GetString("M_DoneSuccess", resourceCulture);
            }
        }
        
        public static string MainSettingsPageTitle {
            get {
                return ResourceManager.GetString("MainSettingsPageTitle", resourceCulture);
            }
        }
        
        public static string Map {
            get {
                return ResourceManager.GetString("Map", resourceCulture);
            }
        }
        
        public static string MapDisplayTraffic {
            get {
                return ResourceManager.GetString("MapDisplayTraffic", resourceCulture);
            }
        }
        
        public static string MapExport {
            get {
                return ResourceManager.GetString("MapExport", resourceCulture);
            }
        }
        
        public static string MapExportWemIcon {
            get {
                return ResourceManager.GetString("MapExportWemIcon", resourceCulture);
            }
        }
        
        public static string MapPttGarminExportInfo {
            get {
                return ResourceManager.GetString("MapPttGarminExportInfo", resourceCulture);
            }
        }
        
        public static string MapUrlPattern1 {
            get {
                return ResourceManager.GetString("MapUrlPattern1", resourceCulture);
            }
        }
        
        public static string Maps {
            get {
                return ResourceManager.GetString("Maps", resourceCulture);
            }
        }
        
        public static string MasterMapFormat {
            get {
                return ResourceManager.GetString("MasterMapFormat", resourceCulture);
            }
        }
        
        public static string MasterMapTile {
            get {
                return ResourceManager.GetString("MasterMapTile", resourceCulture);
            }
        }
        
        public static string MaxZoomLevelUrl {
            get {
                return ResourceManager.GetString("MaxZoomLevelUrl", resourceCulture);
            }
        }
        
        public static string MsgClickToUpdate {
            get {
                return ResourceManager.GetString("MsgClickToUpdate", resourceCulture);
            }
        }
        
        public static string Names {
            get {
                return ResourceManager.GetString("Names", resourceCulture);
            }
        }
        
        public static string NaviOfflineDataPicker {
            get {
                return ResourceManager.GetString("NaviOfflineDataPicker", resourceCulture);
            }
        }
        
        public static string NetDropHelp1 {
            get {
                return ResourceManager.GetString("NetDropHelp1", resourceCulture);
            }
        }
        
        public static string NetTextCacheDelete {
            get {
                return ResourceManager.GetString("NetTextCacheDelete", resourceCulture);
            }
        }
        
        public static string NetTextCacheInfoExplain2 {
            get {
                return ResourceManager.GetString("NetTextCacheInfoExplain2", resourceCulture);
            }
        }
        
        public static string NetTextCacheMissing {
            get {
                return ResourceManager.GetString("NetTextCacheMissing", resourceCulture);
            }
        }
        
        public static string NetTextEnableMapCacheFill {
            get {
                return ResourceManager.GetString("NetTextEnableMapCacheFill", resourceCulture);
            }
        }
        
        public static string NetTextMapCacheInformation {
            get {
                return ResourceManager.GetString("NetTextMapCacheInformation", resourceCulture);
            }
        }
        
        public static string NextViewCommand {
            get {
                return ResourceManager.GetString("NextViewCommand", resourceCulture);
            }
        }
        
        public static string NextViewCommandToolTip {
            get {
                return ResourceManager.GetString("NextViewCommandToolTip", resourceCulture);
            }
        }
        
        public static string Noexportablemarksfounderror {
            get {
                return ResourceManager.GetString("Noexportablemarksfounderror", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static string Only {
            get {
                return ResourceManager.GetString("Only", resourceCulture);
            }
        }
        
        public static string Options2 {
            get {
                return ResourceManager.GetString("Options2", resourceCulture);
            }
        }
        
        public static string OssInactive {
            get {
                return ResourceManager.GetString("OssInactive", resourceCulture);
            }
        }
        
        public static string ParameterCacheMode {
            get {
                return ResourceManager.GetString("ParameterCacheMode", resourceCulture);
            }
        }
        
        public static string ParameterInfo {
            get {
                return ResourceManager.GetString("ParameterInfo", resourceCulture);
            }
        }
        
        public static string ParameterMapCacheClosePreview {
            get {
                return ResourceManager.GetString("ParameterMapCacheClosePreview", resourceCulture);
            }
        }
        
        public static string ParameterTemp {
            get {
                return ResourceManager.GetString("ParameterTemp", resourceCulture);
            }
        }
        
        public static string ParameterTransCircle {
            get {
                return ResourceManager.GetString("ParameterTransCircle", resourceCulture);
            }
        }
        
        public static string PhotoSettingImportSubfolders {
            get {
                return ResourceManager.GetString("PhotoSettingImportSubfolders", resourceCulture);
            }
        }
        
        public static string PreviousViewCommand {
            get {
                return ResourceManager.GetString("PreviousViewCommand", resourceCulture);
            }
        }
        
        public static string PreviousViewCommandToolTip {
            get {
                return ResourceManager.GetString("PreviousViewCommandToolTip", resourceCulture);
            }
        }
        
        public static string PrintingInvalidPrintableArea {
            get {
                return ResourceManager.GetString("PrintingInvalidPrintableArea", resourceCulture);
            }
        }
        
        public static string PrintingPrintablePage {
            get {
                return ResourceManager.GetString("PrintingPrintablePage", resourceCulture);
            }
        }
        
        public static string Question {
            get {
                return ResourceManager.GetString("Question", resourceCulture);
            }
        }
        
        public static string RasterTileLevel {
            get {
                return ResourceManager.GetString("RasterTileLevel", resourceCulture);
            }
        }
        
        public static string RecalculateCursor {
            get {
                return ResourceManager.GetString("RecalculateCursor", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string Rename {
            get {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }
        
        public static string RetrievingDataBase {
            get {
                return ResourceManager.GetString("RetrievingDataBase", resourceCulture);
            }
        }
        
        public static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }
        
        public static string RouteOptimizeSub {
            get {
                return ResourceManager.GetString("RouteOptimizeSub", resourceCulture);
            }
        }
        
        public static string RouteStatistic {
            get {
                return ResourceManager.GetString("RouteStatistic", resourceCulture);
            }
        }
        
        public static string RoutesPins {
            get {
                return ResourceManager.GetString("RoutesPins", resourceCulture);
            }
        }
        
        public static string SaveInDbText {
            get {
                return ResourceManager.GetString("SaveInDbText", resourceCulture);
            }
        }
        
        public static string ScaleFactorTo {
            get {
                return ResourceManager.GetString("ScaleFactorTo", resourceCulture);
            }
        }
        
        public static string SearchResults {
            get {
                return ResourceManager.GetString("SearchResults", resourceCulture);
            }
        }
        
        public static string Seperator {
            get {
                return ResourceManager.GetString("Seperator", resourceCulture);
            }
        }
        
        public static string ServerToSearch {
            get {
                return ResourceManager.GetString("ServerToSearch", resourceCulture);
            }
        }
        
        public static string SettingDemElevationFactor {
            get {
                return ResourceManager.GetString("SettingDemElevationFactor", resourceCulture);
            }
        }
        
        public static string SettingMaxoutputitems {
            get {
                return ResourceManager.GetString("SettingMaxoutputitems", resourceCulture);
            }
        }
        
        public static string SettingUnits {
            get {
                return ResourceManager.GetString("SettingUnits", resourceCulture);
            }
        }
        
        public static string SettingWaitBefore {
            get {
                return ResourceManager.GetString("SettingWaitBefore", resourceCulture);
            }
        }
        
        public static string SettingsCloudKeepCredentials {
            get {
                return ResourceManager.GetString("SettingsCloudKeepCredentials", resourceCulture);
            }
        }
        
        public static string SettingsGpsAutoPortScan {
            get {
                return ResourceManager.GetString("SettingsGpsAutoPortScan", resourceCulture);
            }
        }
        
        public static string SettingsGpsIgnoreSensor {
            get {
                return ResourceManager.GetString("SettingsGpsIgnoreSensor", resourceCulture);
            }
        }
        
        public static string SettingsGpsLogNmea {
            get {
                return ResourceManager.GetString("SettingsGpsLogNmea", resourceCulture);
            }
        }
        
        public static string SettingsNaviAutoRecalc {
            get {
                return ResourceManager.GetString("SettingsNaviAutoRecalc", resourceCulture);
            }
        }
        
        public static string SettingsXplorerBackupDays {
            get {
                return ResourceManager.GetString("SettingsXplorerBackupDays", resourceCulture);
            }
        }
        
        public static string SettingsXplorerTextTreelWrapping {
            get {
                return ResourceManager.GetString("SettingsXplorerTextTreelWrapping", resourceCulture);
            }
        }
        
        public static string SettingsXplorerVacuum {
            get {
                return ResourceManager.GetString("SettingsXplorerVacuum", resourceCulture);
            }
        }
        
        public static string ShareConnecting {
            get {
                return ResourceManager.GetString("ShareConnecting", resourceCulture);
            }
        }
        
        public static string ShareIntervallSec {
            get {
                return ResourceManager.GetString("ShareIntervallSec", resourceCulture);
            }
        }
        
        public static string ShareMyLocation {
            get {
                return ResourceManager.GetString("ShareMyLocation", resourceCulture);
            }
        }
        
        public static string ShareNow {
            get {
                return ResourceManager.GetString("ShareNow", resourceCulture);
            }
        }
        
        public static string SharedHint2 {
            get {
                return ResourceManager.GetString("SharedHint2", resourceCulture);
            }
        }
        
        public static string SharedKeys {
            get {
                return ResourceManager.GetString("SharedKeys", resourceCulture);
            }
        }
        
        public static string SharedNewLocationSayName {
            get {
                return ResourceManager.GetString("SharedNewLocationSayName", resourceCulture);
            }
        }
        
        public static string SizeExtraLarge {
            get {
                return ResourceManager.GetString("SizeExtraLarge", resourceCulture);
            }
        }
        
        public static string SizeLarge {
            get {
                return ResourceManager.GetString("SizeLarge", resourceCulture);
            }
        }
        
        public static string SizeNormal {
            get {
                return ResourceManager.GetString("SizeNormal", resourceCulture);
            }
        }
        
        public static string SizeSmall {
            get {
                return ResourceManager.GetString("SizeSmall", resourceCulture);
            }
        }
        
        public static string SizeToolbarButtons {
            get {
                return ResourceManager.GetString("SizeToolbarButtons", resourceCulture);
            }
        }
        
        public static string SortAZ {
            get {
                return ResourceManager.GetString("SortAZ", resourceCulture);
            }
        }
        
        public static string SortBy {
            get {
                return ResourceManager.GetString("SortBy", resourceCulture);
            }
        }
        
        public static string SortNewer {
            get {
                return ResourceManager.GetString("SortNewer", resourceCulture);
            }
        }
        
        public static string SortOlder {
            get {
                return ResourceManager.GetString("SortOlder", resourceCulture);
            }
        }
        
        public static string SortZA {
            get {
                return ResourceManager.GetString("SortZA", resourceCulture);
            }
        }
        
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        public static string StartImport {
            get {
                return ResourceManager.GetString("StartImport", resourceCulture);
            }
        }
        
        public static string StartNewRouteHere {
            get {
                return ResourceManager.GetString("StartNewRouteHere", resourceCulture);
            }
        }
        
        public static string StopButton {
            get {
                return ResourceManager.GetString("StopButton", resourceCulture);
            }
        }
        
        public static string Stopped {
            get {
                return ResourceManager.GetString("Stopped", resourceCulture);
            }
        }
        
        public static string StyleApplyDefault {
            get {
                return ResourceManager.GetString("StyleApplyDefault", resourceCulture);
            }
        }
        
        public static string StylePageTitle {
            get {
                return ResourceManager.GetString("StylePageTitle", resourceCulture);
            }
        }
        
        public static string SubFolderName {
            get {
                return ResourceManager.GetString("SubFolderName", resourceCulture);
            }
        }
        
        public static string SupportEmailHint {
            get {
                return ResourceManager.GetString("SupportEmailHint", resourceCulture);
            }
        }
        
        public static string SupportEmailPleaseAddHere {
            get {
                return ResourceManager.GetString("SupportEmailPleaseAddHere", resourceCulture);
            }
        }
        
        public static string TableChangeCommand {
            get {
                return ResourceManager.GetString("TableChangeCommand", resourceCulture);
            }
        }
        
        public static string TableSelect {
            get {
                return ResourceManager.GetString("TableSelect", resourceCulture);
            }
        }
        
        public static string TableSelectHint {
            get {
                return ResourceManager.GetString("TableSelectHint", resourceCulture);
            }
        }
        
        public static string TableSetDefault {
            get {
                return ResourceManager.GetString("TableSetDefault", resourceCulture);
            }
        }
        
        public static string TariffMapZoom {
            get {
                return ResourceManager.GetString("TariffMapZoom", resourceCulture);
            }
        }
        
        public static string Test {
            get {
                return ResourceManager.GetString("Test", resourceCulture);
            }
        }
        
        public static string TextAccount {
            get {
                return ResourceManager.GetString("TextAccount", resourceCulture);
            }
        }
        
        public static string TextAddress {
            get {
                return ResourceManager.GetString("TextAddress", resourceCulture);
            }
        }
        
        public static string TextAll {
            get {
                return ResourceManager.GetString("TextAll", resourceCulture);
            }
        }
        
        public static string TextAllPOIsInRadius {
            get {
                return ResourceManager.GetString("TextAllPOIsInRadius", resourceCulture);
            }
        }
        
        public static string TextAltitude {
            get {
                return ResourceManager.GetString("TextAltitude", resourceCulture);
            }
        }
        
        public static string TextApp {
            get {
                return ResourceManager.GetString("TextApp", resourceCulture);
            }
        }
        
        public static string TextArea {
            get {
                return ResourceManager.GetString("TextArea", resourceCulture);
            }
        }
        
        public static string TextAutomatic {
            get {
                return ResourceManager.GetString("TextAutomatic", resourceCulture);
            }
        }
        
        public static string TextAvoid {
            get {
                return ResourceManager.GetString("TextAvoid", resourceCulture);
            }
        }
        
        public static string TextAxis {
            get {
                return ResourceManager.GetString("TextAxis", resourceCulture);
            }
        }
        
        public static string TextBackup {
            get {
                return ResourceManager.GetString("TextBackup", resourceCulture);
            }
        }
        
        public static string TextCacheFill {
            get {
                return ResourceManager.GetString("TextCacheFill", resourceCulture);
            }
        }
        
        public static string TextCadence {
            get {
                return ResourceManager.GetString("TextCadence", resourceCulture);
            }
        }
        
        public static string TextCancel {
            get {
                return ResourceManager.GetString("TextCancel", resourceCulture);
            }
        }
        
        public static string TextCancelPending {
            get {
                return ResourceManager.GetString("TextCancelPending", resourceCulture);
            }
        }
        
        public static string TextCanceling {
            get {
                return ResourceManager.GetString("TextCanceling", resourceCulture);
            }
        }
        
        public static string TextCancelled {
            get {
                return ResourceManager.GetString("TextCancelled", resourceCulture);
            }
        }
        
        public static string TextCategorie {
            get {
                return ResourceManager.GetString("TextCategorie", resourceCulture);
            }
        }
        
        public static string TextCenter {
            get {
                return ResourceManager.GetString("TextCenter", resourceCulture);
            }
        }
        
        public static string TextCheck {
            get {
                return ResourceManager.GetString("TextCheck", resourceCulture);
            }
        }
        
        public static string TextCheckArea {
            get {
                return ResourceManager.GetString("TextCheckArea", resourceCulture);
            }
        }
        
        public static string TextCity {
            get {
                return ResourceManager.GetString("TextCity", resourceCulture);
            }
        }
        
        public static string TextClearCache {
            get {
                return ResourceManager.GetString("TextClearCache", resourceCulture);
            }
        }
        
        public static string TextClearHistory {
            get {
                return ResourceManager.GetString("TextClearHistory", resourceCulture);
            }
        }
        
        public static string TextClose {
            get {
                return ResourceManager.GetString("TextClose", resourceCulture);
            }
        }
        
        public static string TextCloseMapWindow {
            get {
                return ResourceManager.GetString("TextCloseMapWindow", resourceCulture);
            }
        }
        
        public static string TextCollapseAll {
            get {
                return ResourceManager.GetString("TextCollapseAll", resourceCulture);
            }
        }
        
        public static string TextColumns {
            get {
                return ResourceManager.GetString("TextColumns", resourceCulture);
            }
        }
        
        public static string TextCommas {
            get {
                return ResourceManager.GetString("TextCommas", resourceCulture);
            }
        }
        
        public static string TextConnecting {
            get {
                return ResourceManager.GetString("TextConnecting", resourceCulture);
            }
        }
        
        public static string TextConnectingDevice {
            get {
                return ResourceManager.GetString("TextConnectingDevice", resourceCulture);
            }
        }
        
        public static string TextContinent {
            get {
                return ResourceManager.GetString("TextContinent", resourceCulture);
            }
        }
        
        public static string TextCoordinate {
            get {
                return ResourceManager.GetString("TextCoordinate", resourceCulture);
            }
        }
        
        public static string TextCount {
            get {
                return ResourceManager.GetString("TextCount", resourceCulture);
            }
        }
        
        public static string TextCountry {
            get {
                return ResourceManager.GetString("TextCountry", resourceCulture);
            }
        }
        
        public static string TextCountryCode {
            get {
                return ResourceManager.GetString("TextCountryCode", resourceCulture);
            }
        }
        
        public static string TextCourse {
            get {
                return ResourceManager.GetString("TextCourse", resourceCulture);
            }
        }
        
        public static string TextCreate {
            get {
                return ResourceManager.GetString("TextCreate", resourceCulture);
            }
        }
        
        public static string TextDb {
            get {
                return ResourceManager.GetString("TextDb", resourceCulture);
            }
        }
        
        public static string TextDbCat {
            get {
                return ResourceManager.GetString("TextDbCat", resourceCulture);
            }
        }
        
        public static string TextDbCats {
            get {
                return ResourceManager.GetString("TextDbCats", resourceCulture);
            }
        }
        
        public static string TextDbDb {
            get {
                return ResourceManager.GetString("TextDbDb", resourceCulture);
            }
        }
        
        public static string TextDbDbs {
            get {
                return ResourceManager.GetString("TextDbDbs", resourceCulture);
            }
        }
        
        public static string TextDbDrawing {
            get {
                return ResourceManager.GetString("TextDbDrawing", resourceCulture);
            }
        }
        
        public static string TextDbDrawings {
            get {
                return ResourceManager.GetString("TextDbDrawings", resourceCulture);
            }
        }
        
        public static string TextDbFolder {
            get {
                return ResourceManager.GetString("TextDbFolder", resourceCulture);
            }
        }
        
        public static string TextDbFolders {
            get {
                return ResourceManager.GetString("TextDbFolders", resourceCulture);
            }
        }
        
        public static string TextDbMap {
            get {
                return ResourceManager.GetString("TextDbMap", resourceCulture);
            }
        }
        
        public static string TextDbMaps {
            get {
                return ResourceManager.GetString("TextDbMaps", resourceCulture);
            }
        }
        
        public static string TextDbMy {
            get {
                return ResourceManager.GetString("TextDbMy", resourceCulture);
            }
        }
        
        public static string TextDbPhoto {
            get {
                return ResourceManager.GetString("TextDbPhoto", resourceCulture);
            }
        }
        
        public static string TextDbPhotos {
            get {
                return ResourceManager.GetString("TextDbPhotos", resourceCulture);
            }
        }
        
        public static string TextDbProject {
            get {
                return ResourceManager.GetString("TextDbProject", resourceCulture);
            }
        }
        
        public static string TextDbProjects {
            get {
                return ResourceManager.GetString("TextDbProjects", resourceCulture);
            }
        }
        
        public static string TextDbRecord {
            get {
                return ResourceManager.GetString("TextDbRecord", resourceCulture);
            }
        }
        
        public static string TextDbRecords {
            get {
                return ResourceManager.GetString("TextDbRecords", resourceCulture);
            }
        }
        
        public static string TextDbRoute {
            get {
                return ResourceManager.GetString("TextDbRoute", resourceCulture);
            }
        }
        
        public static string TextDbRouteWP {
            get {
                return ResourceManager.GetString("TextDbRouteWP", resourceCulture);
            }
        }
        
        public static string TextDbRouteWPs {
            get {
                return ResourceManager.GetString("TextDbRouteWPs", resourceCulture);
            }
        }
        
        public static string TextDbRoutes {
            get {
                return ResourceManager.GetString("TextDbRoutes", resourceCulture);
            }
        }
        
        public static string TextDbTable {
            get {
                return ResourceManager.GetString("TextDbTable", resourceCulture);
            }
        }
        
        public static string TextDbTrack {
            get {
                return ResourceManager.GetString("TextDbTrack", resourceCulture);
            }
        }
        
        public static string TextDbTrackpoint {
            get {
                return ResourceManager.GetString("TextDbTrackpoint", resourceCulture);
            }
        }
        
        public static string TextDbTrackpoints {
            get {
                return ResourceManager.GetString("TextDbTrackpoints", resourceCulture);
            }
        }
        
        public static string TextDbTracks {
            get {
                return ResourceManager.GetString("TextDbTracks", resourceCulture);
            }
        }
        
        public static string TextDbWp {
            get {
                return ResourceManager.GetString("TextDbWp", resourceCulture);
            }
        }
        
        public static string TextDbWps {
            get {
                return ResourceManager.GetString("TextDbWps", resourceCulture);
            }
        }
        
        public static string TextDegree {
            get {
                return ResourceManager.GetString("TextDegree", resourceCulture);
            }
        }
        
        public static string TextDelete {
            get {
                return ResourceManager.GetString("TextDelete", resourceCulture);
            }
        }
        
        public static string TextDeleteAll {
            get {
                return ResourceManager.GetString("TextDeleteAll", resourceCulture);
            }
        }
        
        public static string TextDeleteQuestion {
            get {
                return ResourceManager.GetString("TextDeleteQuestion", resourceCulture);
            }
        }
        
        public static string TextDepth {
            get {
                return ResourceManager.GetString("TextDepth", resourceCulture);
            }
        }
        
        public static string TextDescription {
            get {
                return ResourceManager.GetString("TextDescription", resourceCulture);
            }
        }
        
        public static string TextDevice {
            get {
                return ResourceManager.GetString("TextDevice", resourceCulture);
            }
        }
        
        public static string TextDeviceName {
            get {
                return ResourceManager.GetString("TextDeviceName", resourceCulture);
            }
        }
        
        public static string TextDevices {
            get {
                return ResourceManager.GetString("TextDevices", resourceCulture);
            }
        }
        
        public static string TextDiagram {
            get {
                return ResourceManager.GetString("TextDiagram", resourceCulture);
            }
        }
        
        public static string TextDirectionCardinal {
            get {
                return ResourceManager.GetString("TextDirectionCardinal", resourceCulture);
            }
        }
        
        public static string TextDistance {
            get {
                return ResourceManager.GetString("TextDistance", resourceCulture);
            }
        }
        
        public static string TextDone {
            get {
                return ResourceManager.GetString("TextDone", resourceCulture);
            }
        }
        
        public static string TextDotsArrows {
            get {
                return ResourceManager.GetString("TextDotsArrows", resourceCulture);
            }
        }
        
        public static string TextDownloadNew {
            get {
                return ResourceManager.GetString("TextDownloadNew", resourceCulture);
            }
        }
        
        public static string TextDrive {
            get {
                return ResourceManager.GetString("TextDrive", resourceCulture);
            }
        }
        
        public static string TextDuplicate {
            get {
                return ResourceManager.GetString("TextDuplicate", resourceCulture);
            }
        }
        
        public static string TextDuration2 {
            get {
                return ResourceManager.GetString("TextDuration2", resourceCulture);
            }
        }
        
        public static string TextEmpty {
            get {
                return ResourceManager.GetString("TextEmpty", resourceCulture);
            }
        }
        
        public static string TextEmptyTrashQuestion {
            get {
                return ResourceManager.GetString("TextEmptyTrashQuestion", resourceCulture);
            }
        }
        
        public static string TextException {
            get {
                return ResourceManager.GetString("TextException", resourceCulture);
            }
        }
        
        public static string TextExecuting {
            get {
                return ResourceManager.GetString("TextExecuting", resourceCulture);
            }
        }
        
        public static string TextExport {
            get {
                return ResourceManager.GetString("TextExport", resourceCulture);
            }
        }
        
        public static string TextExportRecalcError {
            get {
                return ResourceManager.GetString("TextExportRecalcError", resourceCulture);
            }
        }
        
        public static string TextExtents {
            get {
                return ResourceManager.GetString("TextExtents", resourceCulture);
            }
        }
        
        public static string TextFile {
            get {
                return ResourceManager.GetString("TextFile", resourceCulture);
            }
        }
        
        public static string TextFiles {
            get {
                return ResourceManager.GetString("TextFiles", resourceCulture);
            }
        }
        
        public static string TextFilter {
            get {
                return ResourceManager.GetString("TextFilter", resourceCulture);
            }
        }
        
        public static string TextFine {
            get {
                return ResourceManager.GetString("TextFine", resourceCulture);
            }
        }
        
        public static string TextGeneral {
            get {
                return ResourceManager.GetString("TextGeneral", resourceCulture);
            }
        }
        
        public static string TextGpsActive {
            get {
                return ResourceManager.GetString("TextGpsActive", resourceCulture);
            }
        }
        
        public static string TextGpsIsOff {
            get {
                return ResourceManager.GetString("TextGpsIsOff", resourceCulture);
            }
        }
        
        public static string TextGpsSwitchedOn {
            get {
                return ResourceManager.GetString("TextGpsSwitchedOn", resourceCulture);
            }
        }
        
        public static string TextGrid {
            get {
                return ResourceManager.GetString("TextGrid", resourceCulture);
            }
        }
        
        public static string TextHeader {
            get {
                return ResourceManager.GetString("TextHeader", resourceCulture);
            }
        }
        
        public static string TextHeartbeats {
            get {
                return ResourceManager.GetString("TextHeartbeats", resourceCulture);
            }
        }
        
        public static string TextHigh {
            get {
                return ResourceManager.GetString("TextHigh", resourceCulture);
            }
        }
        
        public static string TextHyperLink {
            get {
                return ResourceManager.GetString("TextHyperLink", resourceCulture);
            }
        }
        
        public static string TextImplementing {
            get {
                return ResourceManager.GetString("TextImplementing", resourceCulture);
            }
        }
        
        public static string TextImport {
            get {
                return ResourceManager.GetString("TextImport", resourceCulture);
            }
        }
        
        public static string TextImportIcon {
            get {
                return ResourceManager.GetString("TextImportIcon", resourceCulture);
            }
        }
        
        public static string TextImportInto {
            get {
                return ResourceManager.GetString("TextImportInto", resourceCulture);
            }
        }
        
        public static string TextImportNewSymbolInAmen {
            get {
                return ResourceManager.GetString("TextImportNewSymbolInAmen", resourceCulture);
            }
        }
        
        public static string TextIncomplete {
            get {
                return ResourceManager.GetString("TextIncomplete", resourceCulture);
            }
        }
        
        public static string TextInformation {
            get {
                return ResourceManager.GetString("TextInformation", resourceCulture);
            }
        }
        
        public static string TextInvalid {
            get {
                return ResourceManager.GetString("TextInvalid", resourceCulture);
            }
        }
        
        public static string TextJoin {
            get {
                return ResourceManager.GetString("TextJoin", resourceCulture);
            }
        }
        
        public static string TextLabel {
            get {
                return ResourceManager.GetString("TextLabel", resourceCulture);
            }
        }
        
        public static string TextLegend {
            get {
                return ResourceManager.GetString("TextLegend", resourceCulture);
            }
        }
        
        public static string TextLength {
            get {
                return ResourceManager.GetString("TextLength", resourceCulture);
            }
        }
        
        public static string TextLines {
            get {
                return ResourceManager.GetString("TextLines", resourceCulture);
            }
        }
        
        public static string TextLoadedTracksRoutesWps {
            get {
                return ResourceManager.GetString("TextLoadedTracksRoutesWps", resourceCulture);
            }
        }
        
        public static string TextLoading {
            get {
                return ResourceManager.GetString("TextLoading", resourceCulture);
            }
        }
        
        public static string TextLocation {
            get {
                return ResourceManager.GetString("TextLocation", resourceCulture);
            }
        }
        
        public static string TextLoginEmail {
            get {
                return ResourceManager.GetString("TextLoginEmail", resourceCulture);
            }
        }
        
        public static string TextLoginPassword {
            get {
                return ResourceManager.GetString("TextLoginPassword", resourceCulture);
            }
        }
        
        public static string TextLoginUsername {
            get {
                return ResourceManager.GetString("TextLoginUsername", resourceCulture);
            }
        }
        
        public static string TextLow {
            get {
                return ResourceManager.GetString("TextLow", resourceCulture);
            }
        }
        
        public static string TextMapCaching {
            get {
                return ResourceManager.GetString("TextMapCaching", resourceCulture);
            }
        }
        
        public static string TextMapDetail1 {
            get {
                return ResourceManager.GetString("TextMapDetail1", resourceCulture);
            }
        }
        
        public static string TextMapInfo {
            get {
                return ResourceManager.GetString("TextMapInfo", resourceCulture);
            }
        }
        
        public static string TextMaps {
            get {
                return ResourceManager.GetString("TextMaps", resourceCulture);
            }
        }
        
        public static string TextMaxRoutepoints {
            get {
                return ResourceManager.GetString("TextMaxRoutepoints", resourceCulture);
            }
        }
        
        public static string TextMaxShapingPoints {
            get {
                return ResourceManager.GetString("TextMaxShapingPoints", resourceCulture);
            }
        }
        
        public static string TextMinZoomlevel {
            get {
                return ResourceManager.GetString("TextMinZoomlevel", resourceCulture);
            }
        }
        
        public static string TextName {
            get {
                return ResourceManager.GetString("TextName", resourceCulture);
            }
        }
        
        public static string TextNewDrawing {
            get {
                return ResourceManager.GetString("TextNewDrawing", resourceCulture);
            }
        }
        
        public static string TextNewFolder {
            get {
                return ResourceManager.GetString("TextNewFolder", resourceCulture);
            }
        }
        
        public static string TextNewMap {
            get {
                return ResourceManager.GetString("TextNewMap", resourceCulture);
            }
        }
        
        public static string TextNewMapWindow {
            get {
                return ResourceManager.GetString("TextNewMapWindow", resourceCulture);
            }
        }
        
        public static string TextNewProject {
            get {
                return ResourceManager.GetString("TextNewProject", resourceCulture);
            }
        }
        
        public static string TextNewRoundtrip {
            get {
                return ResourceManager.GetString("TextNewRoundtrip", resourceCulture);
            }
        }
        
        public static string TextNewRoute {
            get {
                return ResourceManager.GetString("TextNewRoute", resourceCulture);
            }
        }
        
        public static string TextNewRouteWP {
            get {
                return ResourceManager.GetString("TextNewRouteWP", resourceCulture);
            }
        }
        
        public static string TextNewTable {
            get {
                return ResourceManager.GetString("TextNewTable", resourceCulture);
            }
        }
        
        public static string TextNewTableDrawing {
            get {
                return ResourceManager.GetString("TextNewTableDrawing", resourceCulture);
            }
        }
        
        public static string TextNewTableMap {
            get {
                return ResourceManager.GetString("TextNewTableMap", resourceCulture);
            }
        }
        
        public static string TextNewTablePhoto {
            get {
                return ResourceManager.GetString("TextNewTablePhoto", resourceCulture);
            }
        }
        
        public static string TextNewTableProject {
            get {
                return ResourceManager.GetString("TextNewTableProject", resourceCulture);
            }
        }
        
        public static string TextNewTableRoute {
            get {
                return ResourceManager.GetString("TextNewTableRoute", resourceCulture);
            }
        }
        
        public static string TextNewTableTrack {
            get {
                return ResourceManager.GetString("TextNewTableTrack", resourceCulture);
            }
        }
        
        public static string TextNewTableWp {
            get {
                return ResourceManager.GetString("TextNewTableWp", resourceCulture);
            }
        }
        
        public static string TextNewTrack {
            get {
                return ResourceManager.GetString("TextNewTrack", resourceCulture);
            }
        }
        
        public static string TextNewWp {
            get {
                return ResourceManager.GetString("TextNewWp", resourceCulture);
            }
        }
        
        public static string TextNoGpsPosition {
            get {
                return ResourceManager.GetString("TextNoGpsPosition", resourceCulture);
            }
        }
        
        public static string TextNoInternet {
            get {
                return ResourceManager.GetString("TextNoInternet", resourceCulture);
            }
        }
        
        public static string TextNone {
            get {
                return ResourceManager.GetString("TextNone", resourceCulture);
            }
        }
        
        public static string TextNormal {
            get {
                return ResourceManager.GetString("TextNormal", resourceCulture);
            }
        }
        
        public static string TextNotFound {
            get {
                return ResourceManager.GetString("TextNotFound", resourceCulture);
            }
        }
        
        public static string TextNotSupport {
            get {
                return ResourceManager.GetString("TextNotSupport", resourceCulture);
            }
        }
        
        public static string TextOpen {
            get {
                return ResourceManager.GetString("TextOpen", resourceCulture);
            }
        }
        
        public static string TextOperation {
            get {
                return ResourceManager.GetString("TextOperation", resourceCulture);
            }
        }
        
        public static string TextOrientation {
            get {
                return ResourceManager.GetString("TextOrientation", resourceCulture);
            }
        }
        
        public static string TextOutline {
            get {
                return ResourceManager.GetString("TextOutline", resourceCulture);
            }
        }
        
        public static string TextOutput {
            get {
                return ResourceManager.GetString("TextOutput", resourceCulture);
            }
        }
        
        public static string TextPackage {
            get {
                return ResourceManager.GetString("TextPackage", resourceCulture);
            }
        }
        
        public static string TextPackages {
            get {
                return ResourceManager.GetString("TextPackages", resourceCulture);
            }
        }
        
        public static string TextPage {
            get {
                return ResourceManager.GetString("TextPage", resourceCulture);
            }
        }
        
        public static string TextPhoto {
            get {
                return ResourceManager.GetString("TextPhoto", resourceCulture);
            }
        }
        
        public static string TextPhotoImport {
            get {
                return ResourceManager.GetString("TextPhotoImport", resourceCulture);
            }
        }
        
        public static string TextPlanning {
            get {
                return ResourceManager.GetString("TextPlanning", resourceCulture);
            }
        }
        
        public static string TextPleaseWait {
            get {
                return ResourceManager.GetString("TextPleaseWait", resourceCulture);
            }
        }
        
        public static string TextPoi {
            get {
                return ResourceManager.GetString("TextPoi", resourceCulture);
            }
        }
        
        public static string TextPoints {
            get {
                return ResourceManager.GetString("TextPoints", resourceCulture);
            }
        }
        
        public static string TextPredefined {
            get {
                return ResourceManager.GetString("TextPredefined", resourceCulture);
            }
        }
        
        public static string TextPressure {
            get {
                return ResourceManager.GetString("TextPressure", resourceCulture);
            }
        }
        
        public static string TextPrint {
            get {
                return ResourceManager.GetString("TextPrint", resourceCulture);
            }
        }
        
        public static string TextPrintLists {
            get {
                return ResourceManager.GetString("TextPrintLists", resourceCulture);
            }
        }
        
        public static string TextRefresh {
            get {
                return ResourceManager.GetString("TextRefresh", resourceCulture);
            }
        }
        
        public static string TextRemoveAllFromMap {
            get {
                return ResourceManager.GetString("TextRemoveAllFromMap", resourceCulture);
            }
        }
        
        public static string TextRemoveFromMap {
            get {
                return ResourceManager.GetString("TextRemoveFromMap", resourceCulture);
            }
        }
        
        public static string TextRendertheme {
            get {
                return ResourceManager.GetString("TextRendertheme", resourceCulture);
            }
        }
        
        public static string TextRestore {
            get {
                return ResourceManager.GetString("TextRestore", resourceCulture);
            }
        }
        
        public static string TextRoadBook {
            get {
                return ResourceManager.GetString("TextRoadBook", resourceCulture);
            }
        }
        
        public static string TextRoads {
            get {
                return ResourceManager.GetString("TextRoads", resourceCulture);
            }
        }
        
        public static string TextRouteExtent {
            get {
                return ResourceManager.GetString("TextRouteExtent", resourceCulture);
            }
        }
        
        public static string TextRouteSummary {
            get {
                return ResourceManager.GetString("TextRouteSummary", resourceCulture);
            }
        }
        
        public static string TextSampleResolution {
            get {
                return ResourceManager.GetString("TextSampleResolution", resourceCulture);
            }
        }
        
        public static string TextSaveAs {
            get {
                return ResourceManager.GetString("TextSaveAs", resourceCulture);
            }
        }
        
        public static string TextSaveTrack {
            get {
                return ResourceManager.GetString("TextSaveTrack", resourceCulture);
            }
        }
        
        public static string TextSearch {
            get {
                return ResourceManager.GetString("TextSearch", resourceCulture);
            }
        }
        
        public static string TextSelected {
            get {
                return ResourceManager.GetString("TextSelected", resourceCulture);
            }
        }
        
        public static string TextSelection {
            get {
                return ResourceManager.GetString("TextSelection", resourceCulture);
            }
        }
        
        public static string TextSend {
            get {
                return ResourceManager.GetString("TextSend", resourceCulture);
            }
        }
        
        public static string TextSendMyStatus {
            get {
                return ResourceManager.GetString("TextSendMyStatus", resourceCulture);
            }
        }
        
        public static string TextShare {
            get {
                return ResourceManager.GetString("TextShare", resourceCulture);
            }
        }
        
        public static string TextShareFailed {
            get {
                return ResourceManager.GetString("TextShareFailed", resourceCulture);
            }
        }
        
        public static string TextShareNewUID {
            get {
                return ResourceManager.GetString("TextShareNewUID", resourceCulture);
            }
        }
        
        public static string TextShareSucceeded {
            get {
                return ResourceManager.GetString("TextShareSucceeded", resourceCulture);
            }
        }
        
        public static string TextShared {
            get {
                return ResourceManager.GetString("TextShared", resourceCulture);
            }
        }
        
        public static string TextShowInDb {
            get {
                return ResourceManager.GetString("TextShowInDb", resourceCulture);
            }
        }
        
        public static string TextShowInMap {
            get {
                return ResourceManager.GetString("TextShowInMap", resourceCulture);
            }
        }
        
        public static string TextShowOnDisc {
            get {
                return ResourceManager.GetString("TextShowOnDisc", resourceCulture);
            }
        }
        
        public static string TextSize {
            get {
                return ResourceManager.GetString("TextSize", resourceCulture);
            }
        }
        
        public static string TextSource {
            get {
                return ResourceManager.GetString("TextSource", resourceCulture);
            }
        }
        
        public static string TextSpeed {
            get {
                return ResourceManager.GetString("TextSpeed", resourceCulture);
            }
        }
        
        public static string TextStatistics {
            get {
                return ResourceManager.GetString("TextStatistics", resourceCulture);
            }
        }
        
        public static string TextSteeringFiles {
            get {
                return ResourceManager.GetString("TextSteeringFiles", resourceCulture);
            }
        }
        
        public static string TextSuccess {
            get {
                return ResourceManager.GetString("TextSuccess", resourceCulture);
            }
        }
        
        public static string TextSymbol {
            get {
                return ResourceManager.GetString("TextSymbol", resourceCulture);
            }
        }
        
        public static string TextSymbolSet {
            get {
                return ResourceManager.GetString("TextSymbolSet", resourceCulture);
            }
        }
        
        public static string TextTemperature {
            get {
                return ResourceManager.GetString("TextTemperature", resourceCulture);
            }
        }
        
        public static string TextTheme {
            get {
                return ResourceManager.GetString("TextTheme", resourceCulture);
            }
        }
        
        public static string TextThere_are_no_GPS_position_in_the_image {
            get {
                return ResourceManager.GetString("TextThere_are_no_GPS_position_in_the_image", resourceCulture);
            }
        }
        
        public static string TextTileResolutionLevel {
            get {
                return ResourceManager.GetString("TextTileResolutionLevel", resourceCulture);
            }
        }
        
        public static string TextToday {
            get {
                return ResourceManager.GetString("TextToday", resourceCulture);
            }
        }
        
        public static string TextTomorrow {
            get {
                return ResourceManager.GetString("TextTomorrow", resourceCulture);
            }
        }
        
        public static string TextTomtomRoutesOnly {
            get {
                return ResourceManager.GetString("TextTomtomRoutesOnly", resourceCulture);
            }
        }
        
        public static string TextToolEnableTemeDisableMap {
            get {
                return ResourceManager.GetString("TextToolEnableTemeDisableMap", resourceCulture);
            }
        }
        
        public static string TextToolbar {
            get {
                return ResourceManager.GetString("TextToolbar", resourceCulture);
            }
        }
        
        public static string TextTools {
            get {
                return ResourceManager.GetString("TextTools", resourceCulture);
            }
        }
        
        public static string TextTotalNumbersOfFiles {
            get {
                return ResourceManager.GetString("TextTotalNumbersOfFiles", resourceCulture);
            }
        }
        
        public static string TextTrackRadius {
            get {
                return ResourceManager.GetString("TextTrackRadius", resourceCulture);
            }
        }
        
        public static string TextTrackSummary {
            get {
                return ResourceManager.GetString("TextTrackSummary", resourceCulture);
            }
        }
        
        public static string TextTrackSummaryEx {
            get {
                return ResourceManager.GetString("TextTrackSummaryEx", resourceCulture);
            }
        }
        
        public static string TextTraffic {
            get {
                return ResourceManager.GetString("TextTraffic", resourceCulture);
            }
        }
        
        public static string TextTransparency {
            get {
                return ResourceManager.GetString("TextTransparency", resourceCulture);
            }
        }
        
        public static string TextTrashbin {
            get {
                return ResourceManager.GetString("TextTrashbin", resourceCulture);
            }
        }
        
        public static string TextUpdate {
            get {
                return ResourceManager.GetString("TextUpdate", resourceCulture);
            }
        }
        
        public static string TextUservalues {
            get {
                return ResourceManager.GetString("TextUservalues", resourceCulture);
            }
        }
        
        public static string TextVectorMap {
            get {
                return ResourceManager.GetString("TextVectorMap", resourceCulture);
            }
        }
        
        public static string TextVisitQvShop {
            get {
                return ResourceManager.GetString("TextVisitQvShop", resourceCulture);
            }
        }
        
        public static string TextWeather {
            get {
                return ResourceManager.GetString("TextWeather", resourceCulture);
            }
        }
        
        public static string TextWide {
            get {
                return ResourceManager.GetString("TextWide", resourceCulture);
            }
        }
        
        public static string TextWidthAuto {
            get {
                return ResourceManager.GetString("TextWidthAuto", resourceCulture);
            }
        }
        
        public static string TextWindow {
            get {
                return ResourceManager.GetString("TextWindow", resourceCulture);
            }
        }
        
        public static string TextWindowSelection {
            get {
                return ResourceManager.GetString("TextWindowSelection", resourceCulture);
            }
        }
        
        public static string TextYesterday {
            get {
                return ResourceManager.GetString("TextYesterday", resourceCulture);
            }
        }
        
        public static string TextZoomInMap {
            get {
                return ResourceManager.GetString("TextZoomInMap", resourceCulture);
            }
        }
        
        public static string TimeDifference {
            get {
                return ResourceManager.GetString("TimeDifference", resourceCulture);
            }
        }
        
        public static string TimePhrases {
            get {
                return ResourceManager.GetString("TimePhrases", resourceCulture);
            }
        }
        
        public static string TimePhrasesOne {
            get {
                return ResourceManager.GetString("TimePhrasesOne", resourceCulture);
            }
        }
        
        public static string ToobarStopGps {
            get {
                return ResourceManager.GetString("ToobarStopGps", resourceCulture);
            }
        }
        
        public static string Tooltips {
            get {
                return ResourceManager.GetString("Tooltips", resourceCulture);
            }
        }
        
        public static string Top {
            get {
                return ResourceManager.GetString("Top", resourceCulture);
            }
        }
        
        public static string TouchscreenToolbar {
            get {
                return ResourceManager.GetString("TouchscreenToolbar", resourceCulture);
            }
        }
        
        public static string TrackRevert {
            get {
                return ResourceManager.GetString("TrackRevert", resourceCulture);
            }
        }
        
        public static string TracklogResolution {
            get {
                return ResourceManager.GetString("TracklogResolution", resourceCulture);
            }
        }
        
        public static string TracklogResolutionFine {
            get {
                return ResourceManager.GetString("TracklogResolutionFine", resourceCulture);
            }
        }
        
        public static string TracklogResolutionFull {
            get {
                return ResourceManager.GetString("TracklogResolutionFull", resourceCulture);
            }
        }
        
        public static string TracklogResolutionLow {
            get {
                return ResourceManager.GetString("TracklogResolutionLow", resourceCulture);
            }
        }
        
        public static string TracklogResolutionMed {
            get {
                return ResourceManager.GetString("TracklogResolutionMed", resourceCulture);
            }
        }
        
        public static string TracklogSection {
            get {
                return ResourceManager.GetString("TracklogSection", resourceCulture);
            }
        }
        
        public static string TrackpointDots {
            get {
                return ResourceManager.GetString("TrackpointDots", resourceCulture);
            }
        }
        
        public static string TrafficDelay {
            get {
                return ResourceManager.GetString("TrafficDelay", resourceCulture);
            }
        }
        
        public static string TrafficDetour {
            get {
                return ResourceManager.GetString("TrafficDetour", resourceCulture);
            }
        }
        
        public static string TrafficSummary {
            get {
                return ResourceManager.GetString("TrafficSummary", resourceCulture);
            }
        }
        
        public static string TreeApEmptyTrash {
            get {
                return ResourceManager.GetString("TreeApEmptyTrash", resourceCulture);
            }
        }
        
        public static string Tried {
            get {
                return ResourceManager.GetString("Tried", resourceCulture);
            }
        }
        
        public static string TripInfo {
            get {
                return ResourceManager.GetString("TripInfo", resourceCulture);
            }
        }
        
        public static string TrprocReduce {
            get {
                return ResourceManager.GetString("TrprocReduce", resourceCulture);
            }
        }
        
        public static string TrprocResolution {
            get {
                return ResourceManager.GetString("TrprocResolution", resourceCulture);
            }
        }
        
        public static string TruckDialog1 {
            get {
                return ResourceManager.GetString("TruckDialog1", resourceCulture);
            }
        }
        
        public static string Txt_Not_yet_available {
            get {
                return ResourceManager.GetString("Txt_Not_yet_available", resourceCulture);
            }
        }
        
        public static string TypeOfMap {
            get {
                return ResourceManager.GetString("TypeOfMap", resourceCulture);
            }
        }
        
        public static string UILanguage {
            get {
                return ResourceManager.GetString("UILanguage", resourceCulture);
            }
        }
        
        public static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }
        
        public static string UnitsDays {
            get {
                return ResourceManager.GetString("UnitsDays", resourceCulture);
            }
        }
        
        public static string UnitsHours {
            get {
                return ResourceManager.GetString("UnitsHours", resourceCulture);
            }
        }
        
        public static string UnitsMinutes {
            get {
                return ResourceManager.GetString("UnitsMinutes", resourceCulture);
            }
        }
        
        public static string UpdateEndAndInstall {
            get {
                return ResourceManager.GetString("UpdateEndAndInstall", resourceCulture);
            }
        }
        
        public static string UpdateReadyToInstall {
            get {
                return ResourceManager.GetString("UpdateReadyToInstall", resourceCulture);
            }
        }
        
        public static string Usage {
            get {
                return ResourceManager.GetString("Usage", resourceCulture);
            }
        }
        
        public static string UseGoogleElevation {
            get {
                return ResourceManager.GetString("UseGoogleElevation", resourceCulture);
            }
        }
        
        public static string Vectormaps {
            get {
                return ResourceManager.GetString("Vectormaps", resourceCulture);
            }
        }
        
        public static string ViewInfo {
            get {
                return ResourceManager.GetString("ViewInfo", resourceCulture);
            }
        }
        
        public static string VmsFactorFontsize {
            get {
                return ResourceManager.GetString("VmsFactorFontsize", resourceCulture);
            }
        }
        
        public static string VmsFactorLineWidth {
            get {
                return ResourceManager.GetString("VmsFactorLineWidth", resourceCulture);
            }
        }
        
        public static string VmsFactorPoisize {
            get {
                return ResourceManager.GetString("VmsFactorPoisize", resourceCulture);
            }
        }
        
        public static string VmsPlusMinusLevelLong {
            get {
                return ResourceManager.GetString("VmsPlusMinusLevelLong", resourceCulture);
            }
        }
        
        public static string VmsPlusMinusLevelShort {
            get {
                return ResourceManager.GetString("VmsPlusMinusLevelShort", resourceCulture);
            }
        }
        
        public static string VmsSunangle {
            get {
                return ResourceManager.GetString("VmsSunangle", resourceCulture);
            }
        }
        
        public static string VmsSunangleTooltip {
            get {
                return ResourceManager.GetString("VmsSunangleTooltip", resourceCulture);
            }
        }
        
        public static string VmsZfactor {
            get {
                return ResourceManager.GetString("VmsZfactor", resourceCulture);
            }
        }
        
        public static string VoiceNow {
            get {
                return ResourceManager.GetString("VoiceNow", resourceCulture);
            }
        }
        
        public static string Wait {
            get {
                return ResourceManager.GetString("Wait", resourceCulture);
            }
        }
        
        public static string Web {
            get {
                return ResourceManager.GetString("Web", resourceCulture);
            }
        }
        
        public static string Weight {
            get {
                return ResourceManager.GetString("Weight", resourceCulture);
            }
        }
        
        public static string Width {
            get {
                return ResourceManager.GetString("Width", resourceCulture);
            }
        }
        
        public static string XMeter {
            get {
                return ResourceManager.GetString("XMeter", resourceCulture);
            }
        }
        
        public static string ZoomIn {
            get {
                return ResourceManager.GetString("ZoomIn", resourceCulture);
            }
        }
        
        public static string ZoomMap {
            get {
                return ResourceManager.GetString("ZoomMap", resourceCulture);
            }
        }
        
        public static string ZoomMarks {
            get {
                return ResourceManager.GetString("ZoomMarks", resourceCulture);
            }
        }
        
        public static string ZoomOriginal {
            get {
                return ResourceManager.GetString("ZoomOriginal", resourceCulture);
            }
        }
        
        public static string glTXt {
            get {
                return ResourceManager.GetString("glTXt", resourceCulture);
            }
        }
        
        public static string tides_falling {
            get {
                return ResourceManager.GetString("tides_falling", resourceCulture);
            }
        }
        
        public static string tides_hightide {
            get {
                return ResourceManager.GetString("tides_hightide", resourceCulture);
            }
        }
        
        public static string tides_lowtide {
            get {
                return ResourceManager.GetString("tides_lowtide", resourceCulture);
            }
        }
        
        public static string tides_rising {
            get {
                return ResourceManager.GetString("tides_rising", resourceCulture);
            }
        }
        
        public static string ttxrPRD {
            get {
                return ResourceManager.GetString("ttxrPRD", resourceCulture);
            }
        }
        
        public static string StyleOnlyEntitiesSupported {
            get {
                return ResourceManager.GetString("StyleOnlyEntitiesSupported", resourceCulture);
            }
        }
        
        public static string TextFactor {
            get {
                return ResourceManager.GetString("TextFactor", resourceCulture);
            }
        }
        
        public static string simpleline_folder_add {
            get {
                return ResourceManager.GetString("simpleline_folder_add", resourceCulture);
            }
        }
        
        public static string simpleline_reload2 {
            get {
                return ResourceManager.GetString("simpleline_reload2", resourceCulture);
            }
        }
        
        public static string TextZoomoffset {
            get {
                return ResourceManager.GetString("TextZoomoffset", resourceCulture);
            }
        }
        
        public static string TextZoomoffsetPois {
            get {
                return ResourceManager.GetString("TextZoomoffsetPois", resourceCulture);
            }
        }
        
        public static string TextLayer {
            get {
                return ResourceManager.GetString("TextLayer", resourceCulture);
            }
        }
        
        public static string TextRelief {
            get {
                return ResourceManager.GetString("TextRelief", resourceCulture);
            }
        }
        
        public static string url_help_details_style {
            get {
                return ResourceManager.GetString("url_help_details_style", resourceCulture);
            }
        }
        
        public static string TextHillshade {
            get {
                return ResourceManager.GetString("TextHillshade", resourceCulture);
            }
        }
        
        public static string TextRenderAreasOverlays {
            get {
                return ResourceManager.GetString("TextRenderAreasOverlays", resourceCulture);
            }
        }
        
        public static string TextRenderPois {
            get {
                return ResourceManager.GetString("TextRenderPois", resourceCulture);
            }
        }
    }
}
