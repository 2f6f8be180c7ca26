/*
 * Static grid state with a single flag shared across the whole process.
 */
using Qv7.Declares;

using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Cyterix;


using MapsforgeSharp;

using Eto.Drawing;
using Eto.Forms;

using BelviVo;
using BelviVo.Export;
using BelviVo.Settings;
using BelviVo.Settings.Controls;
using QvxUserShared.User;

namespace Internals
{
	class GridState
	{
		/// <summary>
		/// Static with no initializer, so it starts as false.
		/// </summary>
		static bool _enabled;

		internal static void Reset()
		{
		}
	}
}
