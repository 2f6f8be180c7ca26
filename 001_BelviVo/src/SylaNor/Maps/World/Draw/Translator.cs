using LanraVia.Localization;

namespace SylaNor.Maps.World.Draw
{
    /// <summary>
    /// Texts of the map tools, read from AppResources; a key without a text stands as it is.
    /// </summary>
    public static class Translator
    {
        public static class LibMap
        {
            public static string DrawJoin => Translation.Localize(nameof(DrawJoin));
            public static string DrawJoinChange => Translation.Localize(nameof(DrawJoinChange));
            public static string DrawCut => Translation.Localize(nameof(DrawCut));
            public static string DrawCutChange => Translation.Localize(nameof(DrawCutChange));
            public static string Cursor_Edit => Translation.Localize(nameof(Cursor_Edit));
            public static string Cursor_Wait => Translation.Localize(nameof(Cursor_Wait));
        }
    }
}
