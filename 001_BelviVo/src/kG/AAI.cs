using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace kG
{
    /// <summary>
    /// The account as kept on this device: the customer and device at the licence server, the login and the licences.
    /// </summary>
    public class AAI
    {
        [JsonProperty("ClientId")]                         public int ClientId { get; set; }
        [JsonProperty("JtlKunde")]                         public int JtlKunde { get; set; }
        [JsonProperty("DeviceId")]                         public int DeviceId { get; set; }
        [JsonProperty("Mashinename")]                      public String Mashinename { get; set; }
        [JsonProperty("Auth64")]                           public String Auth64 { get; set; }
        [JsonProperty("Subscription64")]                   public String Subscription64 { get; set; }
        [JsonProperty("Verified")]                         public bool Verified { get; set; }
        [JsonProperty("Modules")]                          public List<W7r> Modules { get; set; } = new List<W7r>();
    }
}
