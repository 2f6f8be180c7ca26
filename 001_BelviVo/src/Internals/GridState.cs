using Qv7.Declares;

using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Snippets;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Navi.Geo2Tree;
using LanraVia.Cyterix;
using LanraVia.Cyterix.Snippets;
using QvX.Qmz;
using QvX.Qmz.Snippets;
using QvX.Snippets;
using QvX.Snippets.Funcs;
using QvX.Directories;

using QvxExtCore;
using QvxMapForgeCore;

using MapsforgeSharp;

using Eto.Drawing;
using Eto.Forms;

using BelviVo;
using BelviVo.Export;
using BelviVo.Settings;
using BelviVo.Settings.Controls;
using BelviVo.Workflows;
using QvxUserShared.User;

namespace Internals
{
	/// <summary>
	/// Holds only the enabled flag; the Reset method shown leaves it untouched, so callers cannot
	/// rely on Reset to clear it.
	/// </summary>
	class GridState
	{
		static bool _enabled;

		internal static void Reset()
		{
		}
	}
}
