/*
 * Compiles tiny OSM data, once as XML and once as PBF with a land-polygon shapefile, into a vector
 * map database and opens it to check which ways, points, styles, themes and land lines it holds.
 * Each test instance writes its tag mapping, render theme and inputs into its own temporary
 * directory, which Dispose removes while ignoring failures. NewProject ties these files together;
 * Compile takes a progress callback and two directories, here both the test directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CyterixCompiler;
using LanraVia;
using LanraVia.Cyterix;
using OsmSharp.Streams;
using SQLite;
using Xunit;

namespace Tests.CyterixCompiler
{
    public class ProjectCompileTests : IDisposable
    {
        /// <summary>
        /// Maps cafes to points and primary highways and the shp=land-polygons key to lines;
        /// building is not mapped.
        /// </summary>
        const string TagMapping = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<tag-mapping default-zoom-appear=""16"" xmlns=""http://mapsforge.org/tag-mapping"">
  <pois>
    <osm-tag key=""amenity"" value=""cafe"" zoom-appear=""15"" />
  </pois>
  <ways>
    <osm-tag key=""highway"" value=""primary"" zoom-appear=""8"" />
    <osm-tag key=""shp"" value=""land-polygons"" zoom-appear=""1"" />
  </ways>
</tag-mapping>";

        /// <summary>
        /// Node 4 is the tagged cafe; way 10 runs through nodes 1 to 3, way 11 is a building
        /// between nodes 1 and 3. The nodes span latitudes 49.0 to 49.02 and longitudes 8.0 to
        /// 8.01.
        /// </summary>
        const string Osm = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<osm version=""0.6"" generator=""test"">
  <node id=""1"" lat=""49.0"" lon=""8.0"" version=""1"" timestamp=""2020-01-01T00:00:00Z"" changeset=""1"" uid=""1"" user=""t"" visible=""true"" />
  <node id=""2"" lat=""49.01"" lon=""8.01"" version=""1"" timestamp=""2020-01-01T00:00:00Z"" changeset=""1"" uid=""1"" user=""t"" visible=""true"" />
  <node id=""3"" lat=""49.02"" lon=""8.0"" version=""1"" timestamp=""2020-01-01T00:00:00Z"" changeset=""1"" uid=""1"" user=""t"" visible=""true"" />
  <node id=""4"" lat=""49.005"" lon=""8.005"" version=""1"" timestamp=""2020-01-01T00:00:00Z"" changeset=""1"" uid=""1"" user=""t"" visible=""true"">
    <tag k=""amenity"" v=""cafe"" />
    <tag k=""name"" v=""Cafe Rosa"" />
  </node>
  <way id=""10"" version=""1"" timestamp=""2020-01-01T00:00:00Z"" changeset=""1"" uid=""1"" user=""t"" visible=""true"">
    <nd ref=""1"" /><nd ref=""2"" /><nd ref=""3"" />
    <tag k=""highway"" v=""primary"" />
    <tag k=""name"" v=""Main Street"" />
  </way>
  <way id=""11"" version=""1"" timestamp=""2020-01-01T00:00:00Z"" changeset=""1"" uid=""1"" user=""t"" visible=""true"">
    <nd ref=""1"" /><nd ref=""3"" />
    <tag k=""building"" v=""yes"" />
  </way>
</osm>";

        /// <summary>
        /// Written as theme.xml, this theme is later listed by the map under the name theme.
        /// </summary>
        const string Theme = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<rendertheme xmlns=""http://mapsforge.org/renderTheme"" version=""1"" map-background=""#f8f8f8"">
  <rule e=""way"" k=""highway"" v=""primary"" zoom-min=""5"">
    <line stroke=""#ff0000"" stroke-width=""1.5"" />
  </rule>
</rendertheme>";

        readonly string _dir = Path.Combine(Path.GetTempPath(), "cyterix-test-" + Guid.NewGuid().ToString("N"));

        public ProjectCompileTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (Exception) { }
        }

        string Write(string name, string text)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// The OSM data as a .pbf file, written by OsmSharp.
        /// </summary>
        string WritePbf(string name, string osmxml)
        {
            var path = Path.Combine(_dir, name);
            using (var file = File.Create(path))
            {
                // RegisterSource then Pull copies the whole XML stream into the PBF target; Close
                // flushes it before the file is closed.
                var target = new PBFOsmStreamTarget(file);
                target.RegisterSource(new XmlOsmStreamSource(new MemoryStream(Encoding.UTF8.GetBytes(osmxml))));
                target.Pull();
                target.Close();
            }
            return path;
        }

        Project NewProject(params string[] files)
        {
            return new Project
            {
                Name = "tiny",
                Info = "test",
                Files = files,
                Tagmapping = Write("openstreetmap.xml", TagMapping),
                Renderthemes = new List<string> { Write("theme.xml", Theme) },
                LabelLanguages = new List<string> { "name" },
                CompileCyterix = true
            };
        }

        /// <summary>
        /// Answers true to every report.
        /// </summary>
        static bool Progress(string message, eReportStatus status, int percent = 0) => true;

        [Fact]
        public async Task OsmFileBecomesAVectorMapOfMappedWaysAndPois()
        {
            var project = NewProject(Write("tiny.osm", Osm));

            Assert.True(await project.Compile(Progress, _dir, _dir));

            using (var map = new VectorMap(new SQLiteConnectionEx(project.DbFile)))
            {
                map.OpenForRead();
                var street = map.GetLinesByLabel("Main Street").Single();
                // The line keeps the OSM way id and all three of its nodes.
                Assert.Equal(10, street.Id);
                Assert.Equal(3, street.LatLons.Count);
                Assert.Equal("highway=primary", map.GetStyle(street.StyleId).Tags);

                var cafe = map.GetPoisByLabel("Cafe Rosa").Single();
                // The POI's float latitude is compared to four decimals.
                Assert.Equal(49.005f, cafe.Lat, 4);
                Assert.Equal("amenity=cafe", map.GetStyle(cafe.StyleId).Tags);

                // The building has no mapping: its line served only while building and is gone.
                Assert.Empty(map.GetLinesByIds(new List<long> { 11 }));
                Assert.Contains("theme", map.GetAllRenderThemeNames());
            }
        }

        [Fact]
        public async Task PbfWithLandPolygonsGivesLandClippedToTheMapBounds()
        {
            var shp = Path.Combine(_dir, "land_polygons.shp");
            // One square from 7.9/48.9 to 8.1/49.1, larger than the OSM data's bounds.
            ShapeFile.WritePolygon(shp, new[] { (7.9, 48.9), (7.9, 49.1), (8.1, 49.1), (8.1, 48.9), (7.9, 48.9) });
            // The shapefile is passed as a second input file beside the PBF.
            var project = NewProject(WritePbf("tiny.pbf", Osm), shp);

            Assert.True(await project.Compile(Progress, _dir, _dir));

            using (var map = new VectorMap(new SQLiteConnectionEx(project.DbFile)))
            {
                map.OpenForRead();
                // Exactly one style carries the land-polygon tag from the mapping.
                var style = map.GetAllStyles().Single(s => s.Tags == "shp=land-polygons");
                var land = map.GetLinesInArea(50, 48, 9, 7, 32, false).Where(l => l.StyleId == style.Id).ToList();
                Assert.NotEmpty(land);
                // Every land point lies inside the OSM data's bounds, give or take 0.0001 degrees,
                // so the larger 7.9 to 8.1 square was cut down to them.
                foreach (var point in land.SelectMany(l => l.LatLons))
                {
                    Assert.InRange(point.Lat, 48.9999f, 49.0201f);
                    Assert.InRange(point.Lon, 7.9999f, 8.0101f);
                }
            }
        }
    }
}
