/*
 * Brings a database's list of map sources up to a settings version stored as text in its Meta
 * table. With create_table the Meta and MapItem tables are created first. Then the stored
 * MapSettingsVersion is read, and if it is below 1, three online OpenStreetMap maps, one hiking
 * map and three Overpass POI layers are saved under three categories. After that the version is
 * written back, so a later call at version 1 or higher saves nothing. The errors out value starts
 * as null and is only set from the list of added map names on a call without create_table.
 */
namespace kG {
    using System;
    using System.Collections.Generic;
    using LanraVia.Db;
    using LanraVia.Cyterix;

    public class MapSettingsSync {
        // *** Sync code marker *** START ***
        public static void UpdateMapSettings(ViewModel viewmodel, bool create_table, out string errors) {
            // Meta is created before the version is read from it, and MapItem before any SaveMap
            // below writes to it.
            if (create_table) {
                viewmodel.CreateTable<Meta>();
                viewmodel.CreateTable<MapItem>();
            }

            int mapsettings_version;
            // A missing or non-numeric value makes TryParse leave mapsettings_version at 0, so a
            // fresh database gets the full set. For example, a stored "1" makes 1 < 1 false and
            // the whole block is skipped.
            int.TryParse(Meta.GetValue(viewmodel, "MapSettingsVersion"), out mapsettings_version);
            var fModified = false;
            var lAddedMaps = new List<string>();
            errors = null;

            // Version 1 stands for the built-in map set in this block. The stored value is raised
            // to it only after every save in the block has run.
            var req_version = 1;
            if (mapsettings_version < req_version) {
                // Add OSM Map

                // =================
                var oCat1 = viewmodel.GetOrCreateCategorieId("OpenStreetMap Online Maps", EnumsConsts.eDatatypes.MAPS);
                // Each map takes the category id fetched just above, so these first three land in
                // the OpenStreetMap category. The {s}, {z}, {x} and {y} in Url are tile
                // placeholders filled in per tile request.
                viewmodel.SaveMap(new MapItem {
                    // save OSM Online
                    IdCat = oCat1,
                    Name = "OSM Map",
                    Url = "https://{s}.tile.osm.org/{z}/{x}/{y}.png",
                    Info = "https://wiki.openstreetmap.org/wiki/Tiles",
                    Params = ""
                });
                // Only this map sets its zoom range explicitly, 0 to 18; the others keep the
                // MapItem defaults.
                viewmodel.SaveMap(new MapItem {
                    // save OSM Online
                    IdCat = oCat1,
                    Name = "OSM Black and White Map",
                    Url =
                        "https://{s}.tiles.wmflabs.org/bw-mapnik/{z}/{x}/{y}.png",
                    Info = "https://wiki.openstreetmap.org/wiki/Tiles" + Environment.NewLine +
                           "The Tiles are in black and white format (there are no colors)." +
                           Environment.NewLine +
                           "@Copyright 2014-2016 OpenStreetMap Foundation",
                    Params = "",
                    MinZoomLevel = 0,
                    MaxZoomLevel = 18
                });
                // Unlike the two maps above, this Url has no {s} placeholder.
                viewmodel.SaveMap(new MapItem {
                    // save OSM Online
                    IdCat = oCat1,
                    Name = "ÖPNV OSM Map", // Subdomain c:
                    Url = "https://c.tile.memomaps.de/tilegen/{z}/{x}/{y}.png",
                    Info = "https://www.openptmap.org/#14.81/47.40700/8.56514",
                    Params = ""
                });
                // =================
                var oCat = viewmodel.GetOrCreateCategorieId("Special Maps", EnumsConsts.eDatatypes.MAPS);
                viewmodel.SaveMap(new MapItem {
                    // save OSM Online
                    IdCat = oCat,
                    Name = "OpenHikingMap",
                    Url = "https://{s}.tiles.wmflabs.org/hikebike/{z}/{x}/{y}.png",
                    Info = "https://wiki.openstreetmap.org/wiki/Hiking",
                    Params = ""
                });

                // =================
                var oCat3 = viewmodel.GetOrCreateCategorieId("Overpass POIs", EnumsConsts.eDatatypes.MAPS);
                
               // The three Overpass layers share Layer 1000, Flags, Source and Url. They differ in
               // Name and in the OSM keys listed in VisiblePoiCategories, which here is amenity
               // alone.
               var map1 = new MapItem {
                    // shop
                    IdCat = oCat3,
                    Layer = 1000,
                    Name = "Amenities",
                    Info =
                        "https://overpass-api.de/api/interpreter" + Environment.NewLine +
                        "http://wiki.openstreetmap.org/wiki/Key:amenity" + Environment.NewLine +
                        "Facilities used by visitors and residents. Can be an entrance to health post or police station. Via Overpass API",
                    Flags = 98304, 
                    Source = LanraVia.Portal.eSearchWhere.OsmOverpass.ToString(),
                    Url = @"https://overpass-api.de/api/interpreter",
                     Vecmapsettings = new VecmapSettings{
                               VisiblePoiCategories = new List<string> {"amenity"},
                     }
                   
                };
                // Each layer is built into a local first and then saved, in the order amenity,
                // tourism, then leisure/railway.
                viewmodel.SaveMap(map1);
                var map2 = new MapItem
                {
                     IdCat = oCat3,
                     Layer = 1000,
                     Name = "Historic/Tourism",
                     Info =
                         "https://overpass-api.de/api/interpreter" + Environment.NewLine +
                         "http://wiki.openstreetmap.org/wiki/Key:amenity" + Environment.NewLine +
                         "Facilities used by visitors and residents. Can be an entrance to health post or police station. Via Overpass API",
                     Flags = 98304,
                     Source = LanraVia.Portal.eSearchWhere.OsmOverpass.ToString(),
                     Url = @"https://overpass-api.de/api/interpreter",
                     Vecmapsettings = new VecmapSettings
                     {
                          VisiblePoiCategories = new List<string> { "tourism" },
                     }
                    
               };
               viewmodel.SaveMap(map2);

               var map3 = new MapItem
                {
                     IdCat = oCat3,
                     Layer = 1000,
                     Name = "Sport/Railway",
                     Info =
                         "https://overpass-api.de/api/interpreter" + Environment.NewLine +
                         "http://wiki.openstreetmap.org/wiki/Key:amenity" + Environment.NewLine +
                         "Facilities used by visitors and residents. Can be an entrance to health post or police station. Via Overpass API",
                     Flags = 98304,
                     Source = LanraVia.Portal.eSearchWhere.OsmOverpass.ToString(),
                     Url = @"https://overpass-api.de/api/interpreter",
                     Vecmapsettings = new VecmapSettings
                                   {
                                        VisiblePoiCategories = new List<string> { "leisure", "railway" },
                                   }
                };
                
                // This layer lists two keys, leisure and railway, so both kinds of POI appear in
                // one layer.
                viewmodel.SaveMap(map3);
                
                // =================
                mapsettings_version = req_version;
                // fModified is set only here, so the version row is written back only when the
                // block above has run.
                fModified = true;
            }

            // The version is stored as a string that the TryParse above reads back on the next
            // call. For example, after the first run the row holds "1".
            if (fModified) Meta.SetValue(viewmodel, "MapSettingsVersion", mapsettings_version.ToString());

            // When create_table is true, errors stays null even if names were collected. Otherwise
            // it is set only for a non-empty list, joined with the literal "<LF>".
            if (!create_table && lAddedMaps.Count > 0)
                errors = string.Join("<LF>", lAddedMaps); // <LF>: don't localize - code marker! Used as a simple delimiter for joining the list
        }
        // *** Sync code marker *** END ***
    }
}
