/*
 * Queries a remote motorcycle-travel web API for points inside a search area and turns the JSON
 * replies into map marks. IOnlinePortal.Search maps the requested category key onto one of four
 * endpoints (articles, pois, tours, hotels), builds a URL from the area's bounding box and
 * downloads it unless it equals the last URL fetched. It then passes the reply to the matching
 * Parse method. Each parser deserializes into the JSON classes at the end, builds an HTML info
 * text per item and wraps it in a WaypointEx, and parse failures come back as an ErrorMessage. The
 * static Map item and the Categories list describe the layer and its category keys to the host.
 */
using Newtonsoft.Json;
using LanraVia.Geo;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
	/// <summary>
	/// Implements IOnlinePortal; each instance keeps the last downloaded response, so a repeated
	/// identical search skips the network.
	/// </summary>
	public class BratetoDatabase : IOnlinePortal
	{
		/// <summary>
		/// Every read returns the same static _map instance.
		/// </summary>
		public static Db.MapItem Map
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _map;
			}
		}

		/// <summary>
		/// Category keys visible by default; _map below reads this list in its initializer, which
		/// works only because static initializers run in textual order and this field comes first.
		/// </summary>
		static public List<string> DefaultCategories = new List<string>
		{
			"articles",
			"hotels",
			"bikertreff"
		};

		/// <summary>
		/// All eight category keys, in the same order as Categories.
		/// </summary>
		static public List<string> DefaultCategoriesEr = new List<string>
		{
			"articles",
			"hotels",
			"json",
			"enduro",
			"museum",
			"paesse",
			"rennstrecke",
			"bikertreff"
		};

		/// <summary>
		/// Layer, Flags and the icon resource path are handed to the host as given; only POIs are
		/// rendered, with areas, tiles and roads switched off, and the visible set starts as
		/// DefaultCategories.
		/// </summary>
		static readonly Db.MapItem _map = new Db.MapItem()
		{
			Layer = 1000,
			Name = "BRATETO Pois",
			Info = "https://www.brateto.de" + Environment.NewLine + "TF-Reiseartikel, TF-Partnerhotels, TF-Touren " + Environment.NewLine +
			"Endurostrecken, Motorradmuseen, Pässe, Rennstrecken, Bikertreffs",
			Url = "https://www.brateto.de",
			Source = eSearchWhere.BratetoDB.ToString(),
			Flags = 98816,
			Vecmapsettings = new VecmapSettings()
			{
				VisiblePoiCategories = DefaultCategories,
				LevelOfDetail = eLevelOfDetail.Full,
				IconsResourcePath = "QvX.Icons.Pois.TF",
				RenderAreas = false,
				RenderTiles = false,
				RenderRoads = false,
				RenderPois = true
			}
		};

		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Brateto Online Datenbank, Pois, Touren und Artikel";
			}
		}

		/// <summary>
		/// A new list is built on each read; each Key is what Search receives as SearchJob.Key, and
		/// Search also reads this list to find the icon for the requested key.
		/// </summary>
		public List<Category> Categories
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				var r = new List<Category>()
				{
					new Category()
					{
						Key = "articles",
						Label = "TF-Reiseartikel",
						Icon = "articles"
					},
					new Category()
					{
						Key = "hotels",
						Label = "TF-Partnerhotels",
						Icon = "hotels"
					},
					new Category()
					{
						Key = "json",
						Label = "TF-Touren",
                        Icon = "json"
					},
					new Category()
					{
						Key = "enduro",
						Label = "Endurostrecken",
                        Icon = "enduro"
                    },
					new Category()
					{
						Key = "museum",
						Label = "Motorradmuseen",
                        Icon = "museum"
                    },
					new Category()
					{
						Key = "paesse",
						Label = "Pässe",
                        Icon = "paesse"
                    },
					new Category()
					{
						Key = "rennstrecke",
						Label = "Rennstrecken",
                        Icon = "rennstrecke"
                    },
					new Category()
					{
						Key = "bikertreff",
						Label = "Bikertreffs",
                        Icon = "bikertreff"
                    }
				};
				return r;
			}
		}

		/// <summary>
		/// No second category set is offered; callers get null.
		/// </summary>
		public List<Category> Categories2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Empty label that goes with the missing second category set.
		/// </summary>
		public string Label2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return String.Empty;
			}
		}

		

		/// <summary>
		/// Last response and the URL it came from; only one entry is kept, and any new URL
		/// overwrites both.
		/// </summary>
		HelperWeb.DownloadResult _cachedResponse;
		string _cachedUrl;

		/// <summary>
		/// Works in three stages: map the key to an endpoint and build the URL, fetch or reuse the
		/// response, then parse it and stamp every mark with the category icon and the job's Tag.
		/// </summary>
		async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
		{
			var pointsarea = thissearch.PointsInArea;

			var querytring = "";
			var key = thissearch.Key;

			// The five POI categories share one pois endpoint, and the original key is kept in
			// querytring so ParsePois can filter groups. Example: Key "museum" gives key "pois"
			// and querytring "museum", which ParsePois turns into PoiTypes.museum (219).
			if (key == "enduro" || key == "museum" || key == "paesse" || key == "rennstrecke" || key == "bikertreff")
			{
				key = "pois";
				querytring = thissearch.Key; //Tricky: Category is also querystring
			}

			var url = "";
			if (key == "articles" || key == "pois" || key == "json")
			{
				// The box is one comma list in the order West, North, East, South, and each
				// coordinate passes through Units.FormatDouble5US.
				var bbox = $"&bbox={Units.FormatDouble5US(pointsarea.West)},{Units.FormatDouble5US(pointsarea.North)},{Units.FormatDouble5US(pointsarea.East)},{Units.FormatDouble5US(pointsarea.South)}";
				url = $"https://www.brateto.de/motorrad-reisen/tour-datenbank/api/?key=YOUR_API_KEY{bbox}&action={key}";
				if (!string.IsNullOrEmpty(thissearch.UserId))
				{
					// UserId carries name and password separated by a tab; credentials are
					// appended only when the split yields exactly two parts, and both are
					// URI-escaped so characters such as & or = cannot break the query.
					var login = thissearch.UserId.Split('\t');
					if (login.Length == 2)
						url += $"&username={Uri.EscapeDataString(login[0])}&password={Uri.EscapeDataString(login[1])}";
				}
			}
			else if (key == "hotels")
			{
				// The hotel endpoint takes the box as four named parameters instead of one comma
				// list.
				var bbox = $"&bboxLeft={Units.FormatDouble5US(pointsarea.West)}&bboxRight={Units.FormatDouble5US(pointsarea.East)}&bboxTop={Units.FormatDouble5US(pointsarea.North)}&bboxBottom={Units.FormatDouble5US(pointsarea.South)}";
				url = $"https://www.brateto-hotels.de/searchjson/?searchFormat=json{bbox}";
			}

			HelperWeb.DownloadResult response = null;
			// On a cache hit no download happens and thissearch.Url is left unchanged.
			if (this._cachedUrl == url)
				response = this._cachedResponse;
			else
			{
				thissearch.Url = url;
				// The result is cached even when IsOk is false, so an identical later search
				// returns the same error without retrying.
				response = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
				_cachedResponse = response;
				_cachedUrl = url;
			}
			SearchResults r;
			if (response.IsOk)
			{
				// Dispatch uses the mapped key, so all five POI categories reach ParsePois, each
				// with its original key as the filter.
				if (key == "articles")
					r = ParseArticles(response.ResultAsString);
				else if (key == "pois")
					r = ParsePois(response.ResultAsString, querytring);
				else if (key == "hotels")
					r = ParseHotels(response.ResultAsString);
				else if (key == "json")
					r = ParseTours(response.ResultAsString);
				else
					r = null;
			}
			else
			{
				r = new SearchResults()
				{
					ErrorMessage = response.ErrorMessage
				};
			}
			// The icon lookup uses the original thissearch.Key, not the mapped one, so a museum
			// search gets the museum icon; a key absent from Categories gives a null icon. Each
			// mark is cast to Db.IMarkStyle to set it.
			var icon = this.Categories.FirstOrDefault(c => c.Key == thissearch.Key)?.Icon;
			foreach (var mark in r.Marks)
			{
				((mark.Mark as Db.IMarkStyle).Symbol) = icon;
			}
			r.Tag = thissearch.Tag;
			return r;
		}

		/// <summary>
		/// Expects a JSON array of tours; each tour becomes a mark at center_lat/center_lon, and
		/// the coordinate hash serves as both OriginalId and waypoint id.
		/// </summary>
		SearchResults ParseTours(string json)
		{
			var searchresult = new SearchResults();
			searchresult.Marks = new List<Db.IMarkEx>();
			try
			{
				var stations = JsonConvert.DeserializeObject<TourClass[]>(json, new JsonSerializerSettings
				{
					TypeNameHandling = TypeNameHandling.None,
					NullValueHandling = NullValueHandling.Ignore
				});
				foreach (var t in stations)
				{
					var poimark = new LanraVia.Db.PoiMark() { Name = t.title, Lat = t.center_lat, Lon = t.center_lon };
					// Info starts with subtitle, title, length in kilometres and duration;
					// description and highlights follow through HelperX.AddToString with a double
					// break as separator.
					var info = t.subtitle + "-" + t.title + "<br>" + $"Länge {t.kilometer} km, Dauer {t.duration}";
					HelperX.AddToString(ref info, "<br><br>", t.short_description);
					HelperX.AddToString(ref info, "<br><br>", t.highlights);
					if (!String.IsNullOrEmpty(t.tourLink))
						info += "<br><br>" + HelperX.HtmlLink(t.tourLink, "Download Tour", false);
					// images holds file names separated by CRLF. If there is at least one name and
					// mainimage ends in preview.jpg, each name replaces that part of the path:
					// mainimage .../t/preview.jpg with images "a.jpg\r\nb.jpg" yields .../t/a.jpg
					// and .../t/b.jpg. If names are present but mainimage ends otherwise, no image
					// is added; mainimage alone is used only when the list is empty.
					var images = t.images.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					if (images.Length > 0)
					{
						if (t.mainimage.EndsWith("preview.jpg"))
						{
							foreach (var image in images)
								info += "<br><br>" + $"<img src=\"{t.mainimage.Replace("preview.jpg", image)}\" width=100% />";
						}
					}
					else if (!string.IsNullOrEmpty(t.mainimage))
					{
						info += "<br><br>" + $"<img src=\"{t.mainimage}\" width=100%  />";
					}
					poimark.Info = info.ToHtml();
					var ixd = poimark.Coordinate.GetHashLong();
					poimark.OriginalId = ixd;
					var wp = new Db.WaypointEx(poimark, null, ixd);
					searchresult.Marks.Add(wp);
				}
			}
			catch (Exception err)
			{
				// Marks built before the exception stay in the list alongside the error message.
				searchresult.ErrorMessage = HelperX.CreateExeptionMessage(err, true);
			}
			return searchresult;
		}

		/// <summary>
		/// Expects an object with status and an addresses array; any status other than "success"
		/// returns an empty list with no error message.
		/// </summary>
		SearchResults ParseHotels(string json)
		{
			var searchresult = new SearchResults();
			searchresult.Marks = new List<Db.IMarkEx>();
			try
			{
				var hotels = JsonConvert.DeserializeObject<HotelsRootobject>(json, new JsonSerializerSettings
				{
					TypeNameHandling = TypeNameHandling.None,
					NullValueHandling = NullValueHandling.Ignore
				});
				if (hotels.status == "success")
				{
					foreach (var t in hotels.addresses)
					{
						// Hotel coordinates arrive as strings and are converted with
						// Units.StringToDouble.
						var poimark = new LanraVia.Db.PoiMark() { Name = t.title, Lat = Units.StringToDouble(t.lat), Lon = Units.StringToDouble(t.lng) };
						var info = t.title + "<br>" + "<br>" + t.description + "<br>" + "<br>" + t.equipment + "<br>" + "<br>" + t.prices + "<br>" + "<br>" +
							$"{t.addtext}, {t.address}, {t.zip} {t.city}" + "<br>" + t.phone + "<br>" + t.email + "<br>";
						if (!String.IsNullOrEmpty(t.www))
							info += "<br>" + HelperX.HtmlLink(t.www, "Hotel webpage", false);
						if (!String.IsNullOrEmpty(t.targetUrl))
							info += "<br>" + HelperX.HtmlLink(t.targetUrl, "Hotel Info on Brateto webpage", false);
						if (!string.IsNullOrEmpty(t.image))
						{
							info += "<br><br>" + $"<img src=\"{t.image}\" width=100%  />";
						}

						poimark.Info = info.ToHtml();
						// A uid that is not an integer leaves i at 0, so those hotels share
						// OriginalId and waypoint id 0.
						int i;
                        Int32.TryParse(t.uid, out i);
						poimark.OriginalId = i;
						var wp = new Db.WaypointEx(poimark, null, i);
						searchresult.Marks.Add(wp);
					}
				}
			}
			catch (Exception err)
			{
				searchresult.ErrorMessage = HelperX.CreateExeptionMessage(err, true);
			}
			return searchresult;
		}

		/// <summary>
		/// key is the category name, not the endpoint; the reply is an array of groups, and only
		/// groups whose id equals the enum value of key become marks.
		/// </summary>
		SearchResults ParsePois(string json, string key)
		{
			var searchresult = new SearchResults();
			searchresult.Marks = new List<Db.IMarkEx>();
			try
			{
				PoiTypes ptype;
				// Enum.TryParse without ignoreCase is case-sensitive, so key must match a PoiTypes
				// name exactly; otherwise the thrown exception lands in ErrorMessage through the
				// catch below.
				if (!Enum.TryParse(key, out ptype))
					throw new Exception("unknown poitype: " + ptype.ToString());
				var stations = JsonConvert.DeserializeObject<PoiGroup[]>(json, new JsonSerializerSettings
				{
					TypeNameHandling = TypeNameHandling.None,
					NullValueHandling = NullValueHandling.Ignore
				});
				foreach (var ti in stations)
				{
					var type = (PoiTypes)ti.id;
					if (type == ptype)
					{
						foreach (var t in ti.pois)
						{
							// Pois carries both capitalised and lowercase fields; the Get methods
							// pick whichever is filled, and IdCat records the group id.
							var poimark = new LanraVia.Db.PoiMark() { Name = t.GetTitle(), Lat = t.GetLat(), Lon = t.GetLon(), IdCat = ti.id };

							var info = ti.title;
							HelperX.AddToString(ref info, "<br>", t.Description);
							HelperX.AddToString(ref info, "<br>", t.description);
							// For enduro groups FurtherInformation is parsed as a JSON object and
							// rendered through its ToString; for other types the text is appended
							// as is.
							if (type == PoiTypes.enduro)
							{
								var o = JsonConvert.DeserializeObject<RootobjectEndurostreckenFurtherinfos>(t.FurtherInformation);
								HelperX.AddToString(ref info, "<br>", o.ToString());
							}
							else
								HelperX.AddToString(ref info, "<br>", t.FurtherInformation);
							if (!String.IsNullOrEmpty(t.url))
								info += "<br><br>" + HelperX.HtmlLink(t.url, "Original url", false);
							if (!string.IsNullOrEmpty(t.image))
							{
								info += "<br><br>" + $"<img src=\"{t.image}\" width=100% />";
							}
							poimark.Info = info.ToHtml();
							// The id combines group id, POI Id and coordinate hash: group 219 with
							// POI Id 42 gives 219000042 plus the hash.
							var ixd = ti.id * 1000000 + t.Id + poimark.Coordinate.GetHashLong();
							poimark.OriginalId = ixd;
							var wp = new Db.WaypointEx(poimark, null, ixd);
							searchresult.Marks.Add(wp);
						}
					}
				}
			}
			catch (Exception err)
			{
				searchresult.ErrorMessage = HelperX.CreateExeptionMessage(err, true);
			}
			return searchresult;
		}

		/// <summary>
		/// Expects a JSON array of articles; the article Id serves as both OriginalId and waypoint
		/// id.
		/// </summary>
		SearchResults ParseArticles(string json)
		{
			var searchresult = new SearchResults();
			searchresult.Marks = new List<Db.IMarkEx>();
			try
			{
				var articles = JsonConvert.DeserializeObject<ArticlesItem[]>(json, new JsonSerializerSettings
				{
					TypeNameHandling = TypeNameHandling.None,
					NullValueHandling = NullValueHandling.Ignore
				});
				foreach (var t in articles)
				{
					var poimark = new LanraVia.Db.PoiMark() { Name = t.Title, Lat = t.CenterLat, Lon = t.CenterLon, OriginalId = t.Id };
                    var info = $"<b>{t.Title}</b><br>";
                    if (!String.IsNullOrEmpty(t.Subtitle))
                        info += t.Subtitle + "<br>";
                    // Year and Issue form one line; for example, Year 5 and Issue "2" give "5-2".
                    info += t.Year.ToString() + "-" + t.Issue.ToString() + "<br><br>";
                    info += t.Abstract + "<br><br>" + t.Text;
					// Whether the link appears depends on File, but the link itself points at
					// targetUrl.
					if (!String.IsNullOrEmpty(t.File))
						info += "<br><br>" + HelperX.HtmlLink(t.targetUrl, "Download Artikel-PDF", false);
                    if (!string.IsNullOrEmpty(t.Image))
					{
						info += "<br><br>" + $"<img src=\"{t.Image}\" width=100% />";
					}
					poimark.Info = info.ToHtml();
					var wp = new Db.WaypointEx(poimark, null, t.Id);
					searchresult.Marks.Add(wp);
				}
			}
			catch (Exception err)
			{
				searchresult.ErrorMessage = HelperX.CreateExeptionMessage(err, true);
			}
			return searchresult;
		}

		#region Json Structures

		/// <summary>
		/// The names must equal the category keys passed to ParsePois, and the values must equal
		/// the group ids in the POI reply.
		/// </summary>
		public enum PoiTypes
		{
			enduro = 277,
			museum = 219,
			paesse = 246,
			rennstrecke = 256,
			bikertreff = 0
		}

		
		/// <summary>
		/// Shape of the JSON held in an enduro POI's FurtherInformation string.
		/// </summary>
		public class RootobjectEndurostreckenFurtherinfos
		{
			public string TrackCode { get; set; }
			public string TrackLocation { get; set; }
			public string Name { get; set; }
			public string Charakter { get; set; }
			public string Kontakt { get; set; }
			public string Telefon1 { get; set; }
			public string Telefon2 { get; set; }
			public string Web { get; set; }
			public string Gebuehr { get; set; }
			public string Trainingszeiten { get; set; }
			public string Anfaenger { get; set; }
			public string Kinderstrecke { get; set; }
			public string Sportenduro { get; set; }
			public string Reiseenduro { get; set; }

			/// <summary>
			/// One leading break, then each field except TrackCode as a labelled line ending in a
			/// newline and a break; Web goes through HtmlLink with a null label.
			/// </summary>
			public override string ToString()
			{
				return "<br>" +
				$"TrackLocation: { ""}{TrackLocation}\n" + "<br>" +
				$"Name: { Name}\n" + "<br>" +
				$"Charakter: { Charakter}\n" + "<br>" +
				$"Kontakt: { Kontakt}\n" + "<br>" +
				$"Telefon1: { Telefon1}\n" + "<br>" +
				$"Telefon2: { Telefon2}\n" + "<br>" +
				$"Web: { HelperX.HtmlLink(Web, null, false)}\n" + "<br>" +
				$"Gebuehr: { Gebuehr}\n" + "<br>" +
				$"Trainingszeiten: { Trainingszeiten}\n" + "<br>" +
				$"Anfaenger: { Anfaenger}\n" + "<br>" +
				$"Kinderstrecke: { Kinderstrecke}\n" + "<br>" +
				$"Sportenduro: { Sportenduro}\n" + "<br>" +
				$"Reiseenduro: { Reiseenduro}\n" + "<br>";
			}
		}

		/// <summary>
		/// One entry of the articles reply; CenterLat and CenterLon place the mark.
		/// </summary>
		public class ArticlesItem
		{
			public int Id { get; set; }
			public string Title { get; set; }
			public int Year { get; set; }
			public string Issue { get; set; }
			public int Pagenum { get; set; }
			public string Subtitle { get; set; }
			public string Abstract { get; set; }
			public string Text { get; set; }
			public string Keyword { get; set; }
			public string File { get; set; }
			public string Image { get; set; }
			public string Price { get; set; }
			public int MagazineId { get; set; }
			public int TypeofarticleId { get; set; }
			public float CenterLat { get; set; }
			public float CenterLon { get; set; }
			public string targetUrl { get; set; }
		}
		/// <summary>
		/// One POI group; id is compared with the PoiTypes value, and title heads the info text of
		/// each of its POIs.
		/// </summary>
		public class PoiGroup
		{
			public int id { get; set; }
			public string title { get; set; }
			public string icon { get; set; }
			public Pois[] pois { get; set; }
		}

		/// <summary>
		/// Holds both spellings of title, coordinates and description because a reply may fill
		/// either; numeric Lat/Lon take precedence over the lat/lng strings.
		/// </summary>
		public class Pois
		{
			public int Id { get; set; }
			public string Title { get; set; }
			public float Lat { get; set; }
			public float Lon { get; set; }
			public string Description { get; set; }
			public string FurtherInformation { get; set; }
			public string Images { get; set; }
			public object Link { get; set; }
			public string Alt { get; set; }
			public int TypeofpoiId { get; set; }
			public string downloadUrl { get; set; }
			public string downloadCategoryUrl { get; set; }
			public string categoryTitle { get; set; }
			public string title { get; set; }
			public string lat { get; set; }
			public string lng { get; set; }
			public string image { get; set; }
			public string description { get; set; }
			public string url { get; set; }

			public string GetTitle()
			{
				if (string.IsNullOrEmpty(Title))
					return title;
				return Title;
			}

			public double GetLat()
			{
				// A Lat of exactly 0 is treated as absent, so the string lat is parsed instead;
				// GetLon applies the same rule to Lon.
				if (Lat == 0)
					return Units.StringToDouble(lat);
				return Lat;
			}

			public double GetLon()
			{
				if (Lon == 0)
					return Units.StringToDouble(lng);
				return Lon;
			}
		}

		/// <summary>
		/// Root of the hotel reply; status is compared with "success" before addresses is read.
		/// </summary>
		public class HotelsRootobject
		{
			public string status { get; set; }
			public double time { get; set; }
			public Address[] addresses { get; set; }
		}

		/// <summary>
		/// One hotel; every field is a string, including uid and the coordinates, which ParseHotels
		/// converts.
		/// </summary>
		public class Address
		{
			public string uid { get; set; }
			public string pid { get; set; }
			public string title { get; set; }
			public string akey { get; set; }
			public string email { get; set; }
			public string phone { get; set; }
			public string fax { get; set; }
			public string mobile { get; set; }
			public string www { get; set; }
			public string address { get; set; }
			public string company { get; set; }
			public string city { get; set; }
			public string zip { get; set; }
			public string image { get; set; }
			public string gender { get; set; }
			public string first_name { get; set; }
			public string last_name { get; set; }
			public string lng { get; set; }
			public string lat { get; set; }
			public string description { get; set; }
			public string equipment { get; set; }
			public string prices { get; set; }
			public string offers { get; set; }
			public string region { get; set; }
			public string country { get; set; }
			public string rating { get; set; }
			public string tstamp { get; set; }
			public string crdate { get; set; }
			public string cruser_id { get; set; }
			public string deleted { get; set; }
			public string hidden { get; set; }
			public string starttime { get; set; }
			public string endtime { get; set; }
			public string t3ver_oid { get; set; }
			public string t3ver_id { get; set; }
			public string t3ver_wsid { get; set; }
			public string t3ver_label { get; set; }
			public string t3ver_state { get; set; }
			public string t3ver_stage { get; set; }
			public string t3ver_count { get; set; }

			public string t3ver_tstamp { get; set; }
			public string t3ver_move_id { get; set; }
			public string sys_language_uid { get; set; }
			public string l10n_parent { get; set; }
			public string l10n_diffsource { get; set; }
			public string header_class { get; set; }
			public string booking_link { get; set; }
			public string addtext { get; set; }
			public string phone2 { get; set; }
			public string www2 { get; set; }
			public string facebook { get; set; }
			public string youtube { get; set; }
			public string targetUrl { get; set; }
		}
		#region Json Structures
		/// <summary>
		/// One tour of the tours reply; ParseTours reads title, subtitle, short_description,
		/// duration, kilometer, center_lat, center_lon, images, mainimage, highlights and tourLink.
		/// </summary>
		public class TourClass
		{
			public int id { get; set; }
			public string title { get; set; }
			public string subtitle { get; set; }
			public string short_description { get; set; }
			public string duration { get; set; }
			public int kilometer { get; set; }
			public string length { get; set; }
			public object link { get; set; }
			public string kml_file { get; set; }
			public string itn_file { get; set; }
			public object pdf_file { get; set; }
			public float center_lat { get; set; }
			public float center_lon { get; set; }
			public bool? buyable { get; set; }
			public string preview_image { get; set; }
			public string images { get; set; }
			public string highlights { get; set; }
			public int magazine_id { get; set; }
			public int year { get; set; }
			public int issue { get; set; }
			public object north { get; set; }
			public object south { get; set; }
			public object east { get; set; }
			public object west { get; set; }
			public int views { get; set; }
			public string article_id { get; set; }
			public int? package_id { get; set; }
			public int category_id { get; set; }
			public bool show_tour { get; set; }
			public DateTime modified { get; set; }
			public string package_title { get; set; }
			public string package_id_shop { get; set; }
			public string product_ids { get; set; }
			public string mainimage { get; set; }
			public string tourLink { get; set; }
			public Package package { get; set; }
		}

		/// <summary>
		/// Package object that a tour may carry in its package field.
		/// </summary>
		public class Package
		{
			public int Id { get; set; }
			public string Title { get; set; }
			public int PackageIdShop { get; set; }
			public string ProductIds { get; set; }
			public object[] Tours { get; set; }
		}

		#endregion

		#endregion
	}
}
