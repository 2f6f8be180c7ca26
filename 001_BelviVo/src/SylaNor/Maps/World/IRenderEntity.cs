namespace SylaNor.Maps.World
{
	/// <summary>
	/// One drawable item held by a renderer, e.g. a way of the ways renderer.
	/// </summary>
	public interface IRenderEntity
	{
	}
}
