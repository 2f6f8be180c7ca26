/*
 * Finds places near a search centre through the public Wikidata SPARQL endpoint and turns the JSON
 * answer into map marks. Search validates the job, fills a fixed SPARQL template with a bounding
 * box, a language list and an optional name filter, and downloads the result. ParseData collapses
 * rows of the same place to one, preferring a row whose Wikipedia article is in a supported
 * culture. ParseLocation reads each WKT point into a Coordinate. Search writes the final URL and
 * result cap back into the SearchJob it is given.
 */
using Lang = LanraVia.Localization.AppResources;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using System;
using System.Collections.Generic;

using System.Threading.Tasks;
using System.Linq;

namespace LanraVia.Portal
{
    public class Wikidata : IOnlinePortal
    {
        /// <summary>
        /// Holds the same key as the single entry returned by Categories, so the two must be
        /// changed together.
        /// </summary>
        public static List<string> DefaultCategories = new List<string>()
        {
            "wikidatalocations"
        };

        public string Description
        {
            get
            {
                return "Wikibase Online Datenbank";
            }
        }

        public List<Category> Categories
        {
            get
            {
                // A new list is built on every read, so callers never share or alter a cached
                // instance.
                return new List<Category>()
                {
                    new Category(){ Key="wikidatalocations", Label="Wikidata locations", Icon = "wikidata" },
                };
            }
        }

        public List<Category> Categories2
        {
            get
            {
                return null;
            }
        }
        public string Label2
        {
            get
            {
                return "";
            }
        }

        async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
        {
            // The braces are SPARQL syntax, which is why the numbered slots are filled with
            // string.Replace below; string.Format would throw on the unmatched literal braces. The
            // box corners are WKT points in longitude-then-latitude order, and slot {5} receives
            // the optional label filter.
            string query1 = "SELECT DISTINCT ?place ?placeLabel ?placeDescription ?location ?article WHERE\r\n"
                            + "{\r\n"
                            + "  SERVICE wikibase:box\r\n"
                            + "  {\r\n"
                            + "     ?place wdt:P625 ?location.\r\n"
                            + "     bd:serviceParam wikibase:cornerWest 'Point({0} {1})'^^geo:wktLiteral.\r\n"
                            + "     bd:serviceParam wikibase:cornerEast 'Point({2} {3})'^^ geo:wktLiteral.\r\n"
                            + "  }\r\n"
                            + "  SERVICE wikibase:label\r\n"
                            + "  { \r\n"
                            + "      bd:serviceParam wikibase:language '[AUTO_LANGUAGE],en,fr,es,{4}'. \r\n"
                            + "      ?place schema:description ?placeDescription ; rdfs:label ?placeLabel. \r\n"
                            + "  }\r\n"
                            + "  ?place(wdt:P31/wdt:P279*) wd:Q618123.\r\n"
                            + "  ?article schema:about ?place.\r\n"
                            + "  FILTER REGEX(STR(?article), '.wikipedia.org/wiki/').\r\n"
                            + "  {5}\r\n"
                            + "}";

            // A zero radius or an invalid centre leaves no area to search, so no request is sent.
            if (thissearch.Radius_meter==0 || Coordinate.IsCoordinateOk(thissearch.Center)==false)
            {
                return new SearchResults()
                {
                    ErrorMessage = Lang.SarchErrorNoArea
                };
            }

            // Exactly 100000 meters still passes; only larger radii are refused.
            if (thissearch.Radius_meter > 100000)
            {
                return new SearchResults
                {
                    ErrorMessage = "Area is limited to less then 100km"
                };
            }
            
            LocationArea la = new LocationArea(thissearch.Center, thissearch.Radius_meter);

            // West and south form the first corner and east and north the second, each formatted
            // with five decimals in US style so the decimal point is never a comma.
            query1 = query1.Replace("{0}", Units.FormatDouble5US(la.West));
            query1 = query1.Replace("{1}", Units.FormatDouble5US(la.South));

            query1 = query1.Replace("{2}", Units.FormatDouble5US(la.East));
            query1 = query1.Replace("{3}", Units.FormatDouble5US(la.North));

            // The UI language is appended after the fixed fallbacks in the label service's
            // language list.
            query1 = query1.Replace("{4}", AppResources.ResourceLanguage);

            if (string.IsNullOrEmpty(thissearch.Phrase) == false)
            {
                // Backslashes are doubled before quotes are escaped; in the reverse order the
                // backslash added for a quote would itself be doubled. For example, O'Neil becomes
                // o\'neil. The phrase is lowercased because the filter compares against
                // lcase(?placeLabel), which makes the match case-insensitive.
                string phrase = thissearch.Phrase.ToLower().Replace("\\", "\\\\").Replace("'", "\\'");
                query1 = query1.Replace("{5}", string.Format("FILTER CONTAINS(lcase(?placeLabel), '{0}').", phrase));
            }
            else
            {
                // The slot must still be cleared so the literal text {5} does not reach the query.
                query1 = query1.Replace("{5}", "");
            }
            
            // Any cap set by the caller is overwritten, and the caller's job object sees the new
            // value.
            thissearch.MaxResults = 1000;
            query1 += " LIMIT " + thissearch.MaxResults.ToString();

            string url1 = "https://query.wikidata.org/sparql?format=json&query=" + Uri.EscapeDataString(query1);

            // The query is escaped as one parameter value, so its spaces, line breaks, quotes,
            // '&', '#' and '+' all become percent codes.
            thissearch.Url = url1;
            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);

            SearchResults r;
            if (result.IsOk == false)
            {
                // A server-side timeout is recognised only by the text TimeoutException in the
                // response body; any other failure passes the download's own message through.
                r = new SearchResults()
                {
                    ErrorMessage = result.ResultAsString.Contains("TimeoutException")
                        ? "Timeout, please simplify query to get less results"
                        : result.ErrorMessage
                };
            }
            else
            {
                //parse the result
                r = ParseData(result.ResultAsString, thissearch.Phrase);
            }
            // The caller's tag is copied onto both error and success results so the response can
            // be matched to its job.
            r.Tag = thissearch.Tag;
            return r;
        }

        //a sample result:
        // https://query.wikidata.org/embed.html#SELECT%20DISTINCT%20%3Fplace%20%3FplaceLabel%20%3FplaceDescription%20%3Flocation%20%3Farticle%20WHERE%0A%7B%0A%20%20SERVICE%20wikibase%3Aaround%0A%20%20%7B%0A%20%20%20%20%20%3Fplace%20wdt%3AP625%20%3Flocation.%0A%20%20%20%20%20bd%3AserviceParam%20wikibase%3Acenter%20%22Point(6.58120749027195%2049.4611939412358)%22%5E%5Egeo%3AwktLiteral.%0A%20%20%20%20%20bd%3AserviceParam%20wikibase%3Aradius%20%221.73%22.%0A%20%20%20%20%20%7D%0A%20%20SERVICE%20wikibase%3Alabel%20%7B%20bd%3AserviceParam%20wikibase%3Alanguage%20%22%5BAUTO_LANGUAGE%5D%2Cen%2Cde%22.%20%20%3Fplace%20schema%3Adescription%20%3FplaceDescription%20%3B%20rdfs%3Alabel%20%3FplaceLabel.%20%7D%0A%20%20%3Fplace(wdt%3AP31%2Fwdt%3AP279*)%20wd%3AQ618123.%0A%20FILTER%20REGEX(STR(%3Farticle)%2C%20%22.wikipedia.org%2Fwiki%2F%22).%0A   %20FILTER%20CONTAINS(%3FplaceLabel%2C%20%22sch%C3%A4re%22).%0A%7D%0ALIMIT%2030&requestLen=1996
        //{
        //  "head": {
        //    "vars": [
        //      "place",
        //      "placeLabel",
        //      "placeDescription",
        //      "location",
        //      "article"
        //    ]
        //  },
        //  "results": {
        //    "bindings": [
        //      {
        //        "place": {
        //          "type": "uri",
        //          "value": "http://www.wikidata.org/entity/Q6436186"
        //        },
        //        "placeDescription": {
        //          "xml:lang": "en",
        //          "type": "literal",
        //          "value": "church building in Saarland, Germany"
        //        },
        //        "location": {
        //          "datatype": "http://www.opengis.net/ont/geosparql#wktLiteral",
        //          "type": "literal",
        //          "value": "Point(6.584444444 49.455)"
        //        },
        //        "article": {
        //          "type": "uri",
        //          "value": "https://de.wikipedia.org/wiki/Kirche_Alt-Saarbr%C3%BCcken"
        //        },
        //        "placeLabel": {
        //          "xml:lang": "de",
        //          "type": "literal",
        //          "value": "Kirche Alt-Saarbrücken"
        //        }
        //      }
        //    ]
        //  }
        //}

        SearchResults ParseData(string json, string filter)
        {
            // Marks starts as an empty list so a caller gets a usable list even when parsing fails
            // part way.
            var result = new SearchResults();
            result.Marks = new List<IMarkEx>();

            try
            {
                //deserialize
                var lstResult = Newtonsoft.Json.JsonConvert.DeserializeObject<Rootobject>(json,
                    new Newtonsoft.Json.JsonSerializerSettings
                    {
                        TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None,
                        NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                    })
                    .results.bindings;

                //multiple results with the same 'pace'??
                var uniqueplaces = lstResult.Select(b => b.place.value).Distinct().ToList();
                // The endpoint returns one row per place and article, so a place with several
                // Wikipedia articles appears several times; each distinct entity URI becomes
                // exactly one mark.
                foreach (var qurl in uniqueplaces)
                {

                    Binding Content = null;
                    string found_lang = null;

                    //try the local language first
                    foreach (var l in LocalizedStrings.AllSupportedCultures)
                    {
                        Content = lstResult.FirstOrDefault(b => b.place.value == qurl && b.article.value.Contains("/" + l + "."));
                        if (Content!=null)
                        {
                            found_lang = l;
                            break;
                        }
                    }

                    //still no match? get the first one
                    if (Content==null)
                    {
                        // This cannot return null, because qurl was taken from these same rows.
                        Content = lstResult.FirstOrDefault(b => b.place.value == qurl);
                    }


                    // When no culture matched, found_lang is null and Source ends in just
                    // "@wikidata/".
                    PoiMark ni = new PoiMark
                    {
                        Coordinate = ParseLocation(Content.location.value),
                        Name = Content.placeLabel.value,
                        Symbol = "wikidata",
                        Source = "@wikidata/" + found_lang,
                        Info = string.IsNullOrEmpty(Content.placeDescription?.value) ? "" : Content.placeDescription.value
                    };


                    // The null-conditional guards against a row whose article binding is missing.
                    string purl = Content.article?.value;

                    var LINKS = new List<string>();

                    if (string.IsNullOrEmpty(purl) == false)
                    {
                        LINKS.Add(HelperX.HtmlLink(purl, "Wikipedia", false));
                    }

                    // The Wikidata entity URI itself serves as the link target.
                    LINKS.Add(HelperX.HtmlLink(qurl, "Wkidata", false));


                    if (LINKS.Count > 0)
                    {
                        string links = string.Join("<p>", LINKS.ToArray());
                        string html = "<html>{0}<p>{1}</html>";
                        // The description is HTML-encoded before its line breaks become <br>, so
                        // the inserted tags are not escaped; the links, already HTML, are added
                        // unencoded after a <p>.
                        ni.Info = string.Format(html, System.Net.WebUtility.HtmlEncode(ni.Info).Replace("\n", "<br>"), links);
                    }

                    var wp = new WaypointEx(ni, null);



                    result.Marks.Add(wp);

                }

            }
            catch (Exception ex)
            {
                // Any failure, such as malformed JSON or a missing field, ends the loop; marks
                // added before it stay in the result alongside the message.
                result.ErrorMessage = HelperX.CreateExeptionMessage(ex);
            }
            return result;
        }

        #region JSON Classes
        /// <summary>
        /// These classes mirror the SPARQL JSON result shape and are bound by property name, so
        /// renaming a property breaks deserialization of that field.
        /// </summary>
        public class Rootobject
        {
            public Head head { get; set; }
            public Results results { get; set; }
        }
        public class Head
        {
            public string[] vars { get; set; }
        }

        public class Results
        {
            public Binding[] bindings { get; set; }
        }

        /// <summary>
        /// One row of the result; with null values ignored, an unbound variable leaves its property
        /// null.
        /// </summary>
        public class Binding
        {
            public Place place { get; set; }
            public Location location { get; set; }
            public Article article { get; set; }
            public Placelabel placeLabel { get; set; }
            public Placedescription placeDescription { get; set; } 
           
        }

        public class Place
        {
            public string type { get; set; }
            public string value { get; set; }
        }

        public class Article
        {
            public string type { get; set; }
            public string value { get; set; }
        }

        public class Location
        {
            public string datatype { get; set; }
            public string type { get; set; }
            public string value { get; set; }
        }

        public class Placelabel
        {
            public string xmllang { get; set; }
            public string type { get; set; }
            public string value { get; set; }
        }

        public class Placedescription
        {
            public string xmllang { get; set; }
            public string type { get; set; }
            public string value { get; set; }
        }
        #endregion

        Coordinate ParseLocation(string location)
        {
            Coordinate c = new Coordinate();
            //Point(6.584444444 49.455)
            string[] w = location.Replace("Point(", "").Replace(")", "").Split(' ');
            // Any other shape leaves the Coordinate at its defaults instead of throwing.
            if ( w.Length == 2)
            {
                c.Longitude = Units.StringToDouble(w[0]);
                c.Latitude = Units.StringToDouble(w[1]);

            }
            return c;
        }
    }
}
