using Eto.Forms;

namespace BelviVo
{
    /// <summary>
    /// What the running program has: a user interface it can show dialogs and hand mails to.
    /// </summary>
    public static class XC
    {
        public static bool HasGui => Application.Instance != null;
    }
}
