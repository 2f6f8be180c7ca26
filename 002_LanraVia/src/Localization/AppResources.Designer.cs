namespace LanraVia.Localization {
    public partial class AppResources {
        
        public static string AstroTimes {
            get {
                return ResourceManager.GetString("AstroTimes", resourceCulture);
            }
        }
        
        public static string AutoHideButtons {
            get {
                return ResourceManager.GetString("AutoHideButtons", resourceCulture);
            }
        }
        
        public static string AutomaticCheckForNewModules {
            get {
                return ResourceManager.GetString("AutomaticCheckForNewModules", resourceCulture);
            }
        }
        
        public static string Autozoom {
            get {
                return ResourceManager.GetString("Autozoom", resourceCulture);
            }
        }
        
        public static string AvoidBorderCrossings {
            get {
                return ResourceManager.GetString("AvoidBorderCrossings", resourceCulture);
            }
        }
        
        public static string AvoidLowEmissionZone {
            get {
                return ResourceManager.GetString("AvoidLowEmissionZone", resourceCulture);
            }
        }
        
        public static string AvoidTunnels {
            get {
                return ResourceManager.GetString("AvoidTunnels", resourceCulture);
            }
        }
        
        public static string AvoidUnpavedRoads {
            get {
                return ResourceManager.GetString("AvoidUnpavedRoads", resourceCulture);
            }
        }
        
        public static string AvoidUTurns {
            get {
                return ResourceManager.GetString("AvoidUTurns", resourceCulture);
            }
        }
        
        public static string Button {
            get {
                return ResourceManager.GetString("Button", resourceCulture);
            }
        }
        
        public static string Buttons {
            get {
                return ResourceManager.GetString("Buttons", resourceCulture);
            }
        }
        
        public static string CacheFillAroundMarks {
            get {
                return ResourceManager.GetString("CacheFillAroundMarks", resourceCulture);
            }
        }
        
        public static string CacheFillLimit {
            get {
                return ResourceManager.GetString("CacheFillLimit", resourceCulture);
            }
        }
        
        public static string CacheTilesToLoad {
            get {
                return ResourceManager.GetString("CacheTilesToLoad", resourceCulture);
            }
        }
        
        public static string Cadenz {
            get {
                return ResourceManager.GetString("Cadenz", resourceCulture);
            }
        }
        
        public static string CalcSpeedCourse {
            get {
                return ResourceManager.GetString("CalcSpeedCourse", resourceCulture);
            }
        }
        
        public static string CaliAddpointCursor {
            get {
                return ResourceManager.GetString("CaliAddpointCursor", resourceCulture);
            }
        }
        
        public static string CaliAddpointEnterCoo {
            get {
                return ResourceManager.GetString("CaliAddpointEnterCoo", resourceCulture);
            }
        }
        
        public static string CaliCenterPointMap {
            get {
                return ResourceManager.GetString("CaliCenterPointMap", resourceCulture);
            }
        }
        
        public static string CaliChooseHint1 {
            get {
                return ResourceManager.GetString("CaliChooseHint1", resourceCulture);
            }
        }
        
        public static string CaliDeletePoint {
            get {
                return ResourceManager.GetString("CaliDeletePoint", resourceCulture);
            }
        }
        
        public static string CaliEditPoints {
            get {
                return ResourceManager.GetString("CaliEditPoints", resourceCulture);
            }
        }
        
        public static string CaliHint2 {
            get {
                return ResourceManager.GetString("CaliHint2", resourceCulture);
            }
        }
        
        public static string CalIncomplete {
            get {
                return ResourceManager.GetString("CalIncomplete", resourceCulture);
            }
        }
        
        public static string CaliNot {
            get {
                return ResourceManager.GetString("CaliNot", resourceCulture);
            }
        }
        
        public static string CaliPleaseReimport {
            get {
                return ResourceManager.GetString("CaliPleaseReimport", resourceCulture);
            }
        }
        
        public static string CaliReimport {
            get {
                return ResourceManager.GetString("CaliReimport", resourceCulture);
            }
        }
        
        public static string CaliSetPixelXy {
            get {
                return ResourceManager.GetString("CaliSetPixelXy", resourceCulture);
            }
        }
        
        public static string CaliText {
            get {
                return ResourceManager.GetString("CaliText", resourceCulture);
            }
        }
        
        public static string Calories {
            get {
                return ResourceManager.GetString("Calories", resourceCulture);
            }
        }
        
        public static string CantRecalcNoInternet {
            get {
                return ResourceManager.GetString("CantRecalcNoInternet", resourceCulture);
            }
        }
        
        public static string CenterLocationAuto {
            get {
                return ResourceManager.GetString("CenterLocationAuto", resourceCulture);
            }
        }
        
        public static string CenterOnNewLocation {
            get {
                return ResourceManager.GetString("CenterOnNewLocation", resourceCulture);
            }
        }
        
        public static string CharSample {
            get {
                return ResourceManager.GetString("CharSample", resourceCulture);
            }
        }
        
        public static string ChooseFolder {
            get {
                return ResourceManager.GetString("ChooseFolder", resourceCulture);
            }
        }
        
        public static string ChooseNewSymbol {
            get {
                return ResourceManager.GetString("ChooseNewSymbol", resourceCulture);
            }
        }
        
        public static string CloseButton {
            get {
                return ResourceManager.GetString("CloseButton", resourceCulture);
            }
        }
        
        public static string CloseFPs {
            get {
                return ResourceManager.GetString("CloseFPs", resourceCulture);
            }
        }
        
        public static string ClosePlanning {
            get {
                return ResourceManager.GetString("ClosePlanning", resourceCulture);
            }
        }
        
        public static string CloudConnected {
            get {
                return ResourceManager.GetString("CloudConnected", resourceCulture);
            }
        }
        
        public static string CloudConnectedRoot {
            get {
                return ResourceManager.GetString("CloudConnectedRoot", resourceCulture);
            }
        }
        
        public static string CloudConnectOD {
            get {
                return ResourceManager.GetString("CloudConnectOD", resourceCulture);
            }
        }
        
        public static string CloudCreate {
            get {
                return ResourceManager.GetString("CloudCreate", resourceCulture);
            }
        }
        
        public static string CloudHello {
            get {
                return ResourceManager.GetString("CloudHello", resourceCulture);
            }
        }
        
        public static string CloudLinked {
            get {
                return ResourceManager.GetString("CloudLinked", resourceCulture);
            }
        }
        
        public static string CloudLocating {
            get {
                return ResourceManager.GetString("CloudLocating", resourceCulture);
            }
        }
        
        public static string CloudLogin {
            get {
                return ResourceManager.GetString("CloudLogin", resourceCulture);
            }
        }
        
        public static string CloudNotLinked {
            get {
                return ResourceManager.GetString("CloudNotLinked", resourceCulture);
            }
        }
        
        public static string CloudNotUploaded {
            get {
                return ResourceManager.GetString("CloudNotUploaded", resourceCulture);
            }
        }
        
        public static string CloudUploaded {
            get {
                return ResourceManager.GetString("CloudUploaded", resourceCulture);
            }
        }
        
        public static string CloudUploading {
            get {
                return ResourceManager.GetString("CloudUploading", resourceCulture);
            }
        }
        
        public static string ColorBlack {
            get {
                return ResourceManager.GetString("ColorBlack", resourceCulture);
            }
        }
        
        public static string ColorMode {
            get {
                return ResourceManager.GetString("ColorMode", resourceCulture);
            }
        }
        
        public static string ColormodeData {
            get {
                return ResourceManager.GetString("ColormodeData", resourceCulture);
            }
        }
        
        public static string ColorModeSymbol {
            get {
                return ResourceManager.GetString("ColorModeSymbol", resourceCulture);
            }
        }
        
        public static string ColorPickerTitle {
            get {
                return ResourceManager.GetString("ColorPickerTitle", resourceCulture);
            }
        }
        
        public static string ColorRed {
            get {
                return ResourceManager.GetString("ColorRed", resourceCulture);
            }
        }
        
        public static string Colors {
            get {
                return ResourceManager.GetString("Colors", resourceCulture);
            }
        }
        
        public static string ColorWhite {
            get {
                return ResourceManager.GetString("ColorWhite", resourceCulture);
            }
        }
        
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        public static string Comments {
            get {
                return ResourceManager.GetString("Comments", resourceCulture);
            }
        }
        
        public static string CompassCalibrate {
            get {
                return ResourceManager.GetString("CompassCalibrate", resourceCulture);
            }
        }
        
        public static string CompassMagnetic {
            get {
                return ResourceManager.GetString("CompassMagnetic", resourceCulture);
            }
        }
        
        public static string CompassMap {
            get {
                return ResourceManager.GetString("CompassMap", resourceCulture);
            }
        }
        
        public static string CompassMode {
            get {
                return ResourceManager.GetString("CompassMode", resourceCulture);
            }
        }
        
        public static string CompassNaviSyms {
            get {
                return ResourceManager.GetString("CompassNaviSyms", resourceCulture);
            }
        }
        
        public static string ConnNewCloud {
            get {
                return ResourceManager.GetString("ConnNewCloud", resourceCulture);
            }
        }
        
        public static string ConnNewFolder {
            get {
                return ResourceManager.GetString("ConnNewFolder", resourceCulture);
            }
        }
        
        public static string ConnNewQvmFtp {
            get {
                return ResourceManager.GetString("ConnNewQvmFtp", resourceCulture);
            }
        }
        
        public static string ConnRemove {
            get {
                return ResourceManager.GetString("ConnRemove", resourceCulture);
            }
        }
        
        public static string ConnSelectFolder {
            get {
                return ResourceManager.GetString("ConnSelectFolder", resourceCulture);
            }
        }
        
        public static string ContinenAsia {
            get {
                return ResourceManager.GetString("ContinenAsia", resourceCulture);
            }
        }
        
        public static string ContinentAfrica {
            get {
                return ResourceManager.GetString("ContinentAfrica", resourceCulture);
            }
        }
        
        public static string ContinentAntarctica {
            get {
                return ResourceManager.GetString("ContinentAntarctica", resourceCulture);
            }
        }
        
        public static string ContinentEurope {
            get {
                return ResourceManager.GetString("ContinentEurope", resourceCulture);
            }
        }
        
        public static string ContinentNorthamerica {
            get {
                return ResourceManager.GetString("ContinentNorthamerica", resourceCulture);
            }
        }
        
        public static string ContinentOceania {
            get {
                return ResourceManager.GetString("ContinentOceania", resourceCulture);
            }
        }
        
        public static string ContinentSouthamerica {
            get {
                return ResourceManager.GetString("ContinentSouthamerica", resourceCulture);
            }
        }
        
        public static string CoordinatesEast {
            get {
                return ResourceManager.GetString("CoordinatesEast", resourceCulture);
            }
        }
        
        public static string CoordinatesNorth {
            get {
                return ResourceManager.GetString("CoordinatesNorth", resourceCulture);
            }
        }
        
        public static string CoordinatesSouth {
            get {
                return ResourceManager.GetString("CoordinatesSouth", resourceCulture);
            }
        }
        
        public static string CoordinatesWest {
            get {
                return ResourceManager.GetString("CoordinatesWest", resourceCulture);
            }
        }
        
        public static string CopyDownloadAddress {
            get {
                return ResourceManager.GetString("CopyDownloadAddress", resourceCulture);
            }
        }
        
        public static string CopyPasteCopied {
            get {
                return ResourceManager.GetString("CopyPasteCopied", resourceCulture);
            }
        }
        
        public static string CopyPasteNothing {
            get {
                return ResourceManager.GetString("CopyPasteNothing", resourceCulture);
            }
        }
        
        public static string CopyPasteOnlyTable {
            get {
                return ResourceManager.GetString("CopyPasteOnlyTable", resourceCulture);
            }
        }
        
        public static string CopyPastePasted {
            get {
                return ResourceManager.GetString("CopyPastePasted", resourceCulture);
            }
        }
        
        public static string CopyPasteSameTable {
            get {
                return ResourceManager.GetString("CopyPasteSameTable", resourceCulture);
            }
        }
        
        public static string CopyToNewRoute {
            get {
                return ResourceManager.GetString("CopyToNewRoute", resourceCulture);
            }
        }
        
        public static string CreateNewMap {
            get {
                return ResourceManager.GetString("CreateNewMap", resourceCulture);
            }
        }
        
        public static string CreateNewRoundtripHere {
            get {
                return ResourceManager.GetString("CreateNewRoundtripHere", resourceCulture);
            }
        }
        
        public static string CreateNewRouteHere {
            get {
                return ResourceManager.GetString("CreateNewRouteHere", resourceCulture);
            }
        }
        
        public static string CreateRoundTrip {
            get {
                return ResourceManager.GetString("CreateRoundTrip", resourceCulture);
            }
        }
        
        public static string CrosshairInMap {
            get {
                return ResourceManager.GetString("CrosshairInMap", resourceCulture);
            }
        }
        
        public static string CumAltsDown {
            get {
                return ResourceManager.GetString("CumAltsDown", resourceCulture);
            }
        }
        
        public static string CumAltsUp {
            get {
                return ResourceManager.GetString("CumAltsUp", resourceCulture);
            }
        }
        
        public static string CurrentMap {
            get {
                return ResourceManager.GetString("CurrentMap", resourceCulture);
            }
        }
        
        public static string CursorCenter {
            get {
                return ResourceManager.GetString("CursorCenter", resourceCulture);
            }
        }
        
        public static string CursorDest {
            get {
                return ResourceManager.GetString("CursorDest", resourceCulture);
            }
        }
        
        public static string CursorDestAsk {
            get {
                return ResourceManager.GetString("CursorDestAsk", resourceCulture);
            }
        }
        
        public static string CursorDestClear {
            get {
                return ResourceManager.GetString("CursorDestClear", resourceCulture);
            }
        }
        
        public static string CursorDestClearAsk {
            get {
                return ResourceManager.GetString("CursorDestClearAsk", resourceCulture);
            }
        }
        
        public static string CursorDestInfo {
            get {
                return ResourceManager.GetString("CursorDestInfo", resourceCulture);
            }
        }
        
        public static string CursorInfo {
            get {
                return ResourceManager.GetString("CursorInfo", resourceCulture);
            }
        }
        
        public static string CursorNotSet {
            get {
                return ResourceManager.GetString("CursorNotSet", resourceCulture);
            }
        }
        
        public static string CursorSetAllMaps {
            get {
                return ResourceManager.GetString("CursorSetAllMaps", resourceCulture);
            }
        }
        
        public static string Dashboard {
            get {
                return ResourceManager.GetString("Dashboard", resourceCulture);
            }
        }
        
        public static string Dashed {
            get {
                return ResourceManager.GetString("Dashed", resourceCulture);
            }
        }
        
        public static string DatabaseAdd {
            get {
                return ResourceManager.GetString("DatabaseAdd", resourceCulture);
            }
        }
        
        public static string DatabaseDelete {
            get {
                return ResourceManager.GetString("DatabaseDelete", resourceCulture);
            }
        }
        
        public static string DatabaseDeleteMessage {
            get {
                return ResourceManager.GetString("DatabaseDeleteMessage", resourceCulture);
            }
        }
        
        public static string DatabasesText {
            get {
                return ResourceManager.GetString("DatabasesText", resourceCulture);
            }
        }
        
        public static string DatabaseText {
            get {
                return ResourceManager.GetString("DatabaseText", resourceCulture);
            }
        }
        
        public static string DataProtection {
            get {
                return ResourceManager.GetString("DataProtection", resourceCulture);
            }
        }
        
        public static string DataWasSentAlready {
            get {
                return ResourceManager.GetString("DataWasSentAlready", resourceCulture);
            }
        }
        
        public static string DayNightTerminator {
            get {
                return ResourceManager.GetString("DayNightTerminator", resourceCulture);
            }
        }
        
        public static string DbActivate {
            get {
                return ResourceManager.GetString("DbActivate", resourceCulture);
            }
        }
        
        public static string DbActive {
            get {
                return ResourceManager.GetString("DbActive", resourceCulture);
            }
        }
        
        public static string DbMyData {
            get {
                return ResourceManager.GetString("DbMyData", resourceCulture);
            }
        }
        
        public static string DbMyMaps {
            get {
                return ResourceManager.GetString("DbMyMaps", resourceCulture);
            }
        }
        
        public static string DbNew {
            get {
                return ResourceManager.GetString("DbNew", resourceCulture);
            }
        }
        
        public static string DbNotFoundError {
            get {
                return ResourceManager.GetString("DbNotFoundError", resourceCulture);
            }
        }
    }
}
