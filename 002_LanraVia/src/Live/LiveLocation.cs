using System;
using System.Collections.Generic;

namespace LanraVia.Live
{
	/// <summary>
	/// The server behind a shared waypoint. A waypoint's Source starts with the server's name,
	/// e.g. "InReach,password,id" or "Flightradar24;LH400". One server object serves all
	/// waypoints of its kind, so servers that wait between checks keep that state.
	/// </summary>
	public static class LiveLocation
	{
		static readonly Dictionary<eLiveLocationServer, ILiveLocation> _servers = new Dictionary<eLiveLocationServer, ILiveLocation>();

		public static ILiveLocation GetServer(string source)
		{
			var name = source?.Split(',', ';')[0];
			Enum.TryParse(name, out eLiveLocationServer server);
			return GetServer(server, source);
		}

		/// <summary>
		/// Null for a server that has no client here.
		/// </summary>
		public static ILiveLocation GetServer(eLiveLocationServer server, string key)
		{
			lock (_servers)
			{
				if (!_servers.TryGetValue(server, out var live))
				{
					live = Create(server);
					if (live != null) _servers.Add(server, live);
				}
				return live;
			}
		}

		static ILiveLocation Create(eLiveLocationServer server)
		{
			switch (server)
			{
				case eLiveLocationServer.QVM_Azure: return new Azure.AzureRestClient();
				case eLiveLocationServer.InReach: return new InReach.InReach();
				case eLiveLocationServer.GPS_Server: return new GPSS.GPS_Server();
				case eLiveLocationServer.Flightradar24: return new FR24.Fr25Server();
				default: return null;
			}
		}

		/// <summary>
		/// The key to try a server with, from its short form: an InReach MapShare ID alone becomes
		/// a key without password (",ID"), flight numbers are written in capitals, other keys stay
		/// as typed. Null for an empty text.
		/// </summary>
		public static string GetTestId(eLiveLocationServer server, string text)
		{
			var id = text?.Trim();
			if (string.IsNullOrEmpty(id)) return null;
			switch (server)
			{
				case eLiveLocationServer.InReach: return id.Contains(",") ? id : "," + id;
				case eLiveLocationServer.Flightradar24: return id.ToUpperInvariant();
				default: return id;
			}
		}

		/// <summary>
		/// What the key of a server is made of, as a hint for its input.
		/// </summary>
		public static string GetKeyHelp(eLiveLocationServer server)
		{
			switch (server)
			{
				case eLiveLocationServer.QVM_Azure: return "IDs of the people sharing with you, separated by commas";
				case eLiveLocationServer.InReach: return "MapShare password,MapShare ID";
				case eLiveLocationServer.GPS_Server: return "server,API key";
				case eLiveLocationServer.Flightradar24: return "flight numbers, separated by commas";
				default: return "";
			}
		}
	}
}
