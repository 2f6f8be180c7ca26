/*
 * Keeps one key string per cloud provider in a dictionary that is created on first write. Reads
 * return an empty string when the dictionary is null or lacks the provider, and removing an absent
 * provider does nothing.
 */
using LanraVia.Live.Cloud;
using System.Collections.Generic;

namespace BelviVo.Settings
{
    public class CloudSettings
    {
        public Dictionary<Providers, string> Keys { get; set; }
        public string GetKey(Providers p)
        {
            if ((Keys != null) && (Keys.ContainsKey(p)))
            {
                return Keys[p];
            }
            return string.Empty;
        }
        /// <summary>
        /// An existing key for the same provider is overwritten, not duplicated.
        /// </summary>
        public void SetKey(Providers p, string key)
        {
            if (Keys == null)
            {
                Keys = new Dictionary<Providers, string>();
            }
            Keys[p] = key;
        }
        public void RemoveKey(Providers p)
        {
            if ((Keys != null) && (Keys.ContainsKey(p)))
            {
                Keys.Remove(p);
            }
        }
    }   
}
