using System.Linq;
using System.Threading.Tasks;

using Eto.Drawing;
using Eto.Forms;

using LanraVia;
using LanraVia.Db;
using LanraVia.Maps;
using SylaNor.Maps;
using BelviVo.UI.Xplorer.Dialogs;
using QvxUserShared.User;

namespace BelviVo.UI.Xplorer
{
	public interface IPresenterExtra
	{
		/// <summary>
		/// Called if the selection has changed
		/// </summary>
		Task<bool> ProcessSelectionChanged(Selection selection);

		/// <summary>
		/// Grid got the focus
		/// </summary>
		void GotFocus();

		/// <summary>
		/// Lets the extra presenter add entries to the context menu for the clicked item before it
		/// opens.
		/// </summary>
		void ContextmenuOpening(MenuItemCollection addtomenu, ListPresenterItem clicked);

		/// <summary>
		/// If a double click was processes.
		/// Prevent that item from being opened for editing.
		/// </summary>
		bool ProcessDoubleClick();
	}
}
