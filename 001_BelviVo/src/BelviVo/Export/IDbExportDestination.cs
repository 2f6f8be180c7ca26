using Eto.Forms;
using LanraVia.Db;
using BelviVo.UI.Xplorer.Dialogs;
using System.Linq;
using System.Threading.Tasks;

namespace BelviVo.Export
{
	/// <summary>
	/// Interface for defining an export destination, e. g. to KMZ or GPX file format
	/// </summary>
	public interface IDbExportDestination
	{
		/// <summary>
		/// Start exporting. Used for non-dialog questions or queries.
		/// </summary>
		/// <param name="selection">Selected items to get exported</param>
		/// <param name="moreparameter">Further parameter from GUI</param>
		Task Export(Selection selection, object moreparameter = null);

		/// <summary>
		/// The GUI parameter control is optional.
		/// </summary>
		Control GetOptionControl();

		/// <summary>
		/// The purpose of the file dialog
		/// </summary>
		FileDialogPurpose FileDialogPurpose { get; }
	}
} // ns
