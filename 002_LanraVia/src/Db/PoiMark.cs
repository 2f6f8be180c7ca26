using LanraVia.Db.Style;
using Newtonsoft.Json;
using SQLite;

namespace LanraVia.Db
{
    /// <summary>
    /// A poi of an online poi layer, kept in the layer's cache database by the key of the tile it
    /// was loaded for.
    /// </summary>
    public class PoiMark : Waypoint
    {
        /// <summary>
        /// Id of the poi at its source.
        /// </summary>
        [Indexed]
        public long OriginalId { get; set; }

        [Indexed]
        public string TileKey { get; set; }

        /// <summary>
        /// A plain waypoint with the poi's data, to be saved in a marks database.
        /// </summary>
        [Ignore, JsonIgnore]
        public Waypoint ToWp
        {
            get
            {
                var wp = new Waypoint
                {
                    Name = Name,
                    Info = Info,
                    Source = Source,
                    Links = Links,
                    Coordinate = Coordinate,
                    Datetime = Datetime,
                    Visible = true,
                };
                this.CopyStyleToStyle(wp);
                return wp;
            }
        }
    }
}
