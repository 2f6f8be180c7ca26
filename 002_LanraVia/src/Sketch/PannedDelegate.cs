 
/*
 * Pan handler given x, y and whether the pan begins.
 */
namespace LanraVia.Sketch
{
	public delegate void PannedDelegate(double x, double y, bool begin);
 }
