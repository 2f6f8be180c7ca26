using System.Diagnostics;

namespace LanraVia.Helper
{
	/// <summary>
	/// Measures the time since it was created, for timing downloads and requests.
	/// </summary>
	public class MeasureElapsedTime
	{
		private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

		public long ElapsedMilliseconds => _stopwatch.ElapsedMilliseconds;

		/// <summary>
		/// Writes the text and the time elapsed to the debug output.
		/// </summary>
		public void PrintElapsed(string text)
		{
			Debug.WriteLine(text + " " + _stopwatch.ElapsedMilliseconds + " ms");
		}
	}
}
