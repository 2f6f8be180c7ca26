using System;

namespace LanraVia.Osm
{
    /// <summary>
    /// The values of OpenStreetMap's surface tag that track points carry. A point stores the
    /// value as its index in one byte, 0 for none; each value has a colour (ARGB) for drawing a
    /// track by its surface.
    /// </summary>
    public static class TagsSurface
    {
        private static readonly string[] Names =
        {
            null,
            "paved", "asphalt", "concrete", "concrete:plates", "concrete:lanes", "paving_stones", "sett",
            "unhewn_cobblestone", "cobblestone", "metal", "wood",
            "unpaved", "compacted", "fine_gravel", "gravel", "pebblestone", "rock",
            "ground", "dirt", "earth", "grass", "grass_paver", "mud", "sand", "woodchips",
            "snow", "ice", "salt"
        };

        private static readonly uint[] Colors =
        {
            0xFFC0C0C0,
            0xFF505050, 0xFF404040, 0xFF808080, 0xFF808080, 0xFF808080, 0xFF9A6A50, 0xFF9A6A50,
            0xFFA0522D, 0xFFA0522D, 0xFF6080A0, 0xFFA07840,
            0xFFC08040, 0xFFC09850, 0xFFC8A870, 0xFFB09060, 0xFFB09060, 0xFF707070,
            0xFF8B5A2B, 0xFF8B5A2B, 0xFF8B5A2B, 0xFF40A040, 0xFF70B070, 0xFF6B4226, 0xFFE0C080, 0xFFB08050,
            0xFFE0F0FF, 0xFFC0E0FF, 0xFFF0F0F0
        };

        /// <summary>
        /// Null for 0 and for an index no value has.
        /// </summary>
        public static string GetName(byte index)
        {
            return index < Names.Length ? Names[index] : null;
        }

        /// <summary>
        /// 0 for no value and for a value not in the list.
        /// </summary>
        public static byte GetIndex(string name)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            var index = Array.IndexOf(Names, name.Trim().ToLowerInvariant());
            return index > 0 ? (byte)index : (byte)0;
        }

        public static uint GetColor(string name)
        {
            return Colors[GetIndex(name)];
        }
    }
}
