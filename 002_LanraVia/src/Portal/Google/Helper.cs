/*
 * Converts a Google Places JSON search response into a SearchResults holding one waypoint mark per
 * result, or into an error message. ParseResult deserialises the text into the nested classes
 * below and builds each waypoint's info text, name, position, symbol and source tag. It hands
 * naming to GetName, which falls back through several fields and finally to the search phrase.
 * Failures at any stage end up in ErrorMessage rather than propagating.
 */
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Geo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LanraVia.Portal.Google
{
    class Helper
    {
        [MethodImpl(MethodImplOptions.NoInlining)] internal static SearchResults ParseResult(string json, SearchJob thissearch)
        {
            // Marks starts as an empty list, so a null parse, a zero-result status, an error
            // status or an exception still returns a usable, empty collection.
            SearchResults res = new SearchResults();
            res.Marks = new List<IMarkEx>();

            try
            {
                Rootobject J = HelperX.DeserialiseJsonString<Rootobject>(json, false);

                if (J != null)
                {
                    if (J.status == "OK")
                    {
                        // A missing results array, or a result without geometry, throws here or
                        // below. The catch then keeps any marks already added and sets the error
                        // message.
                        foreach (Result rt in J.results)
                        {
                            string info = "";
                            HelperX.AddLine(ref info, rt.formatted_address);
                            HelperX.AddLine(ref info, rt.vicinity);
                            HelperX.AddLine(ref info, rt.rating > 0 ? "Rating " + Convert.ToString(rt.rating) : "");
                            HelperX.AddLine(ref info, rt.types != null ? String.Join(", ", rt.types) : "");
                            HelperX.AddLine(ref info, rt.permanently_closed ? "permanently_closed" : "");
                            HelperX.AddLine(ref info, rt.icon);

                            // Source holds the rating times ten as two digits. For example, rating
                            // 4.3 gives "@google/43" and an unrated place gives "@google/00".
                            Waypoint wpt = new Waypoint
                            {
                                Name = GetName(rt, thissearch.Phrase),
                                Lat = rt.geometry.location.lat,
                                Lon = rt.geometry.location.lng,
                                Symbol = String.IsNullOrEmpty(rt.icon) ? "google" : rt.icon,
                                Source = "@google/" + (rt.rating * 10).ToString("00"),
                                Info = info,
                            };
                            // Names containing this fixed substring get an embedded PNG from the
                            // resources, stored as Base64 in Symbol in place of the icon URL.
                            if (Extensions.ContainsCaseInvariant(wpt.Name, "McDonald"))
                            {
                                var data = HelperX.ReadImageFromResource("QvX.Icons.Pois.Misc.mcd64.png", null);
                                wpt.Symbol = Extensions.ArrayToBase64String(data);
                                wpt.Flagstyle = 3; // with image
                            }
                            // The coordinate is read, given the address, then assigned back, so
                            // the change reaches the waypoint even if the property hands out a
                            // copy.
                            var coo = wpt.Coordinate;
                            coo.More.Address = new Address { Default = rt.formatted_address };
                            wpt.Coordinate = coo;
                            res.Marks.Add(new WaypointEx(wpt, null));
                        }
                    }
                    else if (J.status == "ZERO_RESULTS")
                    {
                        res.ErrorMessage = ""; // gives error-dialog otherwise
                    }
                    else
                    {
                        // Any other status is reported together with the error_message text from
                        // the response.
                        res.ErrorMessage = "Error: Google geocode returns: " + J.status + ", " + J.error_message;
                    }
                }
            }
            catch (Exception ex)
            {
                res.ErrorMessage = HelperX.CreateExeptionMessage(ex, true, null);
            }
            return res;
        }

        /// <summary>
        /// Picks a display name in this order: the place name, then route and locality joined with
        /// ", ", then formatted_address, then vicinity, and finally the search phrase.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static string GetName(Result rt, string phrase)
        {
            if (!String.IsNullOrEmpty(rt.name))
                return rt.name;

            // A component whose types array is null makes Contains throw, which ParseResult's
            // catch turns into an error message.
            var route = rt.address_components?.FirstOrDefault(c => c.types.Contains("route"));
            var locality = rt.address_components?.FirstOrDefault(c => c.types.Contains("locality")); // Stadt

            // Either component alone is enough here, and the missing one is passed on as null.
            if (route != null || locality != null)
            {
                string name = "";
                HelperX.AddToString(ref name, ", ", route?.long_name);
                HelperX.AddToString(ref name, ", ", locality?.long_name);
                return name;
            }

            if (!String.IsNullOrEmpty(rt.formatted_address))
                return rt.formatted_address;

            if (!String.IsNullOrEmpty(rt.vicinity))
                return rt.vicinity;

            return phrase;
        }

        // from http://json2csharp.com ------------------------ https://developers.google.com/places/web-service/search#PlaceSearchResults

        public class Rootobject
        {
            /// <summary>
            /// Property names match the JSON keys of the response, so renaming them breaks
            /// deserialisation.
            /// </summary>
            public Result[] results { get; set; }
            public string status { get; set; }
            public string error_message { get; set; }
        }

        public class Result
        {
            public Address_Components[] address_components { get; set; }
            public string formatted_address { get; set; }
            public Geometry geometry { get; set; }
            public string name { get; set; }
            public string place_id { get; set; }
            public string icon { get; set; }
            public string vicinity { get; set; }
            public bool permanently_closed { get; set; }
            public float rating { get; set; } // "1.2"
            public int user_ratings_total { get; set; }
            public string[] types { get; set; }
        }

        public class Address_Components
        {
            public string long_name { get; set; }
            public string short_name { get; set; }
            public string[] types { get; set; }
        }

        public class Geometry
        {
            public Location location { get; set; }
            public string location_type { get; set; }
        }

        public class Location
        {
            public float lat { get; set; } // no double
            public float lng { get; set; } // no double
        }
    }
}
