using LanraVia;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Keys of QMZ packages.
    /// </summary>
    public static class TilePass
    {
        /// <summary>
        /// Whether the key has the form of a module id ("01-X12-3456-0"), which a package then
        /// carries as its module (see MapItem.GetModuleId) and which needs online activation.
        /// </summary>
        public static bool ValidKeyString(string key)
        {
            return !string.IsNullOrEmpty(key) && key.Like("01-???-????-0");
        }
    }
}
