/*
 * A data record for a UI interaction tied to a device, serialized with Newtonsoft.Json under the
 * keys in its JsonProperty attributes; the element is identified by an int, and extra detail
 * travels in two free string fields and two int fields. Unlike the other records here, it has
 * Created but no Updated.
 */
using System;
using Newtonsoft.Json;

namespace kG {
	public class UiEvent {

		private int id;
		private DateTime created;
		private int deviceId;
		private int uiElement;
		private string info1;
		private string info2;
		private int int1;
		private int int2;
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
		[JsonProperty("DeviceId")]
		public int DeviceId {
			get { return deviceId; }
			set { deviceId = value; }
		}
		[JsonProperty("UiElement")]
		public int UiElement {
			get { return uiElement; }
			set { uiElement = value; }
		}
		[JsonProperty("Info1")]
		public string Info1 {
			get { return info1; }
			set { info1 = value; }
		}
		[JsonProperty("Info2")]
		public string Info2 {
			get { return info2; }
			set { info2 = value; }
		}
		[JsonProperty("Int1")]
		public int Int1 {
			get { return int1; }
			set { int1 = value; }
		}
		[JsonProperty("Int2")]
		public int Int2 {
			get { return int2; }
			set { int2 = value; }
		}

	}
}
