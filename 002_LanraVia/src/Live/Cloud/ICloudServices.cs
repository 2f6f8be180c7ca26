using static LanraVia.Declares.Clouds;
using LanraVia.Db;
using LanraVia.Files;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Live.Cloud
{
	/// <summary>
	/// Storage services that can be used for transfer.
	/// </summary>
	public enum Providers
	{
		None,
		DropBox,
		OneDrive,
		GoogleDrive,
		Box,
		Ftp,
		Amazon,
		/// <summary>
		/// Cloud sign-ins a connection can be made to (Qlik Sense Cloud, Auth0).
		/// </summary>
		Qlik,
		Auth0
	}

	/// <summary>
	/// Uploads files to and lists files on a cloud store.
	/// </summary>
	public interface ICloudServices : IExternalDataProvider
	{
		/// <summary>
		/// Must succeed before Upload, GetFiles or Connect are used.
		/// </summary>
		Task<bool> Init(eExport which_cloud, ReportProgressDelegate reportprogress);
		Task<bool> Upload(string localpathfile);
		ConnectionStatus Status { get; }
		/// <summary>
		/// Lists only files of the given kinds.
		/// </summary>
		Task<List<FileProperties>> GetFiles(Subtype subtype);
		Task<bool> Connect();
		Task<string> GetAccountInfo();
	}
}
