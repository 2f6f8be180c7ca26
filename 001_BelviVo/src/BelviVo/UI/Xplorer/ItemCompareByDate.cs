using Eto.Forms;
using LanraVia.Db;
using System.Collections.Generic;

namespace BelviVo.UI.Xplorer
{
	/// <summary>
	/// Display state of a database item in the tree; Normal is the default value.
	/// </summary>
	public enum DbItemState
	{
		Normal,
		Closed,
		Open,
		Error,
	}

	/// <summary>
	/// Detail information for a selected list item
	/// </summary>
	public interface IDetails
	{
		/// <summary>
		/// Called if the selection has changed
		/// </summary>
		void Refresh();

		/// <summary>
		/// Called if commands are processed to save the changed value.
		/// The result with a changed DatasetDisplayname is processed by this function
		/// </summary>
		void SaveChanges(ref WhatsChanging changes);

		/// <summary>
		/// Commands for the toolbar
		/// </summary>
		List<Command> ToolbarCommands { get; }
	}

	/// <summary>
	/// Gives access to the mark behind a grid row.
	/// </summary>
	public interface IGridItemMark
	{
		IMark Mark { get; }
	}
}
