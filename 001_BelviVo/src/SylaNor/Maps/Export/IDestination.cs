using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using System;
using System.Threading.Tasks;

namespace SylaNor.Maps.Export
{
	/// <summary>
	/// Jedes Ausgabeverfahren hat einen Kopf und passt in den Map Export Dialog.
	/// </summary>
	public interface IDestination
	{
		/// <summary>
		/// Bereitet den Export vor.
		/// </summary>
		Task PrepareExport(MapExportParameter parameter, IMapControlQvx1 mapcontrol);

		/// <summary>
		/// Validiert den Parameter.
		/// </summary>
		bool ValidateParameter(out string error_reason);

		/// <summary>
		/// Beginnt den Export.
		/// </summary>
		Task Export(IMapControlQvx1 mapcontrol);

		/// <summary>
		/// Aktiviert eine Kopfmaske zur Einstellung der Parameter dieses Ausgabeverfahrens
		/// </summary>
		Control ParameterControl { get; }

		/// <summary>
		/// Die Vorschaugröße hat sich geändert und wird geprüft.
		/// </summary>
		bool OnThumbSizeChanged(IMapControlQvx1 mapcontrol, out string error_reason);

		/// <summary>
		/// Aktion aufrufen bei Änderung
		/// </summary>
		Action ParameterChangedAction { get; set; }

	}
}
