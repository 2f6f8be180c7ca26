using System.Runtime.CompilerServices;
using LanraVia.Geo;


namespace LanraVia.Xy
{
	/// <summary>
	/// Used for defining the sub-ranges of the picture for diagram with curves, the xaxis or the yaxis
	/// </summary>
	public class DiagramPart
	{
		/// <summary>
		///   Creates a sub-range out of Values
		/// </summary>
		/// <param name="left"></param>
		/// <param name="top"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DiagramPart(double left, double top, double width, double height)
		{
			// Values are stored as given; negative or zero sizes are not checked.
			Left = left;
			Top = top;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Position and size are fixed after construction because the setters are private.
		/// </summary>
		public double Left{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
            [MethodImpl(MethodImplOptions.NoInlining)]
			private set;

		}

		public double Top
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;

		}
		public double Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;

		}
		public double Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;

		}
	}
}
