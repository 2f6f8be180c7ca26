namespace kG {
	/// <summary>
	/// Overrides the base article "NORROBEX" with the existing-user article number.
	/// </summary>
	public class ExistingUserArticleConstraints : ExistingUserConstraints {
		private readonly string articleNo;
		public override string Name { get { return "NORROBEX-Fuer-bestehende-Nutzer"; } }
		public override string QvArticleNo { get { return this.articleNo; } }
		public ExistingUserArticleConstraints() {
			this.articleNo = "NORROBEX-Fuer-bestehende-Nutzer";
		}
	}
}
