/*
 * Wraps a MapItem as a map entry (IMarkEx) for display, sorting, legend lookup and POI category
 * visibility. Geometry comes from the wrapped mark: the bounding box is the MapItem's area and the
 * start point is its center, while Track keeps nothing. Changes to POI category visibility are
 * written into the MapItem's vector map settings and then persisted through Save. Save hands the
 * mark to the ViewModel only when a ViewModel is present and the mark's IdCat is nonzero. Legend
 * lookup treats offline maps and online layers differently: offline maps look for a legend file
 * beside the local map file, and a fixed set of online layers map to wiki anchors.
 */
using LanraVia.Files;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Pois;
using LanraVia.Portal;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LanraVia.Db
{
    /// <summary>
    /// Mark is expected to hold a MapItem, because several members cast it with "as MapItem" and
    /// dereference the result.
    /// </summary>
    public class MapEx : IMarkEx, IComparable
    {
        #region IEntry

        private IMark _mark = null;
		public IMark Mark
        {
            get => _mark;
            set => _mark = value;
        }

        private ViewModel _viewmodel = default;
		public ViewModel Viewmodel
        {
            get => _viewmodel;
            set => _viewmodel = value;
        }


        /// <summary>
        /// Without a ViewModel the entry counts as writable; otherwise the ViewModel decides.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (Viewmodel == null)
                    return false;
                return Viewmodel.IsReadOnly;
            }
        }
        
        
        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Map;

        /// <summary>
        /// Each read returns a newly constructed Segments and assignments are ignored, so a map
        /// entry keeps no track.
        /// </summary>
        public Segments Track
        {
            get => new Segments();
            set { return; }
        }

        /// <summary>
        /// Recomputed on every read from the MapItem's Area(); Startpoint below uses its Center.
        /// </summary>
        public LocationArea BoundingBox
        {
            get
            {
                return (Mark as MapItem).Area();
            }
        }
        public Coordinate Startpoint
        {
            get
            {
                return BoundingBox.Center;
            }
        }

        #endregion IEntry

        public LanraVia.Cyterix.VectorMap VectorMap
        {
            get => _vectorMap;
            set => _vectorMap = value;
        }
        private Cyterix.VectorMap _vectorMap = null;

        public bool Hidden
        {
            get => _hidden;
            set => _hidden = value;
        }
        private bool _hidden = false;

        public string Name2
        {
            get => _name2;
            set => _name2 = value;
        }
        string _name2 = default;

        public bool NeedRecalc
        {
            get => _needRecalc;
            set => _needRecalc = value;
        }
        bool _needRecalc = false;

        public long ID
        {
            get => _id;
            set => _id = value;
        }
        long _id = 0;
        /// <summary>
        /// Only Viewmodel and Mark are set here; ID, VectorMap and the flags keep their defaults.
        /// </summary>
        public MapEx(MapItem map, ViewModel viewmodel)
        {
            Viewmodel = viewmodel;
            Mark = map;
        }
        
        /// <summary>
        /// Returns without doing anything when there is no ViewModel or IdCat is 0; otherwise the
        /// calibration XML is refreshed before ViewModel.SaveMark receives the mark.
        /// </summary>
        public async Task Save(bool full_save)
        {
            if (!(Viewmodel == null || Mark.IdCat == 0))
            {
                //geänderte calipoints in xml per manuellem call, der allerdings nicht immer erforderlich ist !!
                (Mark as MapItem).RefrehCaliXml();
                Viewmodel.SaveMark(Mark);
            }
        }
        public LocationVector Vector
        {

            get => _vector;
            set => _vector = value;
        }
        LocationVector _vector = default;
        /// <summary>
        /// Resets Vector to a LocationVector built from two null arguments.
        /// </summary>
        public void SetVectorStart(Coordinate coo)
        {
           this.Vector = new LocationVector(null, null);
        }

        public bool AddRatingToString
        {
            get => _addRatingToString;
            set => _addRatingToString = value;
        }        
        bool _addRatingToString = false;
        /// <summary>
        /// The rating prefix appears only when AddRatingToString is set and Rating is positive;
        /// e.g. Rating 0 gives just Mark.Name, while Rating 2 gives RatingToString(2), a space,
        /// then the name.
        /// </summary>
        public override string ToString()
        {
            return (AddRatingToString && Mark.Rating > 0 ? Ratings.RatingToString(Mark.Rating) + " " : "") + Mark.Name;
        }

        
        /// <summary>
        /// Orders by Mark.Name with string.CompareTo, which is culture-sensitive; obj must be a
        /// MapEx with a Mark, since the cast result is dereferenced.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Mark.Name.CompareTo((obj as MapEx).Mark.Name);
        }

        public IMarkEx Clone
        {
            // The copy gets a cloned MapItem but shares the same ViewModel; Hidden, ID, VectorMap
            // and the other flags are not carried over.
            get => new MapEx(Mark.Clone as MapItem, Viewmodel);
        }

        public MouseHit MouseHit
        {
            get => _mouseHit;
            set => _mouseHit = value;
        }
        MouseHit _mouseHit = default;

        public bool ShowCalpoints
        {
            get => _showCalpoints;
            set => _showCalpoints = value;
        }
        bool _showCalpoints;

        #region legend

        public bool HasLegend
        {
            get
            {
                // True for an existing offline legend file or a known online layer; otherwise
                // GetLegend returns null or an empty string.
                return !string.IsNullOrEmpty(GetLegend(out string _, out bool _));
            }
        }

        /// <summary>
        /// Offline maps yield a file path, and online layers yield a wiki anchor with iswiki set;
        /// proposedname keeps the first path tried even when no file is found.
        /// </summary>
        public string GetLegend(out string proposedname, out bool iswiki)
        {
            proposedname = "";//für einen Fehler-Anzeigetext
            iswiki = false;
            var mi = Mark as MapItem;
            if (mi.IsOfflineMap)
            {
                try
                {
                    if (string.IsNullOrEmpty(mi.UrlLocal))
                        return null;
                    // The directory comes from UrlLocal, converted by Rootfolder.ToRealPath, but
                    // the file name comes from Url; e.g. a Url ending in topo.map looks for
                    // topo.map.legend in that directory.
                    var path = Path.GetDirectoryName(mi.UrlLocal);
                    path = Rootfolder.ToRealPath(path);
                    var name = Path.GetFileName(mi.Url) + ".legend";
                    proposedname = Path.Combine(path, name);
                    if (File.Exists(proposedname))
                        return proposedname;
                    else
                    {
                        //standard legend file of the map folder
                        var def = Path.Combine(path, "legend.bm");
                        if (File.Exists(def))
                            return def;
                    }
                }
                catch (Exception )
                {
                    //it may be an exception for offline maptypes in not avaliable subdirectories               
                }
            }
            else
            {
                var url = string.Empty;
                // Matching uses the exact display name, and the English and German traffic layer
                // names share one anchor; any other online map returns an empty string with iswiki
                // false.
                switch (Mark.Name)
                {
                    case "OpenStreetMap Pois":
                        url = "32_mapwindow:38_onlinelayer#openstreetmap_pois";
                        break;
                    case "BRATETO Pois":
                        url = "32_mapwindow:38_onlinelayer#brateto_pois";
                        break;
                    case "Bing Traffic":
                    case "Bing Verkehr":
                        url = "32_mapwindow:38_onlinelayer#bing_verkehr";
                        break;
                }
                iswiki = !string.IsNullOrEmpty(url);
                return url;
            }
            // Reached only for offline maps with no UrlLocal, no legend file or a lookup that
            // threw.
            return null;
        }
        #endregion legend


        #region pois

        public IAllDatatabases AllMyDbs { get => _allMyDbs; set => _allMyDbs = value; }
        IAllDatatabases _allMyDbs = default;

        public IPoiSource PoiSource
        {
            get => _poiSource;
            set => _poiSource = value;
        }
        IPoiSource _poiSource = default;


        public List<Category> VisiblePoiCategories
        {


            get
            {
                // A missing PoiSource or category list yields an empty list rather than null.
                var list = PoiSource?.PoiCategories?.Where(c => GetCatVisible(c)).ToList() ?? new List<Category>();
                //falls nur QVWP angewählt, dann nur diese mit allen Namen anzeigen
                var item = list.Find(c => c.Key == PoiGroup.All.ToString());
                // If the built-in All group is among the visible categories, it replaces the whole
                // list, so callers get a single entry.
                if (item != null)
                    return new List<Category>() { item };
                return list;
            }
        }

        public bool GetCatVisible(Category cat)
        {
            // QVWP categories are always visible, whatever the stored settings hold.
            if (cat.IsQVWP)
                return true;
            //PoiGroup.All is built in default value which is selected if no other selections are done
            return (Mark as MapItem).Vecmapsettings.VisiblePoiCategories.Contains(cat.Key);
        }

        /// <summary>
        /// Adds or removes the key only when the state actually changes, so the list gets no
        /// duplicates, then writes the settings back and saves. Because this is async void, callers
        /// cannot await the save or catch its exceptions.
        /// </summary>
        public async void SetCatVisible(Category cat, bool visible)
        {
            var vecsettings = (Mark as MapItem).Vecmapsettings;
            if (visible && !vecsettings.VisiblePoiCategories.Contains(cat.Key)) // cat is visible
                vecsettings.VisiblePoiCategories.Add(cat.Key);
            else if (!visible && vecsettings.VisiblePoiCategories.Contains(cat.Key)) //cat is not visible
                vecsettings.VisiblePoiCategories.Remove(cat.Key);
            (Mark as MapItem).Vecmapsettings = vecsettings;
            await Save(false);
        }

        #endregion

    }
}
