/*
 * Declares which feature is allowed and lists every feature as a numbered enum. Allowed can be
 * read and written. AllowedInitially can only be set, and SetAllowed takes a gJ0 value.
 */
namespace kG
{
    public interface IFeatureFlags
    {
        kG.Feature Allowed { get; set; }
        /// <summary>
        /// Write-only, with no getter, so the initial value cannot be read back through this
        /// interface.
        /// </summary>
        Feature AllowedInitially { set; }
        void SetAllowed(kG.gJ0 version);
    }

    /// <summary>
    /// Each member has an explicit value, 0 to 68 with no gaps, so inserting a member does not
    /// shift the others. There is no Flags attribute, and OR-ing members does not build a set:
    /// Basic (1) | OfflineElevations (2) gives 3, which is SearchFull.
    /// </summary>
    public enum Feature
    {
        /// <summary>
        /// None is 0, the default value of any Feature field never assigned.
        /// </summary>
        None = 0,
        Basic = 1,
        OfflineElevations = 2,
        SearchFull = 3,
        AlternativeRoutes = 4,
        Tracknavigation = 5,
        RoutingOptionsFull = 6,
        RoutingOptionsLimited = 7,
        OfflineMaps = 8,
        OfflineRouting = 9,
        ShareData = 10,
        ShareLocation = 11,
        Weather = 12,
        WeatherYRNO = 13,
        RoundTrips = 14,
        RouteOptionCurvy = 15,
        RoadSurface = 16,
        Tracklogs = 17,
        PoisAlongRoute = 18,
        TravelExpenses = 19,
        Max3 = 20,
        Max99 = 21,
        ExportGpx = 22,
        ExportOther = 23,
        WriteableDbs = 24,
        EditInMap = 25,
        EditInMap2 = 26,
        PM = 27,
        Search = 28,
        Print = 29,
        PlanningRts = 30,
        PlanningRtsEx = 31,
        Routing = 32,
        GpsSendReceive = 33,
        ImportGpx = 34,
        ImportOther = 35,
        MapExport = 36,
        OnlinePoiLayer = 37,
        PlanningTrsWps = 38,
        DownloadTours = 39,
        DownloadMaps = 40,
        GpsOnline = 41,
        Navi = 42,
        Live = 43,
        Connections = 44,
        MultiMapwindows = 45,
        NetDrop = 46,
        CalibrateMaps = 47,
        QmvrCompiler = 48,
        Multitracking = 49,
        Roadbookeditor = 50,
        ShapeFormat = 51,
        Drawings = 52,
        Projects = 53,
        RouteOptimization = 54,
        Traffic = 55,
        DemShader = 56,
        QvPhoto = 57,
        MaintenanceUpdateApp = 58,
        OnlyQvNotEr = 59,
        DatatypesEx = 60,
        ChooseMaps = 61,
        Trip = 62,
        ExtentedTrackEditing = 63,
        EditDefaultStyle = 64,
        GoogleMaps = 65,
        Stau = 66,
        Petrolprices = 67,
        CloudSync = 68,
    }
}
