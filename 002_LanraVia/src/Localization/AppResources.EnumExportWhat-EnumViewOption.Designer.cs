namespace LanraVia.Localization {
    public partial class AppResources {
        
        public static string enum_ExportWhat_SelectWithRectangle {
            get {
                return ResourceManager.GetString("enum_ExportWhat_SelectWithRectangle", resourceCulture);
            }
        }
        
        public static string enum_MapCenter_HeadingForward {
            get {
                return ResourceManager.GetString("enum_MapCenter_HeadingForward", resourceCulture);
            }
        }
        
        public static string enum_MapCenter_MapCenter {
            get {
                return ResourceManager.GetString("enum_MapCenter_MapCenter", resourceCulture);
            }
        }
        
        public static string enum_MapExportFormat_Printer {
            get {
                return ResourceManager.GetString("enum_MapExportFormat_Printer", resourceCulture);
            }
        }
        
        public static string enum_MapExportFormat_Raster_Jpg {
            get {
                return ResourceManager.GetString("enum_MapExportFormat_Raster_Jpg", resourceCulture);
            }
        }
        
        public static string enum_MapExportFormat_Raster_Png_24 {
            get {
                return ResourceManager.GetString("enum_MapExportFormat_Raster_Png_24", resourceCulture);
            }
        }
        
        public static string enum_MapExportFormat_Raster_Cyterix {
            get {
                return ResourceManager.GetString("enum_MapExportFormat_Raster_Cyterix", resourceCulture);
            }
        }
        
        public static string enum_MapExportFormat_Raster_Qmz {
            get {
                return ResourceManager.GetString("enum_MapExportFormat_Raster_Qmz", resourceCulture);
            }
        }
        
        public static string enum_MapOrientation_HeadingUp {
            get {
                return ResourceManager.GetString("enum_MapOrientation_HeadingUp", resourceCulture);
            }
        }
        
        public static string enum_MapOrientation_NextStationUp {
            get {
                return ResourceManager.GetString("enum_MapOrientation_NextStationUp", resourceCulture);
            }
        }
        
        public static string enum_MapOrientation_NorthUp {
            get {
                return ResourceManager.GetString("enum_MapOrientation_NorthUp", resourceCulture);
            }
        }
        
        public static string enum_ModuleActivationStatus_Activated {
            get {
                return ResourceManager.GetString("enum_ModuleActivationStatus_Activated", resourceCulture);
            }
        }
        
        public static string enum_ModuleActivationStatus_Available {
            get {
                return ResourceManager.GetString("enum_ModuleActivationStatus_Available", resourceCulture);
            }
        }
        
        public static string enum_ModuleActivationStatus_NotActivated {
            get {
                return ResourceManager.GetString("enum_ModuleActivationStatus_NotActivated", resourceCulture);
            }
        }
        
        public static string enum_ModuleActivationStatus_NotAvailable {
            get {
                return ResourceManager.GetString("enum_ModuleActivationStatus_NotAvailable", resourceCulture);
            }
        }
        
        public static string enum_ModuleActivationStatus_Useless {
            get {
                return ResourceManager.GetString("enum_ModuleActivationStatus_Useless", resourceCulture);
            }
        }
        
        public static string enum_ModuleActivationStatus_Waiting {
            get {
                return ResourceManager.GetString("enum_ModuleActivationStatus_Waiting", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_AlternativeRoutes {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_AlternativeRoutes", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidBorderCrossing {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidBorderCrossing", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidCities {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidCities", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidFerries {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidFerries", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidHighway {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidHighway", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidLowEmmisionZones {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidLowEmmisionZones", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidNarrowRoads {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidNarrowRoads", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidSameRoadTwice {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidSameRoadTwice", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidToll {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidToll", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidTraffic {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidTraffic", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidTunnels {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidTunnels", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidUnpaved {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidUnpaved", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionAvoidUTurns {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionAvoidUTurns", resourceCulture);
            }
        }
        
        public static string enum_MoreOptionFlags_OptionLoadRouterDbInMemory {
            get {
                return ResourceManager.GetString("enum_MoreOptionFlags_OptionLoadRouterDbInMemory", resourceCulture);
            }
        }
        
        public static string enum_NewMapOtion_ImportSingleMapFromFile {
            get {
                return ResourceManager.GetString("enum_NewMapOtion_ImportSingleMapFromFile", resourceCulture);
            }
        }
        
        public static string enum_NewMapOtion_WebTileMapLocalFolder {
            get {
                return ResourceManager.GetString("enum_NewMapOtion_WebTileMapLocalFolder", resourceCulture);
            }
        }
        
        public static string enum_NewMapOtion_WebTileMapOnline {
            get {
                return ResourceManager.GetString("enum_NewMapOtion_WebTileMapOnline", resourceCulture);
            }
        }
        
        public static string enum_OptionFlags_VehicleHiking {
            get {
                return ResourceManager.GetString("enum_OptionFlags_VehicleHiking", resourceCulture);
            }
        }
        
        public static string enum_OptionFlags_VehicleMotorcycleCurvy {
            get {
                return ResourceManager.GetString("enum_OptionFlags_VehicleMotorcycleCurvy", resourceCulture);
            }
        }
        
        public static string enum_OptionFlags_VehicleMoutainbike {
            get {
                return ResourceManager.GetString("enum_OptionFlags_VehicleMoutainbike", resourceCulture);
            }
        }
        
        public static string enum_OptionFlags_VehicleRacebike {
            get {
                return ResourceManager.GetString("enum_OptionFlags_VehicleRacebike", resourceCulture);
            }
        }
        
        public static string enum_OptionFlags_VehicleScooter {
            get {
                return ResourceManager.GetString("enum_OptionFlags_VehicleScooter", resourceCulture);
            }
        }
        
        public static string enum_OptionFlags_VehicleSmallTruck {
            get {
                return ResourceManager.GetString("enum_OptionFlags_VehicleSmallTruck", resourceCulture);
            }
        }
        
        public static string enum_OptionFlags_VehicleTruck {
            get {
                return ResourceManager.GetString("enum_OptionFlags_VehicleTruck", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Accommodation {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Accommodation", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Activity {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Activity", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_All {
            get {
                return ResourceManager.GetString("enum_PoiGroup_All", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_AllOthers {
            get {
                return ResourceManager.GetString("enum_PoiGroup_AllOthers", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Amenity {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Amenity", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_ATM {
            get {
                return ResourceManager.GetString("enum_PoiGroup_ATM", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Attraction {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Attraction", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_AutoServices {
            get {
                return ResourceManager.GetString("enum_PoiGroup_AutoServices", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Bank {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Bank", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Camping {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Camping", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_CivilInfrastructure {
            get {
                return ResourceManager.GetString("enum_PoiGroup_CivilInfrastructure", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_CommercialIndustrial {
            get {
                return ResourceManager.GetString("enum_PoiGroup_CommercialIndustrial", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_E_Charging {
            get {
                return ResourceManager.GetString("enum_PoiGroup_E_Charging", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Eating_Drinking {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Eating_Drinking", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_EmergencyServices {
            get {
                return ResourceManager.GetString("enum_PoiGroup_EmergencyServices", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Entertainment {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Entertainment", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Fastfood {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Fastfood", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_FoodDrink {
            get {
                return ResourceManager.GetString("enum_PoiGroup_FoodDrink", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Health {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Health", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Historic {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Historic", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_LandMark {
            get {
                return ResourceManager.GetString("enum_PoiGroup_LandMark", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Laundry {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Laundry", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Leisure {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Leisure", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Lodging {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Lodging", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_LodgingInfrastructure {
            get {
                return ResourceManager.GetString("enum_PoiGroup_LodgingInfrastructure", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Military {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Military", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Money {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Money", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Natural {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Natural", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Parking {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Parking", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Petrol {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Petrol", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Places {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Places", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Police {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Police", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_ProtectedAreas {
            get {
                return ResourceManager.GetString("enum_PoiGroup_ProtectedAreas", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Public_Transport {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Public_Transport", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_PublicTransport {
            get {
                return ResourceManager.GetString("enum_PoiGroup_PublicTransport", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Religion {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Religion", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Restaurant {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Restaurant", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Road_Surface {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Road_Surface", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_RoadMarker {
            get {
                return ResourceManager.GetString("enum_PoiGroup_RoadMarker", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_ScenicRoutes {
            get {
                return ResourceManager.GetString("enum_PoiGroup_ScenicRoutes", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Services {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Services", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Shop {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Shop", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Shopping {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Shopping", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_SpecialistServices {
            get {
                return ResourceManager.GetString("enum_PoiGroup_SpecialistServices", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Supermarket {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Supermarket", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Toilet {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Toilet", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_Tourism {
            get {
                return ResourceManager.GetString("enum_PoiGroup_Tourism", resourceCulture);
            }
        }
        
        public static string enum_PoiGroup_TouristInformation {
            get {
                return ResourceManager.GetString("enum_PoiGroup_TouristInformation", resourceCulture);
            }
        }
        
        public static string enum_ShaderType_Atlas2500 {
            get {
                return ResourceManager.GetString("enum_ShaderType_Atlas2500", resourceCulture);
            }
        }
        
        public static string enum_ShaderType_Atlas5000 {
            get {
                return ResourceManager.GetString("enum_ShaderType_Atlas5000", resourceCulture);
            }
        }
        
        public static string enum_ShaderType_Atlas7000 {
            get {
                return ResourceManager.GetString("enum_ShaderType_Atlas7000", resourceCulture);
            }
        }
        
        public static string enum_ShaderType_Atlas9000 {
            get {
                return ResourceManager.GetString("enum_ShaderType_Atlas9000", resourceCulture);
            }
        }
        
        public static string enum_ShaderType_Hillshading {
            get {
                return ResourceManager.GetString("enum_ShaderType_Hillshading", resourceCulture);
            }
        }
        
        public static string enum_ShaderType_Slopeshader {
            get {
                return ResourceManager.GetString("enum_ShaderType_Slopeshader", resourceCulture);
            }
        }
        
        public static string enum_ShopStatus_Imported {
            get {
                return ResourceManager.GetString("enum_ShopStatus_Imported", resourceCulture);
            }
        }
        
        public static string enum_ShopStatus_Locked {
            get {
                return ResourceManager.GetString("enum_ShopStatus_Locked", resourceCulture);
            }
        }
        
        public static string enum_ShopStatus_Ordered {
            get {
                return ResourceManager.GetString("enum_ShopStatus_Ordered", resourceCulture);
            }
        }
        
        public static string enum_ShopStatus_Payed {
            get {
                return ResourceManager.GetString("enum_ShopStatus_Payed", resourceCulture);
            }
        }
        
        public static string enum_ShopStatus_Storno {
            get {
                return ResourceManager.GetString("enum_ShopStatus_Storno", resourceCulture);
            }
        }
        
        public static string enum_ViewOption_About {
            get {
                return ResourceManager.GetString("enum_ViewOption_About", resourceCulture);
            }
        }
        
        public static string enum_ViewOption_Diagnose {
            get {
                return ResourceManager.GetString("enum_ViewOption_Diagnose", resourceCulture);
            }
        }
        
        public static string enum_ViewOption_License {
            get {
                return ResourceManager.GetString("enum_ViewOption_License", resourceCulture);
            }
        }
        
        public static string enum_ViewOption_ReleaseNotes {
            get {
                return ResourceManager.GetString("enum_ViewOption_ReleaseNotes", resourceCulture);
            }
        }
    }
}
