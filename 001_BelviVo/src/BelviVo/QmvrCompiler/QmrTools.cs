// Stand-in for the routing data compiler (PBF to routing files), which is outside code that no
// package registry serves: each input file is reported as not compiled, and no routing file is
// written.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using LanraVia;

namespace BelviVo.QmvrCompiler
{
	public static class QmrTools
	{
		/// <summary>
		/// Returns the result text, one line per input file; the progress gets the same lines as
		/// errors.
		/// </summary>
		public static Task<string> CompileQmrMulti(List<string> files, string routingroot,
			bool driving, bool overland, bool walking, bool bicycle, bool contract, bool join,
			ReportProgressDelegate progress)
		{
			var result = new StringBuilder();
			foreach (var file in files)
			{
				var line = Path.GetFileName(file) + ": no routing compiler here, nothing written to " + routingroot;
				progress?.Invoke(line, eReportStatus.Error);
				result.AppendLine(line);
			}
			return Task.FromResult(result.ToString());
		}
	}
}
