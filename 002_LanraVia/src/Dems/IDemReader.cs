/*
 * Reads elevations from a grid of Columns by Rows cells, either one point at a time or for
 * parallel lat/lon arrays. Dispose the reader when done.
 */
using LanraVia.Db;
using System;

namespace LanraVia.Dems
{
	public interface IDemReader: IDisposable
	{
		float NO_ELEVATION_VALUE { get; }
		MapItem MapInfo { get; }
		int Columns { get; }
		int Rows { get; }
		double ColumnWidth { get; }
		double RowHeight { get; }
		float GetAlt(double lat, double lon);
		/// <summary>
		/// Because alt is passed by ref, the implementation may replace the array, so read the
		/// results from the variable after the call.
		/// </summary>
		void GetAlt(float[] lat, float[] lon, ref float[] alt);
		string LastError { get; }
	}
}
