 
/*
 * Tap handler given the tapped x and y.
 */
namespace LanraVia.Sketch
{
	public delegate void TappedDelegate(double x, double y);
 }
