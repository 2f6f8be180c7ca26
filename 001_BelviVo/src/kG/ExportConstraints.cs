/*
 * A permission set for an export edition deriving from gJ0, laid out like ExistingUserConstraints
 * but with its own values: both limits are 1 and a longer list of features is blocked. tBxI allows
 * a key or feature only when it is missing from the matching blocked list, and since no keys are
 * ever added, every string key is allowed. None of its members are declared virtual, and ToString
 * returns only the name, without the SEP suffix.
 */
using System.Collections.Generic;

namespace kG {
	public class ExportConstraints : gJ0 {
		private readonly string articleNo;
		public string Name { get { return "NORROBEX-Export"; } }
		public string QvArticleNo { get { return this.articleNo; } }
		private readonly string sourceName;

		public string rBxV() {
			return this.sourceName;
		}

		private W7r sep;

		public W7r DBxr() {
			return this.sep;
		}

		/// <summary>
		/// Stores the value later returned by DBxr; sep is the only field in this class that is not
		/// readonly.
		/// </summary>
		public void iBxy(W7r a) {
			this.sep = a;
		}

		private readonly int maxCountDbs;

		public int MaxCountDbs {
			get {
				return this.maxCountDbs;
			}
		}

		private readonly int firstLimit;

		public int OBxi() {
			return this.firstLimit;
		}

		private readonly int secondLimit;

		public int LBx1() {
			return this.secondLimit;
		}

		private readonly List<string> blockedKeys;

		private List<string> GetBlockedKeys() {
			return this.blockedKeys;
		}

		public bool tBxI(string a) {
			return !this.GetBlockedKeys().Contains(a);
		}

		private readonly List<Feature> blockedFeatures;

		private List<Feature> GetBlockedFeatures() {
			return this.blockedFeatures;
		}

		/// <summary>
		/// For example, tBxI(Feature.Traffic) is false because Traffic is in the list built by the
		/// constructor, while a feature not listed there, such as Feature.Basic, yields true.
		/// </summary>
		public bool tBxI(Feature a) {
			return !this.GetBlockedFeatures().Contains(a);
		}

		public bool fBxf(Feature a) {
			return true;
		}

		public override string ToString() {
			return this.Name;
		}

		public ExportConstraints() {
			this.firstLimit = 1;
			this.secondLimit = 1;
			this.blockedKeys = new List<string>();
			List<Feature> b = new List<Feature>();
			b.Add(Feature.PlanningRts);
			b.Add(Feature.Tracknavigation);
			b.Add(Feature.RoutingOptionsFull);
			b.Add(Feature.RouteOptimization);
			b.Add(Feature.Traffic);
			b.Add(Feature.OfflineMaps);
			b.Add(Feature.OfflineRouting);
			b.Add(Feature.ShareData);
			b.Add(Feature.ShareLocation);
			b.Add(Feature.Weather);
			b.Add(Feature.WeatherYRNO);
			b.Add(Feature.PM);
			b.Add(Feature.RoundTrips);
			b.Add(Feature.RouteOptionCurvy);
			b.Add(Feature.RoadSurface);
			b.Add(Feature.AlternativeRoutes);
			b.Add(Feature.Tracklogs);
			b.Add(Feature.Max99);
			b.Add(Feature.Max3);
			b.Add(Feature.ImportGpx);
			b.Add(Feature.ImportOther);
			b.Add(Feature.ExportGpx);
			b.Add(Feature.ExportOther);
			b.Add(Feature.SearchFull);
			b.Add(Feature.Projects);
			b.Add(Feature.QvPhoto);
			b.Add(Feature.Trip);
			b.Add(Feature.ExtentedTrackEditing);
			b.Add(Feature.EditDefaultStyle);
			b.Add(Feature.GoogleMaps);
			b.Add(Feature.NetDrop);
			b.Add(Feature.TravelExpenses);
			b.Add(Feature.PoisAlongRoute);
			b.Add(Feature.OfflineElevations);
			b.Add(Feature.Stau);
			b.Add(Feature.Petrolprices);
			b.Add(Feature.CloudSync);
			this.blockedFeatures = b;
		}
	}
}
