using System.Collections.Generic;

namespace kG {
	/// <summary>
	/// Export edition: one database slot per limit and most features blocked, while fBxf always
	/// returns true.
	/// </summary>
	public class ExportConstraints : gJ0 {
		/// <summary>
		/// Never assigned, so QvArticleNo stays null for this edition.
		/// </summary>
		private readonly string articleNo;
		public string Name { get { return "NORROBEX-Export"; } }
		public string QvArticleNo { get { return this.articleNo; } }
		/// <summary>
		/// Never assigned, so rBxV returns null.
		/// </summary>
		private readonly string sourceName;

		public string rBxV() {
			return this.sourceName;
		}

		private W7r sep;

		public W7r DBxr() {
			return this.sep;
		}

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

		/// <summary>
		/// Blocked keys is empty here, so every string key is allowed.
		/// </summary>
		public bool tBxI(string a) {
			return !this.GetBlockedKeys().Contains(a);
		}

		private readonly List<IJv> blockedFeatures;

		private List<IJv> GetBlockedFeatures() {
			return this.blockedFeatures;
		}

		public bool tBxI(IJv a) {
			return !this.GetBlockedFeatures().Contains(a);
		}

		/// <summary>
		/// Ignores the feature and always returns true, regardless of the blocked list.
		/// </summary>
		public bool fBxf(IJv a) {
			return true;
		}

		public override string ToString() {
			return this.Name;
		}

		public ExportConstraints() {
			// Both limits are 1; MaxCountDbs is never set and stays 0.
			this.firstLimit = 1;
			this.secondLimit = 1;
			this.blockedKeys = new List<string>();
			List<IJv> b = new List<IJv>();
			b.Add(IJv.PlanningRts);
			b.Add(IJv.Tracknavigation);
			b.Add(IJv.RoutingOptionsFull);
			b.Add(IJv.RouteOptimization);
			b.Add(IJv.Traffic);
			b.Add(IJv.OfflineMaps);
			b.Add(IJv.OfflineRouting);
			b.Add(IJv.ShareData);
			b.Add(IJv.ShareLocation);
			b.Add(IJv.Weather);
			b.Add(IJv.WeatherYRNO);
			b.Add(IJv.PM);
			b.Add(IJv.RoundTrips);
			b.Add(IJv.RouteOptionCurvy);
			b.Add(IJv.RoadSurface);
			b.Add(IJv.AlternativeRoutes);
			b.Add(IJv.Tracklogs);
			b.Add(IJv.Max99);
			b.Add(IJv.Max3);
			b.Add(IJv.ImportGpx);
			b.Add(IJv.ImportOther);
			b.Add(IJv.ExportGpx);
			b.Add(IJv.ExportOther);
			b.Add(IJv.SearchFull);
			b.Add(IJv.Projects);
			b.Add(IJv.QvPhoto);
			b.Add(IJv.Trip);
			b.Add(IJv.ExtentedTrackEditing);
			b.Add(IJv.EditDefaultStyle);
			b.Add(IJv.GoogleMaps);
			b.Add(IJv.NetDrop);
			b.Add(IJv.TravelExpenses);
			b.Add(IJv.PoisAlongRoute);
			b.Add(IJv.OfflineElevations);
			b.Add(IJv.Stau);
			b.Add(IJv.Petrolprices);
			b.Add(IJv.CloudSync);
			this.blockedFeatures = b;
		}
	}
}
