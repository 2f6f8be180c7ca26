/*
 * Event handler that receives the new status as a plain string.
 */
namespace LanraVia.NetDrop
{
	public delegate void StatusChangedDelegate(string status);
}
