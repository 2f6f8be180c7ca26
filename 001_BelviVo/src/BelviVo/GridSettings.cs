using static LanraVia.Geo.Units;

namespace BelviVo
{
    /// <summary>
    /// Coordinate grid drawn over the map: a fixed line distance in Width, or with Width 0 a
    /// distance chosen from the map scale and divided by LineScaleFactor (2 fine, 1 normal, 0.5 wide).
    /// </summary>
    public class GridSettings
    {
        public GridSettings()
        {
        }

        public GridSettings(eGridUnit unit)
        {
            Unit = unit;
        }

        public eGridUnit Unit { get; set; }

        public int Width { get; set; }

        /// <summary>
        /// ARGB line colour.
        /// </summary>
        public int Color { get; set; } = Eto.Drawing.Colors.Gray.ToArgb();

        public float LineScaleFactor { get; set; } = 1f;
    }
}
