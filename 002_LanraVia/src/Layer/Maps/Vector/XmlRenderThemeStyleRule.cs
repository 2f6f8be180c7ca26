namespace LanraVia.Layer.Maps.Vector
{
    /// <summary>
    /// A rule of a Mapsforge render theme (XML).
    /// </summary>
    public class XmlRenderThemeStyleRule
    {
        /// <summary>
        /// The map elements a rule applies to, as its "e" attribute names them.
        /// </summary>
        public static class RelationType
        {
            /// <summary>
            /// Nodes and ways alike.
            /// </summary>
            public const string Any = "any";
        }
    }
}
