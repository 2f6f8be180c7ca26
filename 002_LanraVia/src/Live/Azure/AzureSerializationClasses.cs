/*
 * Plain data holders for results and location records from a remote endpoint. Only AzureResult is
 * public, and its setters can be called only from inside this assembly.
 */
using System.Collections.Generic;

namespace LanraVia.Live.Azure
{
    //from endpoint
    public class AzureResult
    {
        public string NewRecordId { get; internal set; }
        public string Status { get; internal set; }
        public bool Ok { get; internal set; }
        public bool Done { get; internal set; }
        public List<LocationRecordFull> Locations { get; internal set; }
        public AzureResult()
        {
            // Status starts as an empty string rather than null, so callers can read or compare it
            // before any result has been filled in.
            Status = "";
        }
    }
    internal class LocationRecordLong
    {
        public string Location { get; set; }
        public string Name { get; set; }
        public string SharedWith { get; set; }
        public string Message { get; set; }
    }
    internal class LocationRecordShort
    {
        public string Location { get; set; }
        public string Message { get; set; }
    }
}
