using System.Collections.Generic;

namespace kG {
	/// <summary>
	/// Existing-user edition: three databases and both limits at three, with a short blocked list.
	/// </summary>
	public class ExistingUserConstraints : gJ0 {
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

		private readonly string articleNo;
		public virtual string Name {
			get {
				// Note the space in "Fuer bestehende"; this differs from the subclasses' names.
				return "NORROBEX-Fuer bestehende-Nutzer";
			}
		}
		public virtual string QvArticleNo { get { return this.articleNo; } }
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

		private readonly List<string> blockedKeys;

		private List<string> GetBlockedKeys() {
			return this.blockedKeys;
		}

		public virtual bool tBxI(string a) {
			return !this.GetBlockedKeys().Contains(a);
		}

		private readonly List<IJv> blockedFeatures;

		private List<IJv> GetBlockedFeatures() {
			return this.blockedFeatures;
		}

		public virtual bool tBxI(IJv a) {
			return !this.GetBlockedFeatures().Contains(a);
		}

		/// <summary>
		/// Always true, so the blocked list does not affect this check here.
		/// </summary>
		public bool fBxf(IJv a) {
			return true;
		}

		public override string ToString() {
			return this.Name + string.Format("; SEP: {0}", (this.DBxr()?.aVK()));
		}

		public ExistingUserConstraints () {
			// Three databases, and both limits also three.
			this.maxCountDbs = 3;
			this.firstLimit = 3;
			this.secondLimit = 3;
			this.articleNo = "NORROBEX";
			this.blockedKeys = new List<string>();
			List<IJv> b = new List<IJv>();
			b.Add(IJv.WeatherYRNO);
			b.Add(IJv.RoadSurface);
			b.Add(IJv.OfflineElevations);
			b.Add(IJv.Projects);
			b.Add(IJv.PoisAlongRoute);
			b.Add(IJv.TravelExpenses);
			b.Add(IJv.QvPhoto);
			b.Add(IJv.RouteOptimization);
			b.Add(IJv.Max99);
			b.Add(IJv.Trip);
			b.Add(IJv.ExtentedTrackEditing);
			b.Add(IJv.EditDefaultStyle);
			b.Add(IJv.NetDrop);
			b.Add(IJv.RoutingOptionsFull);
			b.Add(IJv.OfflineRouting);
			b.Add(IJv.Stau);
			b.Add(IJv.Petrolprices);
			b.Add(IJv.CloudSync);
			this.blockedFeatures = b;
		}
	}
}
