/*
 * Standalone permissions with only the name and article number replaced; the limits, blocked
 * features and checks are all inherited from StandaloneConstraints.
 */
namespace kG {
	public class StandaloneExistingUserConstraints : StandaloneConstraints {
		private readonly string articleNo;
		public override string Name { get { return "NORROBEX-Fuer-bestehende-Nutzer"; } }
		public override string QvArticleNo { get { return this.articleNo; } }
		public StandaloneExistingUserConstraints () {
			this.articleNo = "NORROBEX-Fuer-bestehende-Nutzer";
		}
	}
}
