using LanraVia;

namespace CyterixCompiler
{
	/// <summary>
	/// Reads one source file into the vector map of a project.
	/// </summary>
	public interface IProjectImporter
	{
		void Import(string file, ReportProgressDelegate reportprogress);

		/// <summary>
		/// Counts and time of the last import, for the user.
		/// </summary>
		string Summary { get; }
	}
}
