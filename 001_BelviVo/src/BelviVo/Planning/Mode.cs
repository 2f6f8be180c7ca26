/*
 * Lists the planning modes a caller can switch between; Off is first, so it is 0 and the default
 * of an unset Mode.
 */
using Eto.Drawing;
using Eto.Forms;

using LanraVia;
using LanraVia.Db;

using SylaNor.Maps;


using QvxUserShared.User;
using BelviVo.UI.Xplorer;
using BelviVo.UI;
using BelviVo.Planning;
using LanraVia.Maps.Projection;

namespace BelviVo.Planning
{
	enum Mode
	{
		Off,
		NewRoute,
		Roundtrip,
		Download,
		NewTrack,
		NewWps,
		PrintMap,
		ExportMap,
		NewDrawing,
	}
}
