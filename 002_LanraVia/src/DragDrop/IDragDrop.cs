using LanraVia.Db;
using System.Threading.Tasks;

namespace LanraVia.DragDrop
{
	/// <summary>
	/// Result of a drop check; None means the drop is refused.
	/// </summary>
	public enum DropAction
	{
		None,
		Copy,
		Move,
		Open,
		Import,
		Link
	}

	/// <summary>
	/// Decides whether selections or files may be dropped onto a mark, then performs the drop.
	/// </summary>
	public interface IDragDrop
	{
		bool AllowInsert { get; }
		/// <summary>
		/// Returns the action actually allowed, which may differ from the requested one.
		/// </summary>
		DropAction DropAllowSelection(Selection sourceselection, IMarkEx destination, DropAction requestedaction);
		DropAction DropAllowFiles(string[] files, IMarkEx destination);
		/// <summary>
		/// insertindex is the position inside the destination where the items go.
		/// </summary>
		Task DropSelection(Selection selection, IMarkEx destination, DropAction dropaction, int insertindex);
		Task DropFiles(string[] files, IMarkEx destination);
	}
}
