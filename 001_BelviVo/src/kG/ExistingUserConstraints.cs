/*
 * A fixed permission set deriving from gJ0, with caps of 3 returned by MaxCountDbs, OBxi and LBx1,
 * the article number "NORROBEX", and a blocked-feature list filled once in the constructor. tBxI
 * decides whether a key or feature is allowed by checking that it is absent from the matching
 * blocked list; the key list starts empty, so every key passes. Name, QvArticleNo and both tBxI
 * overloads are virtual so subclasses can change them, while the lists and limits are readonly and
 * set only here.
 */
using System.Collections.Generic;

namespace kG {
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
				return "NORROBEX-Fuer bestehende-Nutzer";
			}
		}
		public virtual string QvArticleNo { get { return this.articleNo; } }
		private readonly string sourceName;

		public string rBxV() {
			return this.sourceName;
		}

		/// <summary>
		/// Holds whatever was last passed to iBxy and is null until then, which ToString tolerates
		/// through its null-conditional call.
		/// </summary>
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

		private readonly List<Feature> blockedFeatures;

		private List<Feature> GetBlockedFeatures() {
			return this.blockedFeatures;
		}

		public virtual bool tBxI(Feature a) {
			return !this.GetBlockedFeatures().Contains(a);
		}

		/// <summary>
		/// Returns true for every feature without consulting blockedFeatures, unlike tBxI.
		/// </summary>
		public bool fBxf(Feature a) {
			return true;
		}

		public override string ToString() {
			return this.Name + string.Format("; SEP: {0}", (this.DBxr()?.ToIdentString()));
		}

		public ExistingUserConstraints () {
			this.maxCountDbs = 3;
			this.firstLimit = 3;
			this.secondLimit = 3;
			this.articleNo = "NORROBEX";
			this.blockedKeys = new List<string>();
			List<Feature> b = new List<Feature>();
			b.Add(Feature.WeatherYRNO);
			b.Add(Feature.RoadSurface);
			b.Add(Feature.OfflineElevations);
			b.Add(Feature.Projects);
			b.Add(Feature.PoisAlongRoute);
			b.Add(Feature.TravelExpenses);
			b.Add(Feature.QvPhoto);
			b.Add(Feature.RouteOptimization);
			b.Add(Feature.Max99);
			b.Add(Feature.Trip);
			b.Add(Feature.ExtentedTrackEditing);
			b.Add(Feature.EditDefaultStyle);
			b.Add(Feature.NetDrop);
			b.Add(Feature.RoutingOptionsFull);
			b.Add(Feature.OfflineRouting);
			b.Add(Feature.Stau);
			b.Add(Feature.Petrolprices);
			b.Add(Feature.CloudSync);
			this.blockedFeatures = b;
		}
	}
}
