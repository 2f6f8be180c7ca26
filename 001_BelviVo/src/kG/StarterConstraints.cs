/*
 * A starter edition that overrides both tBxI checks so that every string key is refused and only
 * Feature.Basic is allowed, ignoring the inherited blocked-feature list, and that reports an empty
 * article number.
 */
using System.Collections.Generic;

namespace kG {
	public class StarterConstraints : StandaloneConstraints {
		
		public override string Name {
			get { return "Starter"; }
		}
		public override string QvArticleNo {
			get { return string.Empty; }
		}

		public override string ToString() {
			return this.Name;
		}

		public override bool tBxI(string a) {
			return false;
		}

		private readonly List<Feature> starterFeatures;

		private List<Feature> GetStarterFeatures() {
			return this.starterFeatures;
		}

		public override bool tBxI(Feature a) {
			return a == Feature.Basic;
		}

		public StarterConstraints() {
			this.starterFeatures = new List<Feature>();
		}
	}
}
