using System.Runtime.CompilerServices;
using LanraVia.Geo;


namespace LanraVia.Xy
{
	/// <summary>
	///     Für die Beschriftung der Achsen
	/// </summary>
	public class AxisLabel
	{
		/// <summary>
		///     Position where the Label is depicted
		/// </summary>
		public double UIPos
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set;
		}

		/// <summary>
		///     Label which the user can see
		/// </summary>
		public string Label
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set;
		}

		/// <summary>
		///     Wird verwendet für das markieren von Beschreibungen
		/// </summary>
		public bool IsDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set;
		}
	}
}
