/*
 * Builds the JSON body for a GraphHopper routing request that carries a custom model. The nested
 * classes mirror the shape of the request, and JsonProperty maps the keys that aren't valid C#
 * names. GetJson handles only profiles with the unpaved option: it copies the waypoints into a
 * longitude/latitude matrix, fills a Rootobject with a fixed car profile and priority rules, and
 * serialises it. Every other profile gets an empty string.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace LanraVia.Navi;

public class GraphhopperCustom
{
    public class Rootobject
    {
        /// <summary>
        /// Each row holds one waypoint, with longitude in column 0 and latitude in column 1.
        /// Json.NET writes a rectangular array as nested arrays, such as [[lon,lat],[lon,lat]].
        /// </summary>
        public double[,] points { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public string profile { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// The dotted key can't be a C# identifier, so the property is renamed in JSON. GetJson
        /// always sets it to true.
        /// </summary>
        [JsonProperty("ch.disable")]
        public bool chdisable { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public string[] point_hints { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public string[] snap_preventions { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// This defaults to a one-element array, so a request that never sets it still asks for
        /// per-path surface details.
        /// </summary>
        public string[] details { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; } = [
            "surface"
        ];

        public string locale { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// These are nullable, so an unset value stays null, while an explicit false, as GetJson
        /// sets for points_encoded, differs from the default and can still be written.
        /// </summary>
        public bool? elevation { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public bool? points_encoded { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public Custom_Model custom_model { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
    }

    public class Custom_Model
    {
        public Speed[] speed { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public Priority[] priority { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public int distance_influence { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
    }

    public class Priority
    {
        /// <summary>
        /// "if" is a C# keyword, so the property is named _if and mapped back to "if" in JSON.
        /// </summary>
        [JsonProperty("if")]
        public string _if { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public string else_if { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public float multiply_by { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public int limit_to { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
    }

    public class Speed
    {
        [JsonProperty("if")]
        public string _if { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public float multiply_by { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public int limit_to { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetJson(List<Db.RouteWaypoint> rwps, Profiles.Profile profile)
    {
        // Only the unpaved preference produces a request body, so callers must treat string.Empty
        // as "no custom request".
        if (profile.HasOption(Profiles.MoreOptionFlags.OptionPrefereUnpaved))
        {
            double[,] lst = new double[rwps.Count, 2];
            // Longitude is stored before latitude. For example, a waypoint at Lat 48.1, Lon 11.5
            // becomes the row [11.5, 48.1].
            for (int x = 0; x < rwps.Count; x++)
            {
                lst[x, 0] = rwps[x].Lon;
                lst[x, 1] = rwps[x].Lat;
            }

            // GraphHopper custom-model priority factors below 1 lower an edge's priority. Gravel
            // keeps 1.0, motorways and trunks drop to a tenth, primary roads to 0.2 and secondary
            // roads to 0.3, so the route leans away from main roads.
            Rootobject ro = new Rootobject()
            {
                points = lst,
                points_encoded = false,
                elevation = true,
                profile = "car",
                chdisable = true,
                custom_model = new Custom_Model()
                {
                    priority = new Priority[] {
                new Priority() { _if = "surface == GRAVEL", multiply_by = 1.0f },
                new Priority() { _if = "road_class == MOTORWAY || road_class == TRUNK", multiply_by = 0.1f},
                new Priority() { _if = "road_class == PRIMARY", multiply_by = 0.2f },
                new Priority() { _if = "road_class == SECONDARY", multiply_by = 0.3f },
                }
                }
            };

            // DefaultValueHandling.Ignore is passed on. Under that Json.NET setting, members at
            // their type default, such as the unset else_if and limit_to 0 and distance_influence
            // 0, would be left out of the body.
            return HelperX.SerialiseJsonString<Rootobject>(ro, false, Formatting.Indented, DefaultValueHandling.Ignore);
        }

        return string.Empty;
    }
}
