/*
 * Brings the online-maps-and-POI database up to date by running numbered seeding steps in order
 * against the view model vm. The stored "version" value in Meta decides where to start. Each step
 * whose number is above it saves MapItem rows through vm.SaveMap, grouped under categories from
 * vm.GetOrCreateCategorieId, and then raises the running version. After the last step, the version
 * reached is written back once. Names collected along the way are returned so the caller can tell
 * the user what a database that already existed has gained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Localization;
using System.IO.Compression;
using static LanraVia.Db.EnumsConsts;
using System.Runtime.CompilerServices;
using LanraVia.Portal;
using System.Security.Cryptography;
using Formatting = Newtonsoft.Json.Formatting;

namespace LanraVia.Db
{
    /// <summary>
    /// Holds only the static content check; all the state it works on lives in the database behind
    /// vm.
    /// </summary>
    public class OnlineMapsPoisQv
    {
        /// <summary>
        /// Seeds or upgrades the map list when vm is the online-maps database. didntexistbefore
        /// tells whether the tables must be created first. addeditems receives a comma-separated
        /// summary of reportable new entries, or an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckCreateContent(ViewModel vm, bool didntexistbefore, out string addeditems)
        {
            // The out value must be assigned before the early return below, so it starts empty. It
            // stays empty for new databases and for runs that add nothing reportable.
            addeditems = string.Empty;
            // Only the database whose name equals the localized DbOnlineMapsPois resource is
            // handled. A null vm yields a null name through ?. and also returns here.
            if (vm?.Name != AppResources.DbOnlineMapsPois)
            {
                return;
            }

            // A freshly created database has no tables yet, so both are created before Meta is
            // read or any MapItem is saved.
            if (didntexistbefore)
            {
                vm.CreateTable<Meta>();
                vm.CreateTable<MapItem>();
            }

            // If the stored value is missing or not an integer, TryParse leaves neededversion at
            // 0, so every step below runs, as for a new database. Example: a stored "5" skips
            // steps 1 to 5 and starts with step 6.
            int.TryParse(Meta.GetValue(vm, "version"), out int neededversion);

            // needsave records whether any step ran, so the version is written only when it
            // changed. items gathers the display names that later form addeditems.
            bool needsave = false;
            var items = new List<string>();
            // version is reused as the number of each step. Steps must keep ascending numbers,
            // because each check compares against the value the previous step left in
            // neededversion.
            var version = 1;
            if (neededversion < version)
            {
                // Step 1 seeds the base catalog one category at a time. idcat is reassigned for
                // each group, so every SaveMap call uses the category fetched just before it. None
                // of these entries go into items.
                var idcat = vm.GetOrCreateCategorieId("Bing", eDatatypes.Map);
                // In the Url templates, {0}, {1} and {2} take zoom, x and y, as the z=, x= and y=
                // names in the Google entries show. Templates with {3} carry a Params list, such
                // as "0,1,2,3" here or "a,b,c" for the OSM host prefixes.
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 10, Name = "Bing " + AppResources.MapDisplayTraffic, Flags = (int)eMapFlags.ShowInBackgroundOnReboot, Url = @"http://t{3}.tiles.virtualearth.net/tiles/dp/content?p=tf&a={4}", Info = "(c) www.bing.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 0, Name = "Bing Hybrid", Url = @"http://ak.dynamic.t{3}.tiles.virtualearth.net/comp/ch/{4}?mkt={5}&it=A,G,L,LA&shading=hill&og=123&n=z", Info = "(c) www.bing.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 0, Name = "Bing Aerial", Url = @"http://ak.dynamic.t{3}.tiles.virtualearth.net/comp/ch/{4}?mkt={5}&it=A&shading=hill&og=123&n=z", Info = "(c) www.bing.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 0, Name = "Bing Roads", Url = @"http://ak.dynamic.t{3}.tiles.virtualearth.net/comp/ch/{4}?mkt={5}&it=G,L,LA&&og=123&n=z", Info = "(c) www.bing.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 0, Name = "Bing Roads Hillshading", Url = @"http://ak.dynamic.t{3}.tiles.virtualearth.net/comp/ch/{4}?mkt={5}&it=G,L,LA&shading=hill&og=123&n=z", Info = "(c) www.bing.com", Params = "0,1,2,3" });

                idcat = vm.GetOrCreateCategorieId("OSM", eDatatypes.Map);
                // Only the entry right after this one sets Visible = true; the others leave it at
                // the MapItem default.
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "OpenStreetMap 'Mapnik'", Url = @"http://{3}.tile.openstreetmap.org/{0}/{1}/{2}.png", Info = "(c) www.openstreetmap.org", Params = "a,b,c" });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "OpenStreetMap 'Deutscher Stil'", Url = @"http://{3}.tile.openstreetmap.de/tiles/osmde/{0}/{1}/{2}.png", Info = "(c) www.openstreetmap.org", Visible = true, Params = "a,b,c" });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "OpenTopoMap", Url = @"http://{3}.tile.opentopomap.org/{0}/{1}/{2}.png", Info = "(c) www.opentopomap.org", Params = "a,b,c" });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "OpenCycleMap Free", Url = @"http://{3}.tile.opencyclemap.org/cycle/{0}/{1}/{2}.png", Info = "(c) www.opencyclemap.org", Params = "a,b,c" });
                // This Url contains literal placeholder text, and the Info text tells the user to
                // replace it by hand on the Map tab before the map can work.
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "OpenCycleMap Payed", Url = @"https://tile.thunderforest.com/cycle/{0}/{1}/{2}.png?apikey=YOUR_KEY_HERE", Info = "Apply for you key here:  http://www.thunderforest.com/pricing/" + Environment.NewLine + "then enter the key in Url on the Map-tab replacing 'YOUR_KEY_HERE' " });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "OSM Humanitarian", Url = @"http://tile-{3}.openstreetmap.fr/hot/{0}/{1}/{2}.png", Info = "(c) www.opentopomap.org", Params = "a,b,c" });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "OSM Hike & Bike", Info = "(c) www.hikebikemap.de", Url = @"http://toolserver.org/tiles/hikebike/{0}/{1}/{2}.png" });
                // The Area values limit both Wanderreitkarte entries to 30–65 N and 10 W–20 E with
                // zoom 1–16. Step 10 later finds these two entries by name and widens the box.
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Wanderreitkarte Abo", Info = "<html>Um die sehr schöne und informative Wanderreitkarte zu nutzen, müssen Sie zuerst ein Abonemment abschliessen und die Ticket-Nr. in der Url eintragen.\nBitte besuchen Sie die Website von Wanderreitkarte für weitere Information zur Karte und zum Abo:\n\n" + HelperX.HtmlLink("http://www.wanderreitkarte.de") + "\n</html>", Url = @"http://abo.wanderreitkarte.de/{0}/{1}/{2}.png/ticket/MY_TICKET_NO", MinZoomLevel = 1, MaxZoomLevel = 16, AreaNorth = 65, AreaWest = -10, AreaSouth = 30, AreaEast = 20 });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Wanderreitkarte Free", Info = "<html>Dies ist die freie Wanderreitkarte mit Beschrankungen beim Download\nBitte besuchen Sie die Website von Wanderreitkarte für weitere Information zur Karte und zum Abo:\n\n" + HelperX.HtmlLink("http://www.wanderreitkarte.de") + "\n</html>", Url = @"http://topo.wanderreitkarte.de/topo/{0}/{1}/{2}.png", MinZoomLevel = 1, MaxZoomLevel = 16, AreaNorth = 65, AreaWest = -10, AreaSouth = 30, AreaEast = 20 });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "ÖPNV Karte", Info = "<html>(c) "+ HelperX.HtmlLink("http://öpnvkarte.de/")+"\n</html>", Url = @"http://tile.memomaps.de/tilegen/{0}/{1}/{2}.png" });
                // Layer 20 and a zoom range of 7–18 are stored as given; the same Layer value is
                // used for the Google overlays and the later single-entry steps.
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 20, Name = "OpenSeaMap Labels", Url = @"http://tiles.openseamap.org/seamark/{0}/{1}/{2}.png", Info = "(c) www.openseamap.org", MinZoomLevel = 7, MaxZoomLevel = 18 });

                idcat = vm.GetOrCreateCategorieId(AppResources.TextWeather, eDatatypes.Map);
                // The four weather overlays share Layer 10 and the ShowInBackgroundOnReboot flag,
                // like the Bing traffic entry.
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 10, Name = "OpenWeather, Clouds, Rain", Info = "(c) www.openweathermap.org", Flags = (int)eMapFlags.ShowInBackgroundOnReboot, Url = @"http://tile.openweathermap.org/map/precipitation/{0}/{1}/{2}.png" });
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 10, Name = "OpenWeather, Wind", Info = "(c) www.openweathermap.org", Flags = (int)eMapFlags.ShowInBackgroundOnReboot, Url = @"http://tile.openweathermap.org/map/wind/{0}/{1}/{2}.png" });
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 10, Name = "OpenWeather, Temp.", Info = "(c) www.openweathermap.org", Flags = (int)eMapFlags.ShowInBackgroundOnReboot, Url = @"http://tile.openweathermap.org/map/temp/{0}/{1}/{2}.png" });
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 10, Name = "OpenWeather, Snow", Info = "(c) www.openweathermap.org", Flags = (int)eMapFlags.ShowInBackgroundOnReboot, Url = @"http://tile.openweathermap.org/map/snow/{0}/{1}/{2}.png" });

                idcat = vm.GetOrCreateCategorieId("Google", eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Google Satellite", Url = @"http://mt{3}.google.com/vt/lyrs=s&z={0}&x={1}&y={2}", Info = "(c) www.google.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Google Street", Url = @"http://mt{3}.google.com/vt/lyrs=m&z={0}&x={1}&y={2}&hl={5}", Info = "(c) www.google.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 20, Name = "Google Water Overlay", Url = @"http://mt{3}.google.com/vt/lyrs=r&z={0}&x={1}&y={2}&hl={5}", Info = "(c) www.google.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Google Terrain Street", Url = @"http://mt{3}.google.com/vt/lyrs=p&z={0}&x={1}&y={2}&hl={5}", Info = "(c) www.google.com", Params = "0,1,2,3" });
                vm.SaveMap(new MapItem { IdCat = idcat, Layer = 20, Name = "Google Street Overlay", Url = @"http://mt{3}.google.com/vt/lyrs=h&z={0}&x={1}&y={2}&hl={5}", Info = "(c) www.google.com", Params = "0,1,2,3" });

                idcat = vm.GetOrCreateCategorieId("Misc", eDatatypes.Map);
                // This entry and the others whose paths read {0}/{2}/{1} put y before x, unlike
                // the {0}/{1}/{2} templates.
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "World Shaded Relief", Url = @"http://server.arcgisonline.com/ArcGIS/rest/services/World_Shaded_Relief/MapServer/tile/{0}/{2}/{1}.jpg", MinZoomLevel = 0, MaxZoomLevel = 12, Info = "(c) Esri, www.arcgisonline.com" });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Stamen Watercolor", Url = @"https://stamen-tiles.a.ssl.fastly.net/watercolor/{0}/{1}/{2}.png", Info = "(c) www.stamen.com" });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Stamen Toner", Url = @"https://stamen-tiles.a.ssl.fastly.net/toner/{0}/{1}/{2}.png", Info = "(c) www.stamen.com" });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Stamen Labels", Url = @"https://stamen-tiles.a.ssl.fastly.net/terrain-labels/{0}/{1}/{2}.png", Info = "(c) www.stamen.com" });

                idcat = vm.GetOrCreateCategorieId("Vector tiles", eDatatypes.Map);
                // The access-token text in this Url must be replaced by the user. The box spans
                // the full longitude range and ±85 latitude, with zoom 1–19.
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Mapbox streets v4 vectortiles Test", Url = @"https://a.tiles.mapbox.com/v4/mapbox.mapbox-streets-v7/{0}/{1}/{2}.mvt?access_token=YOUR_MAPBOX_ACCESS_TOKEN", AreaEast = 180, AreaWest = -180, AreaNorth = 85, AreaSouth = -85, MinZoomLevel = 1, MaxZoomLevel = 19 });
                
                idcat = vm.GetOrCreateCategorieId("North America", eDatatypes.Map);
                // All three North America entries share one box (23–70 N, 170–50 W) and a zoom
                // range of 2–15.
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "USGS National Map", Url = @"https://basemap.nationalmap.gov/arcgis/rest/services/USGSTopo/MapServer/tile/{0}/{2}/{1}", MinZoomLevel = 2, MaxZoomLevel = 15, Info = "(c) www.usgs.gov", AreaNorth = 70, AreaWest = -170, AreaSouth = 23, AreaEast = -50 });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "US/Canada Topo 7.5'", Url = @"https://caltopo.s3.amazonaws.com/topo/{0}/{1}/{2}.png", MinZoomLevel = 2, MaxZoomLevel = 15, Info = "(c) www.caltopo.com, USGS 7.5' topo maps of the US and Canada", AreaNorth = 70, AreaWest = -170, AreaSouth = 23, AreaEast = -50 });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "US FSTopo 2013", Url = @"https://ctusfs.s3.amazonaws.com/fstopo/{0}/{1}/{2}.png", MinZoomLevel = 2, MaxZoomLevel = 15, Info = "(c) www.caltopo.com, FSTopo 2013 maps of the US", AreaNorth = 70, AreaWest = -170, AreaSouth = 23, AreaEast = -50 });

                idcat = vm.GetOrCreateCategorieId("Topo Deutschland", eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "TopPlusOpen", Info = "<html>© Bundesamt für Kartographie und Geodäsie 2017, Datenquelle: " + HelperX.HtmlLink("http://sg.geodatenzentrum.de/web_public/Datenquellen_TopPlus_Open.pdf") + "</html>", Url = @"http://sgx.geodatenzentrum.de/wmts_topplus_web_open/tile/1.0.0/web/default/WEBMERCATOR/{0}/{2}/{1}.png" });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "TopPlusOpen Grau", Info = "<html>© Bundesamt für Kartographie und Geodäsie 2017, Datenquelle: " + HelperX.HtmlLink("http://sg.geodatenzentrum.de/web_public/Datenquellen_TopPlus_Open.pdf") + "</html>", Url = @"http://sgx.geodatenzentrum.de/wmts_topplus_web_open/tile/1.0.0/web_grau/default/WEBMERCATOR/{0}/{2}/{1}.png" });

                idcat = vm.GetOrCreateCategorieId("Basemap Austria", eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Basemap.at Standard", Info = "<html>Datenquelle: " + HelperX.HtmlLink("http://basemap.at/") + "</html>", Url = @"http://maps1.wien.gv.at/basemap/geolandbasemap/normal/google3857/{0}/{2}/{1}.png", MinZoomLevel = 6, MaxZoomLevel = 18, AreaNorth = 50, AreaWest = 9, AreaSouth = 46, AreaEast = 18 });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Basemap.at Ortho30", Info = "<html>Datenquelle: " + HelperX.HtmlLink("http://basemap.at/") + "</html>", Url = @"http://maps1.wien.gv.at/basemap/bmaporthofoto30cm/normal/google3857/{0}/{2}/{1}.jpg", MinZoomLevel = 6, MaxZoomLevel = 18, AreaNorth = 50, AreaWest = 9, AreaSouth = 46, AreaEast = 18 });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Basemap.at Grau", Info = "<html>Datenquelle: " + HelperX.HtmlLink("http://basemap.at/") + "</html>", Url = @"http://maps1.wien.gv.at/basemap/bmapgrau/normal/google3857/{0}/{2}/{1}.png", MinZoomLevel = 6, MaxZoomLevel = 18, AreaNorth = 50, AreaWest = 9, AreaSouth = 46, AreaEast = 18 });

                // Raising neededversion is what the next step's check reads, so a database that
                // stored 0 passes through every step in a single call.
                neededversion = version;
                needsave = true;
            }


            version = 2;
            if (neededversion < version)
            {
                // Step 2 files the two POI database entries under a Pois category. Unlike step 1,
                // they are reported through items in the Category\Name form.
                var idcat = vm.GetOrCreateCategorieId("Pois", eDatatypes.Map);

                // The entry object comes from BratetoDatabase.Map and gets its category
                // assigned here before saving.
                var tf = BratetoDatabase.Map;
                tf.IdCat = idcat;
                vm.SaveMap(tf);
                items.Add("Pois\\BRATETO Poi-Datenbank");

                // Handled like the entry above: the object returned by OsmPoisOverpass.Map gets
                // the category before it is saved.
                var osm = OsmPoisOverpass.Map;
                osm.IdCat = idcat;
                vm.SaveMap(osm);
                items.Add("Pois\\OSM Poi-Datenbank");

                neededversion = version;
                needsave = true;
            }

            version = 3;
            if (neededversion < version)
            {
                // Step 3 adds one OSM entry. The trailing 512 in Params goes with the 512x512 tile
                // size stated in its Info, and zoom is limited to 0–18.
                var idcat = vm.GetOrCreateCategorieId("OSM", eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "OpenStreetMap 'HD'", Url = @"http://{3}.osm.rrze.fau.de/osmhd/{0}/{1}/{2}.png", Info = "(c) www.openstreetmap.org"+Environment.NewLine+ "(c) Regionales Rechenzentrum Erlangen (RRZE) Openstreetmap-Server, osm.rrze.fau.de"+Environment.NewLine+"Tiles 512x512", Params = "a,b,c,512", MinZoomLevel = 0, MaxZoomLevel = 18 });
                items.Add("OSM\\OpenStreetMap 'HD'");
                neededversion = version;
                needsave = true;
            }

            version = 4;
            if (neededversion < version)
            {
                // Step 4 adds two Google overlays at Layer 20, and only the traffic one carries
                // ShowInBackgroundOnReboot. Neither is added to items, so upgraded databases
                // report nothing for this step.
                var idcat = vm.GetOrCreateCategorieId("Google", eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Google Street Traffic", Url = @"https://mt{3}.google.com/vt/lyrs=m,traffic&hl={5}&x={1}&y={2}&z={0}", Info = "(c) www.google.com", Params = "0,1,2,3", Flags = (int)eMapFlags.ShowInBackgroundOnReboot, Layer = 20 });
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Google Street Public Transport", Url = @"https://mt{3}.google.com/vt/lyrs=m,transit&hl={5}&x={1}&y={2}&z={0}", Info = "(c) www.google.com", Params = "0,1,2,3", Layer = 20 });

                neededversion = version;
                needsave = true;
            }

            version = 5;
            if (neededversion < version)
            {
                // Steps 5 and 6 each add one entry and report it with a free-text sentence rather
                // than the Category\Name form.
                var idcat = vm.GetOrCreateCategorieId("Topo", eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Japan Topo", Url = @"https://maps.gsi.go.jp/xyz/std/{0}/{1}/{2}.png", Info = "(c) maps.gsi.go.jp", Layer = 20 });
                items.Add("Topo map of Japan added");
                neededversion = version;
                needsave = true;
            }

            version = 6;
            if (neededversion < version)
            {
                var idcat = vm.GetOrCreateCategorieId("Misc", eDatatypes.Map);
                vm.SaveMap(new MapItem { IdCat = idcat, Name = "Stamen Terrain", Url = @"http://tile.stamen.com/terrain/{0}/{1}/{2}.png", Info = "(c) www.stamen.com", Layer = 20 });
                items.Add("Stamen Terrain map added");
                neededversion = version;
                needsave = true;
            }


            // The numbers jump from 6 to 10. A stored 7, 8 or 9 still runs this step, because only
            // the less-than comparison matters.
            version = 10;
            if (neededversion < version)
            {
                var idcat = vm.GetOrCreateCategorieId("OSM", eDatatypes.Map);
                // Step 10 widens the coverage box of the two entries saved in step 1: north from
                // 65 to 75, south from 30 to 20, west from -10 to -40 and east from 20 to 40. Each
                // entry is looked up by name, and one that is not found is skipped without error.
                var item = (MapItem)vm.FindFirstMark("Wanderreitkarte Abo", eDatatypes.Map);
                if (item != null)
                {
                    item.AreaNorth = 75;
                    item.AreaWest = -40;
                    item.AreaSouth = 20;
                    item.AreaEast = 40;
                    vm.SaveMap(item);
                }
                item = (MapItem)vm.FindFirstMark("Wanderreitkarte Free", eDatatypes.Map);
                if (item != null)
                {
                    item.AreaNorth = 75;
                    item.AreaWest = -40;
                    item.AreaSouth = 20;
                    item.AreaEast = 40;
                    vm.SaveMap(item);
                }

                neededversion = version;
                needsave = true;
            }

            // Step 11 exists only where PlatformDependant.IsQVM is true. Elsewhere neededversion
            // goes from 10 straight to 12 and is stored, so step 11 never runs later for that
            // database, even under IsQVM.
            if (PlatformDependant.IsQVM)
            {
                version = 11;
                if (neededversion < version)
                {
                    var idcat = vm.GetOrCreateCategorieId(AppResources.Info, eDatatypes.Map);
                    // The two flags are combined with | and stored as an int bit mask. Layer is
                    // 10001, the box covers 47–55 N and 5–16 E, and Source is set while Url is
                    // left unset.
                    var item = new MapItem { IdCat = idcat, Name = "Kraftstoffpreise Deutschland", Info = "© All Rights Reserved, Tankerkönig, https://www.tankerkoenig.de" + Environment.NewLine + "Alle Preisdaten und Tankstelleninformationen: Markttransparenzstelle für Kraftstoffe MTS-K, ohne Gewähr.", Source = "https://www.tankerkoenig.de", Layer = 10001, Flags = (int)(eMapFlags.UseInformationOnly | eMapFlags.OnlyLoadAndProcessTextualContent), AreaNorth = 55, AreaSouth = 47, AreaWest = 5, AreaEast = 16 };

                    vm.SaveMap(item);
                    items.Add("Kraftstoffpreise Deutschland, von Tankerkönig.de");
                    neededversion = version;
                    needsave = true;
                }
            }

            // Step 12 is the last. A new step needs a number above 12 and the same pattern: save,
            // an optional items.Add, then raising neededversion and setting needsave.
            version = 12;
            if (neededversion < version)
            {
                var idcat = vm.GetOrCreateCategorieId("OSM", eDatatypes.Map);
                var item = new MapItem { IdCat = idcat, Name = "OpenSnowMap Pisten Overlay", Url = @"http://tiles.opensnowmap.org/pistes/{0}/{1}/{2}.png", Info = "(c) www.opensnowmap.org" };
                vm.SaveMap(item);
                items.Add("OpenSnowMap Pisten Overlay");
                neededversion = version;
                needsave = true;
            }

            // A single write stores the highest step that ran. If a step throws, nothing is
            // written, and the next call starts again from the old stored version, calling SaveMap
            // again for the earlier steps' entries.
            if (needsave)
            {
                Meta.SetValue(vm, "version", neededversion.ToString());
            }

            // A brand-new database gets no summary even though every step added entries; only an
            // upgraded database reports. Example: a stored 10 on a platform where IsQVM is false
            // runs only step 12 and returns "OpenSnowMap Pisten Overlay".
            if (!didntexistbefore && items.Count > 0)
            {
                addeditems = string.Join(", ", items);
            }
        }
    }

}
