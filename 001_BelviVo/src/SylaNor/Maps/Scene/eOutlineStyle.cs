namespace SylaNor.Maps.Scene {
    /// <summary>
    /// Where a label outline is drawn around the glyphs.
    /// </summary>
    public enum eOutlineStyle {
        AllAround,
    }
}
