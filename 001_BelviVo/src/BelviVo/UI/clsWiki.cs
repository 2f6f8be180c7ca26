using kG;

namespace BelviVo.UI
{
    /// <summary>
    /// Records which buttons and menu entries the user presses, through the usage tracker.
    /// </summary>
    public static class clsWiki
    {
        /// <summary>
        /// The kind of control pressed; it goes with the record as its extra info.
        /// </summary>
        public enum enuButtonTypes
        {
            MainMenu,
            PopupMenuButton,
            PopupMenuCheckButton,
            StatusButton
        }

        public static void LogButton(enuButtonTypes buttontype, string text, int status)
        {
            UsageTracker.Track(UsageTracker.Category.Execute, text, status, buttontype.ToString());
        }
    }
}
