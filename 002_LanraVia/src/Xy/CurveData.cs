using System.Runtime.CompilerServices;
using LanraVia.Geo;


namespace LanraVia.Xy
{
	/// <summary>
	///     If one curve has to be exactly one graphical shape, the two information in
	///     the curve containing all Datapoints and The color can be used.
	///     All settings-information here
	///     Alle Kurven sind Bruchlinien
	/// </summary>
	public class CurveData
	{
        /// <summary>
        /// Each curve starts black unless a colour is set.
        /// </summary>
        private int _color = HelperX.ColorBlack;
		/// <summary>
		/// Default relative size is 50.
		/// </summary>
		private int _size = 50;
		/// <summary>
		/// Curves are visible unless switched off.
		/// </summary>
		private bool _visible = true;

		/// <summary>
		///     Information about all points. The coordinates are given as doubles
		/// </summary>
		public Segment Data
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		/// <summary>
		/// Name der Kurve
		/// </summary>
		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		/// <summary>
		/// Color: with further information
		/// Default Black
		/// </summary>
		public int Color
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => _color;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => _color = value;
		}

		/// <summary>
		/// Relative size of the whole curve inside a other diagram
		/// Default: 50
		/// </summary>
		public int Size
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => _size;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => _size = value;
		}

		/// <summary>
		/// Whether the curve is visible
		/// Default: true
		/// </summary>
		public bool Visible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => _visible;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => _visible = value;
		}
	}
}
