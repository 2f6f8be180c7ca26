/*
 * A plain customer account record that Newtonsoft.Json maps to and from JSON; each public property
 * wraps one private field, and its JsonProperty attribute fixes the JSON key, so renaming a
 * property or field leaves the wire format unchanged (JtlKunde, for instance, is backed by
 * jtlCustomer).
 */
using System;
using Newtonsoft.Json;

namespace kG {
	public class Customer {

		private int id;
		private DateTime created;
		private DateTime updated;
		private string email;
		private string password;
		private int jtlCustomer;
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
		[JsonProperty("Email")]
		public string Email {
			get { return email; }
			set { email = value; }
		}
		[JsonProperty("Password")]
		public string Password {
			get { return password; }
			set { password = value; }
		}
		[JsonProperty("JtlKunde")]
		public int JtlKunde {
			get { return jtlCustomer; }
			set { jtlCustomer = value; }
		}
		
	}
}
