using SylaNor.Maps.Dashboard;

namespace SylaNor.Maps.World
{
    /// <summary>
    /// An object under the mouse that belongs to the world view itself rather than to a layer: a
    /// dashboard panel that can be dragged.
    /// </summary>
    public interface IWorld
    {
        IDashPanel GetDashboard();
    }
}
