namespace BelviVo
{
    /// <summary>
    /// Names of the icon files the toolbar commands load through IconFactory; each answers its own
    /// name, which is the icon's file name.
    /// </summary>
    public static class FileResources
    {
        public const string Planning_DownloadToursOutline = nameof(Planning_DownloadToursOutline);
        public const string Planning_DrawingOutline = nameof(Planning_DrawingOutline);
        public const string Planning_ExportMapOutline = nameof(Planning_ExportMapOutline);
        public const string Planning_PinHollow = nameof(Planning_PinHollow);
        public const string Planning_Print = nameof(Planning_Print);
        public const string Planning_PrintOutline = nameof(Planning_PrintOutline);
        public const string Planning_Route = nameof(Planning_Route);
        public const string Planning_RouteHollow = nameof(Planning_RouteHollow);
        public const string Planning_RouteRoundTripOutline = nameof(Planning_RouteRoundTripOutline);
        public const string Planning_TrackHollow = nameof(Planning_TrackHollow);
        public const string Settings_ControlsShort = nameof(Settings_ControlsShort);
    }
}
