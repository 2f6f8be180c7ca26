/*
 * Gathers the options for drawing vector maps: scale factors for lines, icons and fonts,
 * transparency settings, zoom offsets, a level of detail, toggles for which feature kinds are
 * drawn, visible POI categories, the theme and icon resource names, and hill-shading parameters.
 * Each value is a plain get/set pair with no validation, and defaults come from the field
 * initializers and the constructor. GetMaxPoiWayCounts turns the level of detail into limits on
 * POI and way counts. HasAnyTransparency reports whether area transparency or color replacement is
 * switched on.
 */
using LanraVia.Geo;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Resources;

namespace LanraVia.Cyterix
{
    public class VecmapSettings
    {
        private float lineFactor;

        private float iconFactor;

        private float fontFactor;

        private float areaTransparency;

        private float lineTransparency;

        /// <summary>
        /// Held as an int next to the DoReplaceColorTransparent flag; HasAnyTransparency reads only
        /// the flag, never this value.
        /// </summary>
        private int replaceColorTransparent;

        private bool doReplaceColorTransparent;

        private int zoomOffset;

        private int zoomOffsetPois;

        /// <summary>
        /// Starts at Medium, which GetMaxPoiWayCounts maps to 150 POIs and 2500 ways; the
        /// constructor does not override it.
        /// </summary>
        private eLevelOfDetail levelOfDetail = eLevelOfDetail.Medium;

        private int zoomOffsetPolygons;

        /// <summary>
        /// Every render toggle from here to renderTiles starts true except renderAreasWhenOverlay,
        /// and the constructor leaves all of them unchanged.
        /// </summary>
        private bool renderMapsforgeInternalPois = true;

        private int poiGroupsVisible;

        private bool renderAreasWhenOverlay;

        private bool renderPoisAsMapmarks = true;

        private bool renderPois = true;

        private bool renderRoads = true;

        private bool renderAreas = true;

        private bool renderTiles = true;

        /// <summary>
        /// The constructor sets this to an empty list, so it is non-null unless a caller assigns
        /// null.
        /// </summary>
        private List<string> visiblePoiCategories;

        private string renderTheme;

        private string iconsResourcePath;

        private int demShaderType;
        /// <summary>
        /// The hill-shade defaults of 337 and 2 are kept by the constructor, which never sets them.
        /// </summary>
        private float hillShadeSunAngle = 337f;
        private float hillShadeZFactor = 2f;        

        public float LineFactor
        {
            get
            {
                return lineFactor;
            }
            set
            {
                lineFactor = value;
            }
        }

        public float IconFactor
        {
            get
            {
                return iconFactor;
            }
            set
            {
                iconFactor = value;
            }
        }

        public float FontFactor
        {
            get
            {
                return fontFactor;
            }
            set
            {
                fontFactor = value;
            }
        }

        public float AreaTransparency
        {
            get
            {
                return areaTransparency;
            }
            set
            {
                areaTransparency = value;
            }
        }

        public float LineTransparency
        {
            get
            {
                return lineTransparency;
            }
            set
            {
                lineTransparency = value;
            }
        }

        public bool HasAnyTransparency
        {
            get
            {
                // Only AreaTransparency and the replace flag count here; LineTransparency and the
                // ReplaceColorTransparent value are not read. The float test is exact, so 0.0001
                // already counts as transparent.
                return this.AreaTransparency != 0 || this.DoReplaceColorTransparent;
            }
        }

        public int ReplaceColorTransparent
        {
            get
            {
                return replaceColorTransparent;
            }
            set
            {
                replaceColorTransparent = value;
            }
        }

        public bool DoReplaceColorTransparent
        {
            get
            {
                return doReplaceColorTransparent;
            }
            set
            {
                doReplaceColorTransparent = value;
            }
        }

        /// <summary>
        /// The constructor starts the zoom offsets at 0, and no range is enforced, so negative
        /// values are stored as given.
        /// </summary>
        public int ZoomOffset
        {
            get
            {
                return zoomOffset;
            }
            set
            {
                zoomOffset = value;
            }
        }

        public int ZoomOffsetPois
        {
            get
            {
                return zoomOffsetPois;
            }
            set
            {
                zoomOffsetPois = value;
            }
        }

        public eLevelOfDetail LevelOfDetail
        {
            get
            {
                return levelOfDetail;
            }
            set
            {
                levelOfDetail = value;
            }
        }

        /// <summary>
        /// Maps LevelOfDetail to limits on POI and way counts through a chain of early returns.
        /// Both out values are written before any branch, so callers always receive a value.
        /// </summary>
        public void GetMaxPoiWayCounts(out int maxpois, out int maxways)
        {
            // Fallback for any level other than Low, Medium or High: 500 POIs and 1000000 ways.
            maxpois = 500;
            maxways = 1000000;

            // Low gives 100 and 1000, Medium 150 and 2500, and High 200 and 5000. The way cap
            // grows faster than the POI cap, by 2.5x against 1.5x from Low to Medium.
            if (this.LevelOfDetail == eLevelOfDetail.Low)
            {
                maxpois = 100;
                maxways = 1000;
                return;
            }

            if (this.LevelOfDetail == eLevelOfDetail.Medium)
            {
                maxpois = 150;
                maxways = 2500;
                return;
            }

            if (this.LevelOfDetail == eLevelOfDetail.High)
            {
                maxpois = 200;
                maxways = 5000;
                return;
            }
        }


        public int PoiGroupsVisible
        {
            get
            {
                return poiGroupsVisible;
            }
            set
            {
                poiGroupsVisible = value;
            }
        }

        public bool RenderMapsforgeInternalPois
        {
            get
            {
                return renderMapsforgeInternalPois;
            }
            set
            {
                renderMapsforgeInternalPois = value;
            }
        }

        public bool RenderAreasWhenOverlay
        {
            get
            {
                return renderAreasWhenOverlay;
            }
            set
            {
                renderAreasWhenOverlay = value;
            }
        }

        public bool RenderPoisAsMapmarks
        {
            get
            {
                return renderPoisAsMapmarks;
            }
            set
            {
                renderPoisAsMapmarks = value;
            }
        }

        public bool RenderPois
        {
            get
            {
                return renderPois;
            }
            set
            {
                renderPois = value;
            }
        }

        public bool RenderRoads
        {
            get
            {
                return renderRoads;
            }
            set
            {
                renderRoads = value;
            }
        }

        public bool RenderAreas
        {
            get
            {
                return renderAreas;
            }
            set
            {
                renderAreas = value;
            }
        }

        public bool RenderTiles
        {
            get
            {
                return renderTiles;
            }
            set
            {
                renderTiles = value;
            }
        }

        /// <summary>
        /// The list object is exposed directly, so callers that add categories change this
        /// instance's own list.
        /// </summary>
        public List<string> VisiblePoiCategories
        {
            get
            {
                return visiblePoiCategories;
            }
            set
            {
                visiblePoiCategories = value;
            }
        }

        public string RenderTheme
        {
            get
            {
                return renderTheme;
            }
            set
            {
                renderTheme = value;
            }
        }

        public string IconsResourcePath
        {
            get
            {
                return iconsResourcePath;
            }
            set
            {
                iconsResourcePath = value;
            }
        }

        public int DemShaderType
        {
            get
            {
                return demShaderType;
            }
            set
            {
                demShaderType = value;
            }
        }

        public float HillShadeSunAngle
        {
            get
            {
                return hillShadeSunAngle;
            }
            set
            {
                hillShadeSunAngle = value;
            }
        }

        public float HillShadeZFactor
        {
            get
            {
                return hillShadeZFactor;
            }
            set
            {
                hillShadeZFactor = value;
            }
        }

        /// <summary>
        /// Sets the three scale factors to 1 so drawing is unscaled, sets the zoom offsets and area
        /// transparency to zero, and makes one POI group visible.
        /// </summary>
        public VecmapSettings()
        {
            this.LineFactor = 1f;
            this.IconFactor = 1f;
            this.FontFactor = 1f;
            this.ZoomOffset = 0;
            this.ZoomOffsetPois = 0;
            // An empty string rather than null, so RenderTheme starts non-null.
            this.RenderTheme = string.Empty;

            this.AreaTransparency = 0;
            this.VisiblePoiCategories = new List<string>();
            this.PoiGroupsVisible = 1;
        }
    }
}
