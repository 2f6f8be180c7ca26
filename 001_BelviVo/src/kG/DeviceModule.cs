/*
 * A data record linking a client, a device and a module with an integer status, serialized through
 * Newtonsoft.Json under the keys in its JsonProperty attributes. Clone returns a separate copy
 * that can be edited without touching the original.
 */
using System;
using Newtonsoft.Json;

namespace kG {
	public class DeviceModule {

		private int id;
		private DateTime created;
		private DateTime updated;
		private int clientId;
		private int deviceId;
		private int moduleId;
		private int status;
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
		[JsonProperty("ClientId")]
		public int ClientId {
			get { return clientId; }
			set { clientId = value; }
		}
		[JsonProperty("DeviceId")]
		public int DeviceId {
			get { return deviceId; }
			set { deviceId = value; }
		}
		[JsonProperty("ModuleId")]
		public int ModuleId {
			get { return moduleId; }
			set { moduleId = value; }
		}
		[JsonProperty("Status")]
		public int Status {
			get { return status; }
			set { status = value; }
		}
		/// <summary>
		/// MemberwiseClone copies every field, and all of them are ints or DateTime values, so the
		/// copy shares no mutable state with this instance.
		/// </summary>
		public DeviceModule Clone() {
			return this.MemberwiseClone() as DeviceModule;
		}
	}
}
