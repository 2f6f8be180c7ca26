using System;

namespace LanraVia.Live.Azure
{
    /// <summary>
    /// A shared location as the service returns it.
    /// </summary>
    public class LocationRecordFull
    {
        public string Id { get; set; }
        /// <summary>
        /// "latitude,longitude,altitude", invariant culture.
        /// </summary>
        public string Location { get; set; }
        public string Name { get; set; }
        public string SharedWith { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Time of the last update, UTC.
        /// </summary>
        public DateTime Updated { get; set; }
    }
}
