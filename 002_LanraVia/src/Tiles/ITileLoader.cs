using LanraVia.Db;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanraVia.Tiles
{
	/// <summary>
	/// Class to read raster maps tiles and providing their image
	/// </summary>
	public interface ITileLoader : IDisposable
	{
		/// <summary>
		/// Get the asked tile
		/// Standard TMS tile column, row and zoomlevel
		/// </summary>
		/// <param name="x">0-()</param>
		/// <param name="y">0-()</param>
		/// <param name="zoom">0-()</param>
		/// <param name="cancellationtoken">Allow task to cancel</param>
		/// <param name="fillcachemode">set by init thread</param>
		/// <returns></returns>
		Task<byte[]>  GetTile(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false);
		/// <summary>
		/// Same as GetTile, but blocks the calling thread until the tile is read.
		/// </summary>
		byte[] GetTileBlocking(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false);
		/// <summary>
		/// Map the tiles come from.
		/// </summary>
		MapItem MapInfo { get; }
		ReportProgressDelegate ReportProgress { get; }
		/// <summary>
		/// Describes the last failed tile read.
		/// </summary>
		string LastError { get; }
		string LastTileInfo { get; }
	}
}
