using System.Runtime.CompilerServices;
using LanraVia.Geo;


namespace LanraVia.Xy
{
    /// <summary>
	/// Gibt eine Auskunft über einen Punkt aus einer gegebenen Kurves eines Schaubildes
	/// Ist immer auf eine einzige Kurve bezogen des gesamten Schaubilde(die auch meherer Curves darstellen kann)
	/// Anzeige mit der Mouse
    /// </summary>
    public struct CurvePointInfo
	{
		/// <summary>
		/// xPoisition des Punktes im UI-System
		/// </summary>
		public double UiX;
		/// <summary>
		/// yPoisition des Punktes im UI-System
		/// </summary>
		public double UiY;
		/// <summary>
		/// X-Wert des Fadenkreuzpunktes
		/// </summary>
		public double X;
		/// <summary>
		/// Y-Wert des Fadenkreuzpunktes
		/// </summary>
		public double Y;
		/// <summary>
		/// Beschriftung der x-Achse
		/// </summary>
		public string LabelX;
		/// <summary>
		/// Beschriftung der Y-Achse
		/// </summary>
		public string LabelY;
		/// <summary>
		///	Name der Kurve
		/// </summary>
		public string Name;
		/// <summary>
		/// Gibt an, ob ein gueltiger Wert gefunden wurde
		/// </summary>
		public bool Ok;

		/// <summary>
		/// Gibt die Indexstelle im GeoJson
		/// </summary>
		public int Pos1;

		/// <summary>
		/// Koordinate des Punktes
		/// </summary>
		public Coordinate Coordinate;


		/// <summary>
		/// ausgang fuer die Anzeige
		/// immer in einer zeile
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			// An invalid point shows as an empty string, so the readout is blank instead of
			// showing stale values.
			if (!Ok)
			{
				return "";
			}
			// Keeps the text on one line; a null name leaves only a trailing space.
			return LabelX + " / " + LabelY + " " + Name;
		}


	}
}
