using System.Runtime.CompilerServices;
using LanraVia.Geo;


namespace LanraVia.Xy
{
	public static class DiagramExtensions
	{
		/// <summary>
		/// Liefert eine Zeile eines zweidimensionalen Arrays als float-Array
		/// </summary>
		/// <param name="array"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float[] GetColumn(this double[,] array, int column)
		{
			// Assumes exactly two rows: Length / 2 is the point count of a 2 x n array. An array
			// with another row count gives the wrong size.
			var size_array = array.Length / 2;
			var newarray = new float[size_array];
			for (var i = 0; i < size_array; i++)
			{
				newarray[i] = (float)array[column, i];
			}

			return newarray;
		}

		/// <summary>
		/// Spiegelt die.y-Werte an einer Achse
		/// </summary>
		/// <param name="column"></param>
		/// <param name="y"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Mirror(this float[] column, float y)
		{
			// Reflects each value about y in place: with y 200, a value of 30 becomes 170. Used to
			// turn upward values into downward screen coordinates.
			for (var i = 0; i < column.Length; i++)
				column[i] = y - column[i];
		}

		/// <summary>
		/// addiert einen float offset auf alle Spalteneinträge
		/// </summary>
		/// <param name="column"></param>
		/// <param name="offset"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Offset(this float[] column, float offset)
		{
			// Changes the array in place; no copy is made.
			for (var i = 0; i < column.Length; i++)
				column[i] += offset;
		}


	}
}
