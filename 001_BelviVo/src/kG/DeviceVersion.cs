/*
 * A data record holding a version string tied to a device by DeviceId, serialized with
 * Newtonsoft.Json under the keys named in its JsonProperty attributes; every property just reads
 * or writes its backing field.
 */
using System;
using Newtonsoft.Json;

namespace kG {
	public class DeviceVersion {

		private int id;
		private DateTime created;
		private DateTime updated;
		private int deviceId;
		private string qvxVersion;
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
		[JsonProperty("DeviceId")]
		public int DeviceId {
			get { return deviceId; }
			set { deviceId = value; }
		}
		[JsonProperty("QvxVersion")]
		public string QvxVersion {
			get { return qvxVersion; }
			set { qvxVersion = value; }
		}

	}
}
