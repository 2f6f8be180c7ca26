using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Geo;
using Newtonsoft.Json.Linq;

namespace LanraVia.Dems
{
	/// <summary>
	/// Heights from the Bing Maps elevation service, used when no local elevation model is active.
	/// </summary>
	public static class BingElevation
	{
		/// <summary>
		/// The service takes at most this many points per request.
		/// </summary>
		const int MaxPoints = 1024;

		/// <summary>
		/// Why the last lookup failed; empty after a good one.
		/// </summary>
		public static string LastError { get; private set; } = "";

		/// <summary>
		/// Sets the altitude of every point of the segments; true when all heights arrived.
		/// </summary>
		public static async Task<bool> GetElevation(Segments segments)
		{
			var points = segments.SelectMany(s => s);
			var coordinates = points.Select(p => p.Coordinate).ToArray();
			var ok = await GetElevation(coordinates);
			if (ok)
			{
				for (int i = 0; i < coordinates.Length; i++)
				{
					segments.GetPoint(i).Alt = coordinates[i].Altitude;
				}
			}
			return ok;
		}

		/// <summary>
		/// Sets the altitude of the coordinates, above sea level; true when all heights arrived.
		/// </summary>
		public static async Task<bool> GetElevation(Coordinate[] coordinates)
		{
			LastError = "";
			for (int start = 0; start < coordinates.Length; start += MaxPoints)
			{
				var part = coordinates.Skip(start).Take(MaxPoints).ToList();
				var points = string.Join(",", part.Select(c => Units.FormatDouble5US(c.Latitude) + "," + Units.FormatDouble5US(c.Longitude)));
				var url = "https://dev.virtualearth.net/REST/v1/Elevation/List?points=" + points + "&heights=sealevel&key=YOUR_BING_MAPS_KEY";
				var result = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text);
				if (!result.IsOk)
				{
					LastError = result.ErrorMessage;
					return false;
				}
				try
				{
					var elevations = JObject.Parse(result.ResultAsString)["resourceSets"]?[0]?["resources"]?[0]?["elevations"] as JArray;
					if (elevations == null || elevations.Count != part.Count)
					{
						LastError = "No elevations returned";
						return false;
					}
					for (int i = 0; i < part.Count; i++)
					{
						part[i].Altitude = (double)elevations[i];
					}
				}
				catch (Exception ex)
				{
					LastError = ex.Message;
					return false;
				}
			}
			return true;
		}
	}
}
