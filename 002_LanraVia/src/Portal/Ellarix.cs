/*
 * Implements an online tour portal. Search turns a job's center, radius, phrase, category key and
 * optional credentials into a bounding-box query URL, downloads the XML text and passes it to
 * ParseResult. ParseResult turns each track into a Route wrapped in a RouteEx with HTML info text,
 * and gives it either a download Source or a single start waypoint. FullDataDownloaded is later
 * given downloaded GPX text for one such RouteEx; it replaces the waypoints and track, clears the
 * Source and its flag, picks a routing profile and marks the entry for recalculation and a full
 * save. Failures come back as error messages, not exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using static LanraVia.HelperWeb;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;
using LanraVia.Xml;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Portal
{
	public class EllaRix : IOnlinePortal
	{
		public string Description => string.Format("Online den ellaRix-Server nach Touren durchsuchen");

		/// <summary>
		/// A new list is built on each access. A null key means no category filter. Labels that
		/// begin with spaces sit visually under the entry before them.
		/// </summary>
		public List<Category> Categories => new List<Category>
		{
			new Category { Key=null, Label="Alle Touren" },
			new Category { Key="2", Label="Meine Touren" },
			new Category { Key="6", Label="Insidertouren" },
			new Category { Key="62", Label="Traumstraßen - Deutschland Nord" },
			new Category { Key="63", Label="             - Deutschland Süd" },
			new Category { Key="80", Label="TF-Spezial - Frankreich" },
			new Category { Key="81", Label="           - Italien" },
			new Category { Key="82", Label="           - Österreich" },
			new Category { Key="83", Label="           - Schweiz" },
			new Category { Key="84", Label="           - Skandinavien" },
			new Category { Key="85", Label="           - Frühlingstouren Deutschland" },
			new Category { Key="86", Label="           - Frühlingstouren Europa" },
			new Category { Key="87", Label="           - Küstenstraßen Europa" },
			new Category { Key="123", Label="TF-Reisereportagen" },
			new Category { Key="129", Label="Museumstouren" },
			new Category { Key="139", Label="ellaRix - Franken" },
			new Category { Key="140", Label="           - Schwarzwald" },
			new Category { Key="141", Label="           - Odenwald" },
			new Category { Key="142", Label="           - Allgäu/Oberbayern/Tirol" },
			new Category { Key="143", Label="           - Eifel/Ardennen" },
			new Category { Key="144", Label="           - Vogesen/Elsass" },
			new Category { Key="145", Label="           - Pfälzer Wald / Saarland" },
			new Category { Key="146", Label="           - Westalpen" },
			new Category { Key="150", Label="Alpen - West" },
			new Category { Key="151", Label="      - Ost" },
			new Category { Key="152", Label="      - Mitte" }
		};

		/// <summary>
		/// This portal offers no second category list, so the label is empty as well.
		/// </summary>
		public List<Category> Categories2 => null;
		public string Label2 => string.Empty;

		async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
		{
			// Overwrites any value from the caller; this number becomes the limit parameter of the
			// query.
			thissearch.MaxResults = 100;

			// The bounding box is sent in west, south, east, north order, each value formatted
			// with Units.FormatDouble5US.
			var area = new LocationArea(thissearch.Center, thissearch.Radius_meter);
			string bbox = "&bbox={0},{1},{2},{3}&limit={4}";

			string url = "https://www.brateto.de/motorrad-reisen/tour-datenbank/api/"
				+ "?key=YOUR_API_KEY&action=header"
				+ string.Format(bbox,
					Units.FormatDouble5US(area.West),
					Units.FormatDouble5US(area.South),
					Units.FormatDouble5US(area.East),
					Units.FormatDouble5US(area.North),
					thissearch.MaxResults);

			// additional
			if(!string.IsNullOrEmpty(thissearch.Phrase)) url += "&searchText=" + Uri.EscapeDataString(thissearch.Phrase);
			// Key "2" ("Meine Touren") is sent as the mytours switch, and every other key as cat.
			// An empty key adds neither.
			if(!string.IsNullOrEmpty(thissearch.Key))
			{
				if (thissearch.Key == "2")
				{
					url += "&mytours=true";
				} else
				{
					url += "&cat=" + thissearch.Key;
				}
			}

			if(!string.IsNullOrEmpty(thissearch.UserId))
			{
				// UserId holds a name and a password separated by a tab. If the split gives any
				// other number of parts, no credentials are added; for example, "a\tb" sends
				// username a and password b.
				var user = thissearch.UserId.Split('\t');
				if (user.Length==2) url+="&username="+Uri.EscapeDataString(user[0])+"&password="+Uri.EscapeDataString(user[1]);
			}

			// The URL is stored on the job before the download, so the caller sees it even when
			// the download fails.
			thissearch.Url = url;
			var data = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
			SearchResults results;
			if (data.IsOk)
			{
				results = ParseResult(data.ResultAsString, thissearch);
			} else
			{
				results = new SearchResults() { ErrorMessage = data.ErrorMessage };
			}
			// Tag is copied in both the success and the failure path, so the caller can match the
			// results to their job.
			results.Tag = thissearch.Tag;
			return results;
		}

		SearchResults ParseResult(string xml, SearchJob thissearch)
		{
			var results = new SearchResults();
			results.Marks = new List<IMarkEx>();

			try
			{
				// Gives empty elements a 0 value, so numeric fields such as the altitudes can be
				// deserialised.
				xml = xml.Replace("></", ">0</");
				xml = xml.Replace("h1&gt", "h2&gt");
				// The out parameter replaces this value. A non-null err means deserialisation
				// failed, and it is rethrown into the catch below.
				var err = new Exception();
				var root = HelperX.DeserialiseXmlString<ellarix>(xml, out err);
				if (err!=null)
				{
					throw err;
				}
				foreach (var t in root.tracks)
				{
					var mr = new Route();
					mr.Name = t.title.Trim();
					string info = "";
					// The length is only added when it is longer than two characters. Entries are
					// joined with line breaks.
					HelperX.AddToString(ref info, "<br>\n", (!string.IsNullOrEmpty(t.approxLength) && (t.approxLength.Length)>2) ? t.approxLength : "");
					HelperX.AddToString(ref info, "<br>\n", t.tourMessage);
					HelperX.AddToString(ref info, "<br>\n", t.description);
					// The altitude block is left out when the difference is 0, and the duration
					// block when no duration is given.
					string infotext =
						"<img src=\"https://www.brateto.de/fileadmin/_templates/site/img/TF-Logo.png\" width=70% />"
						+ "<br>\n" + info + "<br>\n"
						+ ((t.altitudeDifferenceM==0) ? "" : "<b>Höhe min/max/diff:</b><br>" + t.altitudeMinHeightM.ToString() + "m / " + t.altitudeMaxHeightM.ToString() + "m / " + t.altitudeDifferenceM.ToString() + "m<br>\n")
						+ ((string.IsNullOrEmpty(t.duration)) ? "" : "<b>Dauer:</b><br>" + t.duration + "<br>\n")
						+ HelperX.HtmlLink(t.fileId, "<br>Mehr Online-Infos zu dieser Tour", false);
					// Free tours, and premium tours whose download link differs from the info page
					// link, get that link as Source and flag 65536; FullDataDownloaded clears both
					// later. Package tours only get a link in the info text.
					if (t.tourStatus == "free")
					{
						mr.Source = t.downloadLink;
						mr.Flags = 65536;
					}
					else if (t.tourStatus == "premium" && t.downloadLink != t.fileId)
					{
						mr.Source = t.downloadLink;
						mr.Flags = 65536;
					}
					else if (t.tourStatus == "package")
					{
						infotext += "<br>"
							+ "<br>"
							+ HelperX.HtmlLink(t.downloadLink, "Online-Infos zum Touren-Paket", false);
					}
					if (!string.IsNullOrEmpty(t.image))
					{
						infotext += "<br>"
							+ "<br><img src=\"" + WebUtility.HtmlEncode(t.image) + "\" width=100% />"
							+ "<br>"
							+ "<br>"
							+ "<br>"
							+ "<br>"
							+ "<br>"
							+ "<br>"
							;
					}
					mr.Info = infotext.ToHtml(false);
					var markex = new RouteEx(mr, null);
					// With nothing to download, flag 16 is used and the tour's start point becomes
					// its only waypoint.
					if (mr.Source == null)
					{
						mr.Flags = 16;
						var rwp = new RouteWaypoint
							{
								Lat = t.startPointLat,
								Lon = t.startPointLon
							};
						SetStartPoint(rwp);
						markex.RWPs.Add(rwp);
					}

					// Covers entries that still have no waypoints, such as those given a Source
					// above. They show their start point and use a 40-character ellipsis of the
					// description as summary until the full data arrives.
					if (markex.RWPs?.Count == 0)
					{
						// no route data
						markex.Mark.Summary = t.description.Ellipse(40, true, true);
						var rwp = new RouteWaypoint()
							{
								Lat = t.startPointLat,
								Lon = t.startPointLon
							};
						SetStartPoint(rwp);
						markex.RWPs.Add(rwp);
					}

					DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.ER_Route, mr);
					results.Marks.Add(markex);
				}
			}
			catch (Exception ex)
			{
				// A failure anywhere stops the loop; the marks parsed so far are returned together
				// with the message.
				results.ErrorMessage = HelperX.CreateExeptionMessage(ex, true, null);
			}

			return results;
		}

		static void SetStartPoint(RouteWaypoint rwp)
		{
			rwp.Name = "Start";
			DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.ER_RouteStartpoint, rwp);
		}

		/// <summary>
		/// Returns null on success or when data is empty, and an error message otherwise. The GPX
		/// must yield exactly two marks: the route supplies the waypoints, and the first segment of
		/// the track is stored as the Navitrack blob.
		/// </summary>
		internal static async Task<string> FullDataDownloaded(RouteEx markex, string data)
		{
			try
			{
				if (!string.IsNullOrEmpty(data))
				{
					var sm = new GpxManager();
					await sm.Read(data);
					if (sm.Marks.Count != 2) throw new Exception("Error reading gpx");
					foreach (var mark in sm.Marks)
					{
						if (mark.Datatype == EnumsConsts.eDatatypes.Route)
						{
							markex.RWPs = (mark as RouteEx).RWPs;
						} else if (mark.Datatype == EnumsConsts.eDatatypes.Track)
						{
							(markex.Mark as Route).Navitrack = (mark as TrackEx).Track[0].ToBlob();
						}
					}

					// Removes the download hint from the texts, because the tour is now fully
					// loaded.
					markex.Mark.Summary = markex.Mark.Summary?.Replace(", Download möglich", "");
					markex.Mark.Info = markex.Mark.Info.Replace(", Download möglich", "");
					markex.Mark.Source = null;
					markex.NeedFullsave = true;
					// Clears the flag that ParseResult set together with Source.
					markex.Mark.Flags = HelperX.FlagClear(markex.Mark.Flags, 65536);

					// The routing profile depends on the platform: either fastest or shortest car
					// routing on different engines.
					if (PlatformDependant.IsERX)
					{
						markex.Profile = new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleCar | OptionFlags.VehicleFastest);
					} else
					{
						markex.Profile = new Profile(OptionFlags.EngineOnroadBing | OptionFlags.VehicleCar | OptionFlags.VehicleShortest);
					}
					markex.NeedRecalc = true;

					// The first point is named Start and the last one gets the destination text.
					// Between them, every tenth intermediate point is named with its zero-padded
					// index, and the others are styled through SetIntermediatePoint. For example,
					// with 25 points, indices 10 and 20 are named "010" and "020". With no points,
					// the loop does nothing.
					var lastone = markex.PointsCount - 1;
					var counter = 0;
					for (var i = 0; i <= lastone; i++)
					{
						if (i == 0)
						{
							// The style is applied before the symbol is set, so the "ermicon64"
							// symbol takes effect.
							SetStartPoint(markex.RWPs[i]);
							markex.RWPs[i].Name = "Start";
							markex.RWPs[i].Symbol = "ermicon64";
						}
						else if (i == lastone)
						{
							markex.RWPs[i].Name = AppResources.NaviTextDest;
							markex.RWPs[i].Symbol = "fahne_ziel";
						}
						else
						{
							counter++;
							if (counter < 10)
							{
								DbHelper.SetIntermediatePoint(markex.RWPs[i]);
							} else {
								markex.RWPs[i].Name = i.ToString("000");
								counter = 0;
							}
							markex.RWPs[i].Flags = 2;
						}
					}

					sm = null;
				}
			}
			catch (Exception ex)
			{
				return HelperX.CreateExeptionMessage(ex, false, null);
			}

			return null;
		}
	}
}
