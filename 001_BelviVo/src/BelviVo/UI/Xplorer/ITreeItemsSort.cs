/*
 * A tree sort option exposes only its internal name through this interface.
 */
using Eto.Drawing;
using Eto.Forms;

using LanraVia.Db;
using QvxUserShared.User;
using LanraVia;
using LanraVia.Cyterix;

namespace BelviVo.UI.Xplorer
{
	public interface ITreeItemsSort
	{
		string InternalSortName { get; }
	}
}
