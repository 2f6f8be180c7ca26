#if NETFX_CORE
using System.Runtime.InteropServices.WindowsRuntime;
#endif

namespace Internals
{
	internal struct DoubleRect
	{
		public double X1;
		public double Y1;
		public double X2;
		public double Y2;
	}
}
