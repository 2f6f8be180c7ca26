/*
 * A permission set for a standalone edition deriving from gJ0; the count getters return
 * int.MaxValue and the constructor fills the blocked-feature list once. tBxI allows a key or
 * feature when it is absent from the matching list, and fBxf builds on tBxI but can be switched to
 * answer true for everything through QvxApp.OemConfig. Name, QvArticleNo and both tBxI overloads
 * are virtual, and GetBlockedFeatures is protected, so subclasses such as StarterConstraints can
 * replace the checks.
 */
using BelviVo;
using System.Collections.Generic;

namespace kG {
	/// <summary>
	/// Standalone edition: no count limits, a fixed blocked-feature list, article
	/// "NORROBEX-Standalone".
	/// </summary>
	public class StandaloneConstraints : gJ0 {
		private readonly string articleNo;
		public virtual string QvArticleNo { get { return this.articleNo; } }
		public virtual string Name { get { return "NORROBEX-Standalone"; } }
		/// <summary>
		/// Returns a constant rather than a stored field, so it stays "NORROBEX-Standalone" even in
		/// subclasses that override Name, such as StarterConstraints, whose Name is "Starter".
		/// </summary>
		public string rBxV() {
			return "NORROBEX-Standalone";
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

		private readonly List<Feature> blockedFeatures;

		protected List<Feature> GetBlockedFeatures() {
			return this.blockedFeatures;
		}

		public virtual bool tBxI(Feature a) {
			return !this.GetBlockedFeatures().Contains(a);
		}

		/// <summary>
		/// When ShowControlsNotAllowed is set, every feature yields true; otherwise the result
		/// follows the virtual tBxI, so in StarterConstraints only Feature.Basic passes.
		/// </summary>
		public bool fBxf(Feature a) {
			if(QvxApp.OemConfig.ShowControlsNotAllowed) {
				return true;
			}
			return this.tBxI(a);
		}

		public override string ToString() {
			return this.Name + string.Format("; SEP: {0}", (this.DBxr()?.ToIdentString()));
		}

		public int MaxCountDbs {
			get {
				return int.MaxValue;
			}
		}

		public int OBxi() {
			return int.MaxValue;
		}

		public int LBx1() {
			return int.MaxValue;
		}

		public StandaloneConstraints () {
			this.articleNo = "NORROBEX-Standalone";
			this.blockedKeys = new List<string>();
			List<Feature> b = new List<Feature>();
			b.Add(Feature.ImportOther);
			b.Add(Feature.MapExport);
			b.Add(Feature.ExportOther);
			b.Add(Feature.PlanningTrsWps);
			b.Add(Feature.PlanningRtsEx);
			b.Add(Feature.DownloadMaps);
			b.Add(Feature.GpsOnline);
			b.Add(Feature.Navi);
			b.Add(Feature.Live);
			b.Add(Feature.Connections);
			b.Add(Feature.Projects);
			b.Add(Feature.MultiMapwindows);
			b.Add(Feature.CalibrateMaps);
			b.Add(Feature.QmvrCompiler);
			b.Add(Feature.Multitracking);
			b.Add(Feature.Roadbookeditor);
			b.Add(Feature.ShapeFormat);
			b.Add(Feature.Drawings);
			b.Add(Feature.RouteOptimization);
			b.Add(Feature.Traffic);
			b.Add(Feature.DemShader);
			b.Add(Feature.QvPhoto);
			b.Add(Feature.OnlyQvNotEr);
			b.Add(Feature.EditInMap2);
			b.Add(Feature.PM);
			b.Add(Feature.DatatypesEx);
			b.Add(Feature.ChooseMaps);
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
