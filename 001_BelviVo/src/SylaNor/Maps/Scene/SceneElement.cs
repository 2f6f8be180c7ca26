/*
 * Holds one drawable element with its coordinate arrays, style, draw order and label, plus a
 * comparer that sorts elements by ascending Draworder.
 */
using System.Collections.Generic;

namespace SylaNor.Maps.Scene {
    public class SceneElement {
        public float[] x;
        public float[] y;
        public LanraVia.Cyterix.SingleStyle Style { get; set; }
        public int Draworder { get; set; }
        public string Label { get; set; }
    }

    internal class ElementComparer : IComparer<SceneElement> {
        /// <summary>
        /// Equal draw orders compare as 0, so their relative order after sorting is not fixed.
        /// </summary>
        public int Compare(SceneElement a, SceneElement b) {
            if (a.Draworder > b.Draworder) {
                return 1;
            }
            if (a.Draworder < b.Draworder) {
                return -1;
            }
            return 0;
        }
    }
}
