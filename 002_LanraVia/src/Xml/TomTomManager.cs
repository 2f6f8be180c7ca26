using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using LanraVia.Db;

namespace LanraVia.Xml
{
    /// <summary>
    /// TomTom itineraries (.itn): one line per route point, "lon|lat|name|flag|", the coordinates
    /// in 1/100000 degrees, flag 4 at the start, 2 at the destination and 0 between.
    /// </summary>
    public class TomTomManager
    {
        const double Factor = 100000.0;
        const int FlagWaypoint = 0;
        const int FlagDestination = 2;
        const int FlagStart = 4;

        private List<IMarkEx> _marks = new List<IMarkEx>();

        public List<IMarkEx> Marks => _marks;

        /// <summary>
        /// Writes the points of the route to the stream, which is left open for the caller.
        /// </summary>
        public void ExportItn(Stream resultstream, IMarkEx route)
        {
            var rwps = (route as RouteEx).RWPs;
            var writer = new StreamWriter(resultstream, Encoding.UTF8);
            for (int i = 0; i < rwps.Count; i++)
            {
                var rwp = rwps[i];
                int flag = i == 0 ? FlagStart : i == rwps.Count - 1 ? FlagDestination : FlagWaypoint;
                // The separator cannot stand in a name.
                var name = (rwp.Name ?? string.Empty).Replace("|", " ");
                writer.Write(string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}|\r\n",
                    (int)Math.Round(rwp.Lon * Factor), (int)Math.Round(rwp.Lat * Factor), name, flag));
            }
            writer.Flush();
        }

        /// <summary>
        /// Reads the itinerary as one route named after the file; lines that are not points are
        /// skipped.
        /// </summary>
        public async Task ReadItn(Stream filestream, string file)
        {
            _marks = new List<IMarkEx>();
            var r = new Route() { Name = Path.GetFileNameWithoutExtension(file), Info = "", Profile = LanraVia.Navi.Profiles.Profile.CreateOffroadProfile };
            var rex = new RouteEx(r, null);
            using (var reader = new StreamReader(filestream, Encoding.UTF8))
            {
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    var parts = line.Split('|');
                    if (parts.Length < 3
                        || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int lon)
                        || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int lat))
                        continue;
                    var rwp = new RouteWaypoint() { Lat = lat / Factor, Lon = lon / Factor, Name = parts[2] };
                    rex.AddRouteWp(rwp, false);
                }
            }
            await rex.ApplyAndCalcOffroadProfile();
            _marks.Add(rex);
        }
    }
}
