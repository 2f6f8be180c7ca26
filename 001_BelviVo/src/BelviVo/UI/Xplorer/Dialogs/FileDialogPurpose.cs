/*
 * Names what a file dialog is opened for: export targets first, then import sources, then other
 * actions, ending with Unspecified.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using BelviVo.Export;
using BelviVo.Settings;
using SylaNor.Maps.Export;
using QvxUserShared.User;

namespace BelviVo.UI.Xplorer.Dialogs
{
	/// <summary>
	/// Auswahl für verschiedene Dialoge
	/// </summary>
	public enum FileDialogPurpose
	{
		ExportMapPng,
		ExportMapJpg,
		ExportMapCyterix,
		ExportMapQmz,
		ExportGpx,
		ExportItn,
		ExportKml,
		ExportKmz,
		ExportCsv,
		ExportFit,
		ExportPhotos,
		ExportQmp,

		ImportMap,
		ImportTrRtWp,
		ImportDbs,
		ImportGpsData,
		ImportIcons,
		ImportPhotos,

		SaveScreenshot,
		InstallPackage,
		ImportPbf,
		ImportWebTilesLocal,
		SaveScreenshotWiki,
		/// <summary>
		/// Values are implicit, so a member inserted above shifts the numbers of all later ones,
		/// Unspecified included.
		/// </summary>
		Unspecified,
	} // enum
} // ns
