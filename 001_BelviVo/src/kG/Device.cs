/*
 * A data record for one device, serialized with Newtonsoft.Json under the key names given in each
 * JsonProperty attribute. Every property is a plain field wrapper, and only IsCurrent is left out
 * of the JSON.
 */
using System;
using Newtonsoft.Json;

namespace kG {
	public class Device {

		private int id;
		private DateTime created;
		private DateTime updated;
		private string fingerprint;
		private string machineName;
		private string os;
		private string lang;
		private bool isCurrent;
		[JsonProperty("Id")]
		public int Id {
			get { return id; }
			set { id = value; }
		}
		[JsonProperty("Created")]
		public DateTime Created {
			get { return created; }
			set { created = value; }
		}
		[JsonProperty("Updated")]
		public DateTime Updated {
			get { return updated; }
			set { updated = value; }
		}
		[JsonProperty("Fingerprint")]
		public string Fingerprint {
			get { return fingerprint; }
			set { fingerprint = value; }
		}
		[JsonProperty("Mashinename")]
		public string Mashinename {
			get { return machineName; }
			set { machineName = value; }
		}
		[JsonProperty("Os")]
		public string Os {
			get { return os; }
			set { os = value; }
		}
		[JsonProperty("Lang")]
		public string Lang {
			get { return lang; }
			set { lang = value; }
		}
		/// <summary>
		/// JsonIgnore keeps this flag out of serialization, so it is neither written nor filled
		/// from incoming JSON, and it stays false after deserialization unless code sets it.
		/// </summary>
		[JsonIgnore]
		public bool IsCurrent {
			get { return isCurrent; }
			set { isCurrent = value; }
		}
		
	}
}
