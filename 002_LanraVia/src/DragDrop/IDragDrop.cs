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
		Link,
		/// <summary>
		/// Cut to the clipboard: the paste moves the marks and empties the clipboard.
		/// </summary>
		Cut,
		/// <summary>
		/// The target chooses; 7 holds the bits of Copy and Move, so Copy | Move | Auto is Auto.
		/// </summary>
		Auto,
		Ask,
		Private,
		/// <summary>
		/// New marks pasted as new records; the Filter kinds also filter the target by them.
		/// </summary>
		PasteAsNewMeasure,
		PasteAndFilter,
		PasteAsNewMeasureAndFilter,
		Cancel = None,
		Paste = Copy,
		Default = Copy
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
