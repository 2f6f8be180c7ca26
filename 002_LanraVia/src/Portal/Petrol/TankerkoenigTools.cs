/*
 * Reads a tab-separated station list and builds a StationCsv from each data row. For each row
 * whose coordinates are both positive, it starts Osm.PutInDirAsync with the row's uuid and a
 * "ways" subdirectory. Pending tasks are blocked on in batches, and the remainder is awaited at
 * the end. RootobjectOsm, Osm3s and OsmElement describe OSM JSON data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace LanraVia.Portal.Petrol {
	public partial class TankerkoenigTools {
		public class StationCsv {
			public string uuid { get; set; }
			public string name {get; set;}
			public string brand { get; set; }
			public string street { get; set; }
			public string house_number { get; set; }
			public string post_code { get; set; }
			public string city { get; set; }
			public double latitude { get; set; }
			public double longitude { get; set; }
			public long osmid { get; set; }
			public float osmdistmeter { get; set; }

			public StationCsv() { }
			/// <summary>
			/// Expects at least nine tab-separated fields in this order; a shorter line throws
			/// IndexOutOfRangeException. osmid and osmdistmeter start at zero.
			/// </summary>
			public StationCsv(string line) {
				string[] s = line.Split('\t');
				uuid = s[0];
				name = s[1];
				brand = s[2];
				street = s[3];
				house_number = s[4];
				post_code = s[5];
				city = s[6];
				latitude = Geo.Units.StringToDouble(s[7]);
				longitude = Geo.Units.StringToDouble(s[8]);
				osmid = 0;
				osmdistmeter = 0;
			}
			/// <summary>
			/// Only rows with both coordinates above zero pass, so a zero or negative latitude or
			/// longitude fails.
			/// </summary>
			internal bool IsOk {
				get {
					return latitude > 0 && longitude > 0;
				}
			}
			public override string ToString() {
				return uuid + ", " + name + ", " + brand + ", " + street + ", " + house_number + ", " + post_code + ", " + city;
			}

			/// <summary>
			/// Same fields as ToString, without the uuid.
			/// </summary>
			internal string Address {
				get {
					return name + ", " + brand + ", " + street + ", " + house_number + ", " + post_code + ", " + city;
				}
			}
		}

		public class RootobjectOsm {
			public float version { get; set; }
			public string generator { get; set; }
			public Osm3s osm3s { get; set; }
			public OsmElement[] elements { get; set; }
		}

		public class Osm3s {
			public DateTime timestamp_osm_base { get; set; }
			public string copyright { get; set; }
		}

		public class OsmElement {
			public string type { get; set; }
			public long id { get; set; }
			public float lat { get; set; }
			public float lon { get; set; }
			public Tags tags { get; set; }
			public Center center { get; set; }
			public long[] nodes { get; set; }

			/// <summary>
			/// Elements without tags yield an empty string instead of a NullReferenceException.
			/// </summary>
			public override string ToString() {
				if (tags == null)
					return string.Empty;
				return id.ToString () + ", " + tags.name + ", " + tags.brand + ", " + tags.addrstreet + ", " + tags.addrstreetnumber + ", " + tags.postal_code + ", " + tags.addrcity;
			}
		}

		/// <summary>
		/// Being async void, callers cannot await completion or catch exceptions thrown after the
		/// first await.
		/// </summary>
		public static async void DoList (string root) {
			string dir = root + @"\Portal\Petrol\";
			List<Task> tasks = new List<Task>();
			// Splitting on '\n' alone leaves a trailing '\r' on each field of CRLF files, which
			// lands in the longitude text.
			string[] lines = File.ReadAllText(dir + "gas-stations.csv").Split('\n');
			for (int i = 1; i < lines.Length; ++i) { // [0] column label line
				string line = lines[i];
				if (string.IsNullOrWhiteSpace(line))
					continue;
				StationCsv j = new StationCsv(line);
				if (j.IsOk) {
					tasks.Add(Osm.PutInDirAsync(dir + @"ways\", j.uuid));
					// The batch check uses the file row index, not the task count, so a batch can
					// hold fewer than 500 tasks when rows fail IsOk. Tasks queued after the last
					// multiple of 500 are awaited after the loop.
					if ((i % 500) == 0) {
						// Blocks the calling thread until the batch ends and throws
						// AggregateException if any task faulted.
						Task.WaitAll(tasks.ToArray());
						tasks.Clear();
					}
				}
				else
					Console.WriteLine(line);
			}
			// Awaits the tasks queued since the last full batch.
			await Task.WhenAll(tasks);
		}
	}
}
