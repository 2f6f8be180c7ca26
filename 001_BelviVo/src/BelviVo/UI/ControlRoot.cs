using LanraVia;
using LanraVia.Db;
using SylaNor.Maps;
using BelviVo.UI.Xplorer;
using BelviVo.UI.Xplorer.Dialogs;
using QvxUserShared.User;
using System.Threading.Tasks;

using Eto;
using Eto.Forms;
using Eto.Drawing;

using Formatting = Newtonsoft.Json.Formatting;
using Newtonsoft.Json;

using LanraVia.Cyterix;
using LanraVia.Maps;

namespace BelviVo.UI
{
	/// <summary>
	/// A gui control
	/// </summary>
	public interface IControl
	{
		/// <summary>
		/// Close the control
		/// </summary>
		void Close();

		/// <summary>
		/// Users preferred order, e. g. to restore his/her personal preferences
		/// </summary>
		int Order { get; set; }

		/// <summary>
		/// The panel's title
		/// </summary>
		string Title { get; set; }

		/// <summary>
		/// The expected content and therefore the uniqueId
		/// </summary>
		LanraVia.Db.UID Content { get; }

		/// <summary>
		/// The control is visible so calculate and refresh the content of
		/// this panel
		/// </summary>
		/// <param name="isActive">This panel is (not) active</param>
		void ActiveChanged(bool isActive);

		/// <summary>
		/// The panel will be shown and all items, which will be shown in the
		/// treeeview, are already loaded. Now you could update the panel's
		/// content.
		/// </summary>
		Task Init(UID uid);

		/// <summary>
		/// The unique id
		/// </summary>
		int UniqueId { get; }

		/// <summary>
		/// Set focus to the current content
		/// </summary>
		void SetFocus();
	}

	/// <summary>
	/// Which of database view and map occupies the centre of the main window.
	/// </summary>
	public enum MainWindowLayoutCenterMapOrDb
	{
		DbMap,
		Db,
		Map,
	}

	/// <summary>
	/// Values are explicit and skip 2 and 0, so persisted layouts must not be renumbered; a zero
	/// value matches no member.
	/// </summary>
	public enum MainWindowLayoutPosition
	{
		Left = 1,
		Right = 3,
		Bottom = 4,
		CenterLeft = 5,
		CenterRight = 6,
		ExternalDefault = 7,
	}

	/// <summary>
	/// How several controls share one panel: as tabs, split, or in a table.
	/// </summary>
	public enum MultiControlPanelMode
	{
		Tabbed,
		SplitterHorizontal,
		SplitterVertical,
		TableHorizontal,
		TableVertical,
	}
}
