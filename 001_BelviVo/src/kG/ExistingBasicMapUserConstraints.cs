/*
 * A variant of ExistingUserConstraints that swaps in only its own name and article number; the
 * limits and blocked features come unchanged from the base constructor.
 */
namespace kG {
	public class ExistingBasicMapUserConstraints : ExistingUserConstraints {
		private readonly string name;
		public override string Name {
			get {
				return this.name;
			}
		}

		private readonly string articleNo;
		public override string QvArticleNo {
			get {
				return articleNo;
			}
		}

		public override string ToString() {
			// When DBxr() returns null, the null-conditional yields null and string.Format prints
			// nothing after "SEP: ".
			return this.Name + string.Format("; SEP: {0}", (this.DBxr()?.ToIdentString()));
		}

		public ExistingBasicMapUserConstraints () {
			this.name = "NORROBEX-Fuer-bestehende-Basic-Karten-Nutzer";
			this.articleNo = "NORROBEX-Fuer-bestehende-Nutzer";
		}
	}
}
