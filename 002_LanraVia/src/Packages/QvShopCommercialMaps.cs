using System.Threading.Tasks;
using LanraVia.User;

namespace LanraVia.Packages
{
	/// <summary>
	/// Purchased (commercial) maps, bound to the shop account that bought them.
	/// </summary>
	public static class QvShopCommercialMaps
	{
		/// <summary>
		/// Whether the shop confirms that the user bought the map with this module id. The shop
		/// server is not part of this program and no purchase can be confirmed without it, so
		/// the answer is always no.
		/// </summary>
		public static Task<bool> OnlineCheckMap(string moduleid, Authentification user)
		{
			return Task.FromResult(false);
		}
	}
}
