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

		/// <summary>
		/// Virtual so editions like Starter can replace the whole check instead of the list.
		/// </summary>
		public virtual bool tBxI(string a) {
			return !this.GetBlockedKeys().Contains(a);
		}

		private readonly List<IJv> blockedFeatures;

		protected List<IJv> GetBlockedFeatures() {
			return this.blockedFeatures;
		}

		public virtual bool tBxI(IJv a) {
			return !this.GetBlockedFeatures().Contains(a);
		}

		/// <summary>
		/// When the OEM config shows disallowed controls, every feature reports true; otherwise
		/// this defers to tBxI, so overrides apply.
		/// </summary>
		public bool fBxf(IJv a) {
			if(QvxApp.OemConfig.ShowControlsNotAllowed) {
				return true;
			}
			return this.tBxI(a);
		}

		public override string ToString() {
			// The null-conditional prints an empty SEP when no W7r has been set.
			return this.Name + string.Format("; SEP: {0}", (this.DBxr()?.aVK()));
		}

		public int MaxCountDbs {
			get {
				// int.MaxValue means no limit; callers comparing counts against it never hit the
				// bound.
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
			List<IJv> b = new List<IJv>();
			b.Add(IJv.ImportOther);
			b.Add(IJv.MapExport);
			b.Add(IJv.ExportOther);
			b.Add(IJv.PlanningTrsWps);
			b.Add(IJv.PlanningRtsEx);
			b.Add(IJv.DownloadMaps);
			b.Add(IJv.GpsOnline);
			b.Add(IJv.Navi);
			b.Add(IJv.Live);
			b.Add(IJv.Connections);
			b.Add(IJv.Projects);
			b.Add(IJv.MultiMapwindows);
			b.Add(IJv.CalibrateMaps);
			b.Add(IJv.QmvrCompiler);
			b.Add(IJv.Multitracking);
			b.Add(IJv.Roadbookeditor);
			b.Add(IJv.ShapeFormat);
			b.Add(IJv.Drawings);
			b.Add(IJv.RouteOptimization);
			b.Add(IJv.Traffic);
			b.Add(IJv.DemShader);
			b.Add(IJv.QvPhoto);
			b.Add(IJv.OnlyQvNotEr);
			b.Add(IJv.EditInMap2);
			b.Add(IJv.PM);
			b.Add(IJv.DatatypesEx);
			b.Add(IJv.ChooseMaps);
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
