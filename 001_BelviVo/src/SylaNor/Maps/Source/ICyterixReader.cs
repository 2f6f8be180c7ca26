using LanraVia.Db;
using LanraVia.Geo;
using System.Collections.Generic;
using System.IO.Compression;

namespace SylaNor.Maps.Source
{
	/// <summary>
	/// Reader holding opened CYTERIX map marks.
	/// </summary>
	public interface ICyterixReader
	{
		/// <summary>
		/// Adds a mark without touching the result semaphore, so the caller handles
		/// synchronisation.
		/// </summary>
		void AppendMarkWithoutResultSemaphore(IMarkEx mark);

		/// <summary>
		/// Opens the map described by config only when it is not open yet.
		/// </summary>
		void OpenMapIfRequired(CyterixReaderChild config);

		List<IMarkEx> AllCyterixAsMarkEx { get; }
	}
}
