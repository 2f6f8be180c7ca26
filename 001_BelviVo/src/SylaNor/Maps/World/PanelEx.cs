using LanraVia.Db;
using SylaNor.Maps.Dashboard;

namespace SylaNor.Maps.World
{
    /// <summary>
    /// A dashboard panel hit by the mouse, in the list of objects under the mouse.
    /// </summary>
    public class PanelEx : ObjectEx<IDashPanel>, IWorld
    {
        public PanelEx(IDashPanel panel)
            : base(panel)
        {
        }

        public IDashPanel GetDashboard()
        {
            return MarkObject;
        }
    }
}
