namespace LanraVia.Localization {
    public partial class AppResources {

        public static string DbOnlineMapsPois {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DbOnlineMapsPois", resourceCulture);
            }
        }
        
        public static string DbSampleMaps {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DbSampleMaps", resourceCulture);
            }
        }
        
        public static string DbSharedLocations {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DbSharedLocations", resourceCulture);
            }
        }
        
        public static string DeactivateApp {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeactivateApp", resourceCulture);
            }
        }
        
        public static string DeleteFilesToo {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeleteFilesToo", resourceCulture);
            }
        }
        
        public static string DeleteInstallationFile {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeleteInstallationFile", resourceCulture);
            }
        }
        
        public static string DeletingFile {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeletingFile", resourceCulture);
            }
        }
        
        public static string DemoMessage {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DemoMessage", resourceCulture);
            }
        }
        
        public static string DemoPurchasedThx {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DemoPurchasedThx", resourceCulture);
            }
        }
        
        public static string DemoTexts {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DemoTexts", resourceCulture);
            }
        }
        
        public static string Diagram {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Diagram", resourceCulture);
            }
        }
        
        public static string DialogCancel {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DialogCancel", resourceCulture);
            }
        }
        
        public static string DialogNo {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DialogNo", resourceCulture);
            }
        }
        
        public static string DialogOk {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DialogOk", resourceCulture);
            }
        }
        
        public static string DialogYes {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DialogYes", resourceCulture);
            }
        }
        
        public static string DirectionArrows {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DirectionArrows", resourceCulture);
            }
        }
        
        public static string Directions {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Directions", resourceCulture);
            }
        }
        
        public static string DownloadAndInstall {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DownloadAndInstall", resourceCulture);
            }
        }
        
        public static string DownloadAsk {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DownloadAsk", resourceCulture);
            }
        }
        
        public static string DownloadTours {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DownloadTours", resourceCulture);
            }
        }
        
        public static string DrawAddPoint {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawAddPoint", resourceCulture);
            }
        }
        
        public static string DrawAddPoints {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawAddPoints", resourceCulture);
            }
        }
        
        public static string DrawAppendPoint {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawAppendPoint", resourceCulture);
            }
        }
        
        public static string DrawAppendPoints {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawAppendPoints", resourceCulture);
            }
        }
        
        public static string DrawDeletePoints {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawDeletePoints", resourceCulture);
            }
        }
        
        public static string DrawingToolboxNewEntities {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawingToolboxNewEntities", resourceCulture);
            }
        }
        
        public static string DrawInsert {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawInsert", resourceCulture);
            }
        }
        
        public static string DrawMove {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawMove", resourceCulture);
            }
        }
        
        public static string DrawMovePoints {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawMovePoints", resourceCulture);
            }
        }
        
        public static string DrawNewRoute {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawNewRoute", resourceCulture);
            }
        }
        
        public static string DrawNewRouteHint {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawNewRouteHint", resourceCulture);
            }
        }
        
        public static string DrawNewTrack {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawNewTrack", resourceCulture);
            }
        }
        
        public static string DrawSnap {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DrawSnap", resourceCulture);
            }
        }
        
        public static string EditValue {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EditValue", resourceCulture);
            }
        }
        
        public static string ElevAscent {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ElevAscent", resourceCulture);
            }
        }
        
        public static string ElevationAcsending {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ElevationAcsending", resourceCulture);
            }
        }
        
        public static string ElevationDescending {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ElevationDescending", resourceCulture);
            }
        }
        
        public static string ElevDescent {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ElevDescent", resourceCulture);
            }
        }
        
        public static string EmailBody {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EmailBody", resourceCulture);
            }
        }
        
        public static string EmailSubject {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EmailSubject", resourceCulture);
            }
        }
        
        public static string EmailSubject2 {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EmailSubject2", resourceCulture);
            }
        }
        
        public static string EndRoute {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EndRoute", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_AddresseOnline {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_AddresseOnline", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_Coordinates {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_Coordinates", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_DistLocationCursor {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_DistLocationCursor", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_DistTimeToDest {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_DistTimeToDest", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_Elevation {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_Elevation", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_ElevationOnline {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_ElevationOnline", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_GpsAlt {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_GpsAlt", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_GpsCourse {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_GpsCourse", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_GpsHorizontalAccuracy {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_GpsHorizontalAccuracy", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_GpsOkFix {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_GpsOkFix", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_GpsSatellites {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_GpsSatellites", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_GpsSpeed {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_GpsSpeed", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_GpsTime {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_GpsTime", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_GpsVerticalAccuracy {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_GpsVerticalAccuracy", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_Info123 {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_Info123", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_InstructionIcon {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_InstructionIcon", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_InstructionSpeech {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_InstructionSpeech", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_InstructionText {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_InstructionText", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_MagneticVariation {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_MagneticVariation", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_RoadsurfaceOnline {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_RoadsurfaceOnline", resourceCulture);
            }
        }
        
        public static string enum_DashElementInfos_TimeZoneOnline {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_DashElementInfos_TimeZoneOnline", resourceCulture);
            }
        }
        
        public static string enum_eFilter_Cursor {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eFilter_Cursor", resourceCulture);
            }
        }
        
        public static string enum_eFilter_Info {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eFilter_Info", resourceCulture);
            }
        }
        
        public static string enum_eFilter_MapDetail {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eFilter_MapDetail", resourceCulture);
            }
        }
        
        public static string enum_eFilter_MyLocation {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eFilter_MyLocation", resourceCulture);
            }
        }
        
        public static string enum_eFilter_Name {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eFilter_Name", resourceCulture);
            }
        }
        
        public static string enum_eFilter_NoOnlineMaps {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eFilter_NoOnlineMaps", resourceCulture);
            }
        }
        
        public static string enum_eLevelOfDetail_High {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eLevelOfDetail_High", resourceCulture);
            }
        }
        
        public static string enum_eLevelOfDetail_Low {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eLevelOfDetail_Low", resourceCulture);
            }
        }
        
        public static string enum_eLevelOfDetail_Manual {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eLevelOfDetail_Manual", resourceCulture);
            }
        }
        
        public static string enum_eLevelOfDetail_Medium {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eLevelOfDetail_Medium", resourceCulture);
            }
        }
        
        public static string enum_eUnits_AreaAr {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eUnits_AreaAr", resourceCulture);
            }
        }
        
        public static string enum_eUnits_AreaHectar {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eUnits_AreaHectar", resourceCulture);
            }
        }
        
        public static string enum_eUnits_AreaSquareKilometer {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eUnits_AreaSquareKilometer", resourceCulture);
            }
        }
        
        public static string enum_eUnits_AreaSquareMeter {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eUnits_AreaSquareMeter", resourceCulture);
            }
        }
        
        public static string enum_eUnits_English {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eUnits_English", resourceCulture);
            }
        }
        
        public static string enum_eUnits_Metric {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eUnits_Metric", resourceCulture);
            }
        }
        
        public static string enum_eUnits_Nautical {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eUnits_Nautical", resourceCulture);
            }
        }
        
        public static string enum_eWhat_Coordinates {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_Coordinates", resourceCulture);
            }
        }
        
        public static string enum_eWhat_Dbs {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_Dbs", resourceCulture);
            }
        }
        
        public static string enum_eWhat_Maps {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_Maps", resourceCulture);
            }
        }
        
        public static string enum_eWhat_MyDataSmart {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_MyDataSmart", resourceCulture);
            }
        }
        
        public static string enum_eWhat_PlaceOrAddress {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_PlaceOrAddress", resourceCulture);
            }
        }
        
        public static string enum_eWhat_PlacesSmart {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_PlacesSmart", resourceCulture);
            }
        }
        
        public static string enum_eWhat_Pois {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_Pois", resourceCulture);
            }
        }
        
        public static string enum_eWhat_Routes {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_Routes", resourceCulture);
            }
        }
        
        public static string enum_eWhat_Tables {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_Tables", resourceCulture);
            }
        }
        
        public static string enum_eWhat_Tours {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_Tours", resourceCulture);
            }
        }
        
        public static string enum_eWhat_Tracks {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_Tracks", resourceCulture);
            }
        }
        
        public static string enum_eWhat_Wps {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhat_Wps", resourceCulture);
            }
        }
        
        public static string enum_eWhere_CurrentFolder {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_CurrentFolder", resourceCulture);
            }
        }
        
        public static string enum_eWhere_DbCurrent {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_DbCurrent", resourceCulture);
            }
        }
        
        public static string enum_eWhere_DbsAllConnections {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_DbsAllConnections", resourceCulture);
            }
        }
        
        public static string enum_eWhere_DbsCurrentConnection {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_DbsCurrentConnection", resourceCulture);
            }
        }
        
        public static string enum_eWhere_easyROUTES {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_easyROUTES", resourceCulture);
            }
        }
        
        public static string enum_eWhere_GeoNamesOrg {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_GeoNamesOrg", resourceCulture);
            }
        }
        
        public static string enum_eWhere_GoogleGeocoding {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_GoogleGeocoding", resourceCulture);
            }
        }
        
        public static string enum_eWhere_GooglePlaces {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_GooglePlaces", resourceCulture);
            }
        }
        
        public static string enum_eWhere_GPSies {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_GPSies", resourceCulture);
            }
        }
        
        public static string enum_eWhere_MicrosoftMaps {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_MicrosoftMaps", resourceCulture);
            }
        }
        
        public static string enum_eWhere_None {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_None", resourceCulture);
            }
        }
        
        public static string enum_eWhere_OsmNominatim {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_OsmNominatim", resourceCulture);
            }
        }
        
        public static string enum_eWhere_OsmOverpass {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_OsmOverpass", resourceCulture);
            }
        }
        
        public static string enum_eWhere_CyterixAll {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_CyterixAll", resourceCulture);
            }
        }
        
        public static string enum_eWhere_CyterixCurrent {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_CyterixCurrent", resourceCulture);
            }
        }
        
        public static string enum_eWhere_QvDownloadPortal {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_QvDownloadPortal", resourceCulture);
            }
        }
        
        public static string enum_eWhere_TableCurrent {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_TableCurrent", resourceCulture);
            }
        }
        
        public static string enum_eWhere_Wikidata {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_eWhere_Wikidata", resourceCulture);
            }
        }
        
        public static string enum_ExportWhat_CurrentMapDetail {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_ExportWhat_CurrentMapDetail", resourceCulture);
            }
        }
        
        public static string enum_ExportWhat_CurrentSelection {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_ExportWhat_CurrentSelection", resourceCulture);
            }
        }
        
        public static string enum_ExportWhat_MainmapExtents {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("enum_ExportWhat_MainmapExtents", resourceCulture);
            }
        }
    }
}
