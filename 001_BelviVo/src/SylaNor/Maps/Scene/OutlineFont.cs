namespace SylaNor.Maps.Scene {
    /// <summary>
    /// Outline settings of a label font: where the outline goes and its inner and outer width in
    /// pixels.
    /// </summary>
    public class OutlineFont {
        public eOutlineStyle Style { get; private set; }
        public float InnerWidth { get; private set; }
        public float OuterWidth { get; private set; }
        public int Weight { get; private set; }

        public OutlineFont(eOutlineStyle style, float innerWidth, float outerWidth, int weight) {
            Style = style;
            InnerWidth = innerWidth;
            OuterWidth = outerWidth;
            Weight = weight;
        }
    }
}
