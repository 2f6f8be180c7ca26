using Newtonsoft.Json;

using Eto.Drawing;
using Eto.Forms;

using LanraVia;

using BelviVo.UI.Xplorer;
using QvxUserShared.User;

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
