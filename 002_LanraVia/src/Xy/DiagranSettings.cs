using System.Runtime.CompilerServices;


namespace LanraVia.Xy
{
	/// <summary>
	///     Einstellungen für das diagram
	/// </summary>
	public class DiagranSettings
	{
		/// <summary>
		/// moegliche Darstellung der XAchse
		/// </summary>
		public XAxisMode XAxisMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		/// <summary>
		/// moegliche Darstellung der yAchse
		/// </summary>
		public YAxisMode YAxisMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		/// <summary>
		/// Gibt die Darstellung des Schaubildesvor,
		/// indem im Primarbereich die y-Achse nicht bei 0 beginnt sondern beim kleinsten y-Wrt im Primarbereich
		/// Im Standardmodus wird immigrer die gesamte y-Achse angezeigt
		/// </summary>
		public bool Y0
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public bool Showmenu
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}
	}
}
