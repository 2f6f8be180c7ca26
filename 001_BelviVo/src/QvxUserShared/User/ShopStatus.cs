using Newtonsoft.Json;

using Eto.Drawing;
using Eto.Forms;

using LanraVia;
using QvX.Snippets;

using BelviVo.UI.Xplorer;
using QvxUserShared.User;
using QvX.KodiToGrpc.Protos;
using QvX.Directories;
using QvX.Compression.Snippets;

namespace QvxUserShared.User
{
	/// <summary>
	/// Basket content
	/// </summary>
	enum ShopStatus
	{
		/// <summary>
		/// Shop order states; unknown comes last and is not the default value, Ordered is.
		/// </summary>
		Ordered,
		Payed,
		Imported,
		Locked,
		Storno,

		unknown
	} // enum
} // ns
