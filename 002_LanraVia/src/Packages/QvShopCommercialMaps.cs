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
		/// The shop's list of the maps the user bought. The shop is not part of this program, so
		/// the list it gives is empty.
		/// </summary>
		public static QvFiles.Server MyQvShopMapsServer { get; } = new QvFiles.Server
		{
			Name = "MyQvShopMaps",
			Type = QvFiles.Server.Types.Started,
			GetFilesLocal = server => new QvFiles.FileList { Name = server.Name, Files = new System.Collections.Generic.List<QvFiles.File>() }
		};

		/// <summary>
		/// Puts the login on the server, in the base64 form the shop takes it, as the body of its
		/// request.
		/// </summary>
		public static void SetAuthentification64(QvFiles.Server server, Authentification user)
		{
			server.PostContent = user?.UserPassword64;
		}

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
