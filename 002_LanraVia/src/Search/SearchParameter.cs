/*
 * SearchParameter holds the settings for one search: which kinds of objects to find, where to look
 * (local databases, map sources or online portals), which filters apply, plus the text, radius,
 * result limit and centre point. Static preset properties each build a ready-made instance for one
 * use, such as the trash bin, nearby maps, tours or finding tables, and may also set the result
 * columns, picker choices, picker visibility, auto-run flag and hint. Members marked JsonIgnore
 * are left out of Newtonsoft JSON serialization, so only the search settings themselves are
 * written. Static helpers map a single eWhat to its allowed eWhere and eFilter choices, a datatype
 * to an eWhat, and an eWhere to a portal object or to a list of eSearchWhere values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Portal;


namespace LanraVia.Search
{
   public class SearchParameter
   {
      /// <summary>
      /// Kinds of objects to search for, as bit flags so several can be combined with |.
      /// </summary>
      [Flags]
      public enum eWhat
      {
         /// <summary>
         /// Each single kind has its own bit, so composites are sums of bits. For example,
         /// MyDataSmart is Dbs 8 + Tables 16 + Maps 32 + Waypoints 64 + Tracks 128 + Routes 256 =
         /// 504.
         /// </summary>
         Dbs = 1 << 3,
         Tables = 1 << 4,
         Maps = 1 << 5,
         Waypoints = 1 << 6,
         Tracks = 1 << 7,
         Routes = 1 << 8,
         Projects = 1 << 9,
         Pois = 1 << 10,
         PlaceOrAddress = 1 << 11,
         Drawings = 1 << 12,
         Photos = 1 << 13,

         Coordinates = 1 << 15,

         Tours = 1 << 20,

         Packages = 1 << 25,

         /// <summary>
         /// Kinds from accounts: Google Maps lists, the user's own tours, the portal's feed.
         /// </summary>
         GoogleMaps = 1 << 16,
         MyTours = 1 << 17,
         Feed = 1 << 18,

         /// <summary>
         /// Places and PlacesSmart differ in one member: Places has Routes where PlacesSmart has
         /// Pois.
         /// </summary>
         Places = Waypoints | Routes | PlaceOrAddress | Coordinates,
         PlacesSmart = Waypoints | Pois | PlaceOrAddress | Coordinates,
         MyDataSmart = Dbs | Tables | Maps | Waypoints | Tracks | Routes,
         
         /// <summary>
         /// All covers eight local kinds. It leaves out Dbs, Pois, PlaceOrAddress, Coordinates,
         /// Tours, Packages and the account kinds.
         /// </summary>
         All = Maps | Waypoints | Tracks | Routes | Projects | Tables | Drawings | Photos,

         AllSmart = All | PlaceOrAddress | Coordinates,        
      }



      /// <summary>
      /// Filters are bit flags too; the default Name | Info is 1024 + 2048 = 3072.
      /// </summary>
      [Flags]
      public enum eFilter
      {
         MapDetail = 1 << 1,
         MyLocation = 1 << 2,
         Cursor = 1 << 3,
         Name = 1 << 10,
         Info = 1 << 11,
         DeletedObjects = 1 << 12,
         MultiAddressCommaSep = 1 << 13,
         NoOnlineMaps = 1 << 14,
         Ways = 1 << 15
      }

      //what do you want from the location-entry
      public enum eResultColumns
      {
         /// <summary>
         /// Not flags. Values are listed in ResultColumns, and the order of that list is the order
         /// in which the columns are given.
         /// </summary>
         IconName,
         IconNameStatus,
         MapScale,
         DbSource,  // Info: file name / table
         Location, 
         Distance,
         DateDeleted,
         Info
      }

      /// <summary>
      /// Sources to search, as bit flags. The declared values fall into groups: local stores, how
      /// the search position is chosen, map sources, and online portals. Their numbers do not
      /// follow the order in which they are declared.
      /// </summary>
      [Flags]
      public enum eWhere
      {
         /// <summary>
         /// None is 0, so HasFlag(eWhere.None) is true for every value, as with any zero flag.
         /// </summary>
         None = 0,

         //qv
         DbCurrent = 1 << 1,
         DbsCurrentConnection = 1 << 2,
         DbsAllConnections = 1 << 3,
         TableCurrent = 1 << 4,
         CurrentFolder = 1 << 5,
         InShapefiles = 1 << 6,
         InMbTiles = 1 << 7,
         MyFilesAndMylocation = 1 << 8,
         Category = 1 << 9,

         //position of the search
         Auto = 1 << 12,
         Here = 1 << 13,
         AtPosition = 1 << 14,

         //qvmap
         CyterixCurrent = 1 << 10,
         CyterixAll = 1 << 11,

         //Portals         
         QvDownloadPortal = 1 << 23,

         OsmNominatim = 1 << 20,
         easyROUTES = 1 << 22,
         OsmOverpass = 1 << 21,
         GPSies = 1 << 24,
         GeoNamesOrg = 1 << 25,
         GoogleGeocoding = 1 << 26,
         MicrosoftMaps = 1 << 27,
         GooglePlaces  = 1 << 28,
         Wikidata      = 1 << 29,

         /// <summary>
         /// AllSmart combines only online portals: Nominatim, Google geocoding, Google Places and
         /// Wikidata.
         /// </summary>
         AllSmart = OsmNominatim | GoogleGeocoding | GooglePlaces | Wikidata,
         /// <summary>
         /// The offline counterpart joins one local-database bit and one map-source bit.
         /// </summary>
         AllSmartOffline = DbsAllConnections | CyterixCurrent
      }


      /// <summary>
      /// The defaults give a smart place search, PlacesSmart, filtered by Name | Info.
      /// </summary>
      public eWhat What { get; set; } = eWhat.PlacesSmart;
      /// <summary>
      /// Where has no initializer, so a new instance starts at None, which has no source bits set.
      /// </summary>
      public eWhere Where { get; set; }
      public eFilter Filter { get; set; } = eFilter.Name | eFilter.Info;
      public Category Category { get; set; }
      public Category Category2 { get; set; }

      public string TextToSearch { get; set; } = "";
      /// <summary>
      /// The radius is in metres and is 1000 by default. The presets keep this value.
      /// </summary>
      public int RadiusMeter { get; set; } = 1000;
      /// <summary>
      /// The most results a search is to give; 0 sets no limit.
      /// </summary>
      public int MaxResults { get; set; }
      /// <summary>
      /// Lat and Lon are the serialized form of the centre; Center reads and writes them.
      /// </summary>
      public double Lat { get; set; }
      public double Lon { get; set; }
      public string PortalUser { get; set; }

      [JsonIgnore]
      public Action<SearchResults> JobUpdateAction { get; set; }

      /// <summary>
      /// Gives a one-line summary for logging. It leaves out Lat, Lon, MaxResults, Category and
      /// PortalUser.
      /// </summary>
      public override string ToString() => $"What={What}, Where={Where}, Filter={Filter}, RadiusMeter={RadiusMeter}, What={What}, TextToSearch={TextToSearch}";

      [JsonIgnore]
      public SearchParameter SecondTry { get; private set; }

      /// <summary>
      /// By default five columns are listed. Presets replace the whole list rather than editing it.
      /// </summary>
      [JsonIgnore]
      public List<eResultColumns> ResultColumns { get; private set; } = new List<eResultColumns> { eResultColumns.IconNameStatus, eResultColumns.Info, eResultColumns.Distance, eResultColumns.Location, eResultColumns.DbSource };

      /// <summary>
      /// FillColumn is -1 unless a preset sets it. Only Tours sets it, to 0, and Tours has a single
      /// result column.
      /// </summary>
      [JsonIgnore]
      public int FillColumn { get; private set; } = -1;


      //gui optionen
      [JsonIgnore]
      public List<eWhat> WhatPickerOptions { get; private set; } = new List<eWhat> { eWhat.PlacesSmart, eWhat.MyDataSmart, eWhat.PlaceOrAddress, eWhat.Pois, eWhat.Coordinates, eWhat.Maps, eWhat.Waypoints, eWhat.Photos, eWhat.Routes, eWhat.Tracks, eWhat.Tables, eWhat.Dbs};
      [JsonIgnore]
      public List<eWhere> WherePickerOptions { get; private set; } = Enum.GetValues(typeof(eWhere)).Cast<eWhere>().ToList();
      [JsonIgnore]
      public List<eFilter> FilterPickerOptions { get; private set; } = Enum.GetValues(typeof(eFilter)).Cast<eFilter>().ToList();

      /// <summary>
      /// The four visibility flags start true; presets hide pickers whose choice is fixed.
      /// </summary>
      [JsonIgnore]
      public bool WhatPickerOptionsVisible   { get; private set; } = true;
      [JsonIgnore]
      public bool WherePickerOptionsVisible  { get; private set; } = true;
      [JsonIgnore]
      public bool FilterPickerOptionsVisible { get; private set; } = true;
      [JsonIgnore]
      public bool TextToSearchVisible        { get; private set; } = true;
      /// <summary>
      /// AutoRun and Hint stay false and null unless a preset sets them.
      /// </summary>
      [JsonIgnore]
      public bool AutoRun { get; private set; } = false;
      [JsonIgnore]
      public string Hint { get; private set; } = null;

      /// <summary>
      /// The getter builds a new Coordinate on each read, so changing the returned object does not
      /// update Lat or Lon. Assign Center to move the search.
      /// </summary>
      [JsonIgnore]
      public Coordinate Center
      {
         get => new Coordinate(Lat, Lon);
         set
         {
            Lat = value.Latitude;
            Lon = value.Longitude;
         }
      }

      /// <summary>
      /// The result is true if any one of nine local kinds is set, because each HasFlag argument is
      /// a single bit. PlacesSmart is true through Waypoints, while PlaceOrAddress alone is false.
      /// </summary>
      [JsonIgnore]
      public bool IsLocalMarks => What.HasFlag(eWhat.Maps) ||
                                  What.HasFlag(eWhat.Waypoints) ||
                                  What.HasFlag(eWhat.Tracks) ||
                                  What.HasFlag(eWhat.Routes) ||
                                  What.HasFlag(eWhat.Projects) ||
                                  What.HasFlag(eWhat.Tables) ||
                                  What.HasFlag(eWhat.Dbs) ||
                                  What.HasFlag(eWhat.Drawings) ||
                                  What.HasFlag(eWhat.Photos);

      /// <summary>
      /// This uses exact equality, so Pois combined with any other bit gives false. PlacesSmart
      /// contains Pois and still gives false.
      /// </summary>
      [JsonIgnore]
      public bool IsCyterixPois => What == eWhat.Pois;

      [JsonIgnore]
      public IMarkEx SelectInResults { get; set; }


      /// <summary>
      /// Each preset is an expression-bodied property, so every read builds a fresh instance that
      /// callers may change freely. The object initializers can set the private setters because
      /// they run inside the class. This preset keeps the default filter and the default picker
      /// lists.
      /// </summary>
      public static SearchParameter AllOfOneDatatype => new SearchParameter()
      {
         ResultColumns = new List<eResultColumns>() { eResultColumns.IconNameStatus, eResultColumns.DbSource },
         What = eWhat.All,
         Where = eWhere.DbsAllConnections,
      };

      //Trashbin (deleted Items)
      public static SearchParameter DeletedItems => new SearchParameter()
      {
         AutoRun = true,
         Hint = AppResources.TextTrashbin,
         ResultColumns = new List<eResultColumns>() { eResultColumns.IconNameStatus, eResultColumns.DbSource, eResultColumns.DateDeleted },

         What = eWhat.All,
         WhatPickerOptions = new List<eWhat>() { eWhat.All, eWhat.Waypoints, eWhat.Tracks, eWhat.Routes, eWhat.Maps, eWhat.Projects, eWhat.Tables, eWhat.Drawings, eWhat.Photos },
         WhatPickerOptionsVisible = true,



         Where = eWhere.DbsAllConnections,
         WherePickerOptions = new List<eWhere>() { eWhere.DbsAllConnections },
         WherePickerOptionsVisible = false,


         Filter = eFilter.DeletedObjects,  // spcial filter
         FilterPickerOptions = new List<eFilter>() { eFilter.DeletedObjects },
         FilterPickerOptionsVisible = false,
      };

      //find other maps in the vicinity
      public static SearchParameter AutoMap => new SearchParameter()
      {
         AutoRun = true,
         Hint = AppResources.FindOtherMapsHint,
         ResultColumns = new List<eResultColumns>() { eResultColumns.IconNameStatus, eResultColumns.MapScale, eResultColumns.DbSource },
         What = eWhat.Maps,
         WhatPickerOptions = new List<eWhat>() { eWhat.Maps },
         WhatPickerOptionsVisible = false,

         Where = eWhere.DbsCurrentConnection,
         WherePickerOptions = new List<eWhere>() { eWhere.TableCurrent, eWhere.DbCurrent, eWhere.CurrentFolder, eWhere.DbsCurrentConnection, eWhere.DbsAllConnections },
         WherePickerOptionsVisible = true,

         Filter = eFilter.MapDetail | eFilter.Name, // default
         FilterPickerOptions = new List<eFilter>() { eFilter.MapDetail, eFilter.Name, eFilter.NoOnlineMaps },
         FilterPickerOptionsVisible = true
      };





      /// <summary>
      /// Where is easyROUTES, which is also the only picker option. The hidden picker shows
      /// the starting source.
      /// </summary>
      public static SearchParameter Tours => new SearchParameter()
      {
         AutoRun = true,
         Hint = "",
         ResultColumns = new List<eResultColumns>()
         {
            eResultColumns.IconNameStatus,
         },
         FillColumn = 0,

         What = eWhat.Tours,
         WhatPickerOptions = new List<eWhat>() { eWhat.Tours },
         WhatPickerOptionsVisible = false,



         Where = eWhere.easyROUTES,
         WherePickerOptions = new List<eWhere>() { eWhere.easyROUTES },
         WherePickerOptionsVisible = false,


         Filter = eFilter.Name,
         FilterPickerOptions = new List<eFilter>() { eFilter.MapDetail, eFilter.Name },
         FilterPickerOptionsVisible = true
      };




      //just4information
      public static SearchParameter JustSmart => new SearchParameter()
      {
         What = eWhat.Dbs | eWhat.Tables | eWhat.Maps | eWhat.Waypoints | eWhat.Tracks | eWhat.Routes | eWhat.Pois | eWhat.PlaceOrAddress | eWhat.Coordinates,
         WhatPickerOptions = new List<eWhat> { eWhat.MyDataSmart, eWhat.PlacesSmart },

         Where = eWhere.DbsCurrentConnection | eWhere.GoogleGeocoding,
         WherePickerOptionsVisible = false,

         Filter = eFilter.MapDetail | eFilter.Name | eFilter.Info,
         FilterPickerOptions = new List<eFilter>() { eFilter.MapDetail, eFilter.Name, eFilter.Info },
      };






      //find tables
      public static SearchParameter FindTables => new SearchParameter()
      {
         AutoRun = true,
         Hint = "Find table",
         ResultColumns = new List<eResultColumns>() { eResultColumns.IconNameStatus, eResultColumns.DbSource },


         What = eWhat.Tables,
         WhatPickerOptions = new List<eWhat>() {  },
         WhatPickerOptionsVisible = false,



         Where = eWhere.DbsAllConnections,
         WherePickerOptions = new List<eWhere>() {  },
         WherePickerOptionsVisible = false,


         Filter = eFilter.Name,
         FilterPickerOptions = new List<eFilter>() {  },
         FilterPickerOptionsVisible = false
      };





      /// <summary>
      /// This preset searches the current connection's databases, the current map source and Google
      /// geocoding, filtered by name only. Picker lists and visibility keep their defaults.
      /// </summary>
      public static SearchParameter PlacesSmartSearch => new SearchParameter()
      {
         What = eWhat.PlacesSmart,
         Where = eWhere.DbsCurrentConnection | eWhere.CyterixCurrent | eWhere.GoogleGeocoding ,
         Filter = eFilter.Name
      };

      /// <summary>
      /// This preset searches only the databases of the current connection, matching on name and
      /// info.
      /// </summary>
      public static SearchParameter MyDataSmartSearch => new SearchParameter()
      {
         What = eWhat.MyDataSmart,
         Where = eWhere.DbsCurrentConnection ,
         Filter = eFilter.Name | eFilter.Info
      };





      /// <summary>
      /// The switch matches exact values, so a combined value that is not one of the listed
      /// composites falls to the default. For example, Waypoints | Tracks = 192 returns every
      /// eWhere member. A new list is built on each call.
      /// </summary>
      public static List<eWhere> GetWhere(eWhat what)
      {
         switch (what)
         {
            // The two smart composites return an empty list, the same as Coordinates.
            case eWhat.MyDataSmart:
            case eWhat.PlacesSmart:
               return new List<eWhere>();

            case eWhat.Maps:
            case eWhat.Waypoints:
            case eWhat.Tracks:
            case eWhat.Routes:
            case eWhat.Projects:
            case eWhat.Drawings:
            case eWhat.Photos:
               return new List<eWhere>() { eWhere.TableCurrent, eWhere.DbCurrent, eWhere.CurrentFolder, eWhere.DbsCurrentConnection, eWhere.DbsAllConnections };

            case eWhat.Pois:
               return new List<eWhere>() { eWhere.CyterixCurrent, eWhere.OsmOverpass, eWhere.GeoNamesOrg, eWhere.GooglePlaces, eWhere.Wikidata };

            case eWhat.PlaceOrAddress:
               return new List<eWhere>() { eWhere.OsmNominatim, eWhere.GoogleGeocoding, eWhere.CyterixCurrent };

            case eWhat.Tables:
               return new List<eWhere>() { eWhere.DbCurrent, eWhere.CurrentFolder, eWhere.DbsCurrentConnection, eWhere.DbsAllConnections };

            case eWhat.Dbs:
               return new List<eWhere>() { eWhere.CurrentFolder, eWhere.DbsCurrentConnection, eWhere.DbsAllConnections };
            
            case eWhat.Tours:
               return new List<eWhere>() { eWhere.easyROUTES};


            // Packages is the only kind with two portals, the download portal and easyROUTES.
            case eWhat.Packages:
               return new List<eWhere>() { eWhere.QvDownloadPortal, eWhere.easyROUTES };

            case eWhat.Coordinates:
               return new List<eWhere> { };

            default:
               return Enum.GetValues(typeof(eWhere)).Cast<eWhere>().ToList();
         }
      }


      

      /// <summary>
      /// This also matches exact values. PlaceOrAddress gets no Name or Info filter, Maps adds
      /// NoOnlineMaps, and every other value, Pois and combinations included, gets the five-entry
      /// default list.
      /// </summary>
      public static List<eFilter> GetFilter(eWhat what)
      {
         switch (what)
         {
            // The two smart kinds and Coordinates all return an empty filter list.
            case eWhat.MyDataSmart:
               return new List<eFilter>();
            case eWhat.Coordinates:
               return new List<eFilter>();
            case eWhat.PlacesSmart:
               return new List<eFilter>();
            case eWhat.PlaceOrAddress:
               return new List<eFilter> { eFilter.MapDetail, eFilter.MultiAddressCommaSep, eFilter.Cursor, eFilter.MyLocation };
            case eWhat.Maps:
               return new List<eFilter> { eFilter.MapDetail, eFilter.Name, eFilter.Info, eFilter.Cursor, eFilter.MyLocation, eFilter.NoOnlineMaps };
            default:
               return new List<eFilter> { eFilter.MapDetail, eFilter.Name, eFilter.Info, eFilter.Cursor, eFilter.MyLocation };
         }
      }


      /// <summary>
      /// Only route, track, waypoint and map datatypes are mapped. Any other datatype reaches the
      /// return of 0, which matches no eWhat member and has no kind bit set.
      /// </summary>
      public static eWhat GetWhat(EnumsConsts.eDatatypes datatype)
      {
         switch (datatype)
         {
            case EnumsConsts.eDatatypes.Route:
               return eWhat.Routes;

            case EnumsConsts.eDatatypes.Track:
               return eWhat.Tracks;

            case EnumsConsts.eDatatypes.Waypoint:
               return eWhat.Waypoints;

            case EnumsConsts.eDatatypes.Map:
               return eWhat.Maps;

         }

         return 0;
      }




      /// <summary>
      /// Exactly one of five portal flags gives a new portal object. Any other value, a combination
      /// or Nominatim or Google geocoding for instance, returns null, so callers must check for it.
      /// </summary>
      public static IOnlinePortal GetIOnlinePortal(eWhere where)
      {
         switch (where)
         {
            case eWhere.OsmOverpass: return new OsmPoisOverpass();
            case eWhere.GPSies: return new GPSies();
            case eWhere.easyROUTES: return new EllaRix();
            case eWhere.GeoNamesOrg: return new LanraVia.Portal.Geonames.GeoNamesOrg();
            case eWhere.GooglePlaces: return new GooglePlaces();

         }

         return null;
      }




      /// <summary>
      /// Unlike GetIOnlinePortal, each portal bit is tested on its own, so a combined value gives
      /// several entries in a fixed order. For example, AllSmart gives Nominatim, GoogleGeocode,
      /// Wikidata and GooglePlaces. Local and map-source bits add nothing, and None gives an empty
      /// list.
      /// </summary>
      public static List<eSearchWhere> GetSearchWhichPortal(eWhere where)
      {
         var l = new List<eSearchWhere>();
         if (where.HasFlag(eWhere.OsmNominatim))
            l.Add(eSearchWhere.Nominatim);
         if (where.HasFlag(eWhere.OsmOverpass))
            l.Add(eSearchWhere.OsmOverpass);
         if (where.HasFlag(eWhere.GPSies))
            l.Add(eSearchWhere.GPSies);
         if (where.HasFlag(eWhere.easyROUTES))
            l.Add(eSearchWhere.easyROUTES);
         if (where.HasFlag(eWhere.GeoNamesOrg))
            l.Add(eSearchWhere.GeoNamesOrg);
         if (where.HasFlag(eWhere.GoogleGeocoding))
            l.Add(eSearchWhere.GoogleGeocode);
         if (where.HasFlag(eWhere.Wikidata))
            l.Add(eSearchWhere.Wikidata);

         if (where.HasFlag(eWhere.GooglePlaces))
            l.Add(eSearchWhere.GooglePlaces);

         // MicrosoftMaps maps to eSearchWhere.HERE.
         if (where.HasFlag(eWhere.MicrosoftMaps))
            l.Add(eSearchWhere.HERE);

         return l;
      }


      public enum eSearchResult
      {
         Ok, NoResults, InsufficentParameter, Cancelled, TooMuch
      }




    
   }
}
