/*
 * Holds the settings for one search: the text, the target service, the geographic limits, the data
 * sources and a result cap of 50 by default. All of these are plain fields that callers set
 * directly. ToString gives a short label made of the target, the phrase and the data type.
 */
using LanraVia.Geo;
using LanraVia.Db;
using LanraVia.Portal;
using LanraVia.Cyterix;

namespace LanraVia.Portal
{
    // This is in essence all that is needed to configure a search job.
    public class SearchJob
    {
        public int MaxResults = 50;

        public SearchJob() { }

        public SearchJob(eSearchWhere searchwhere) { SearchWhere = searchwhere; }

        public string Phrase;
        public string Key;
        public string UserId;
        public string Where;
        public string Key2;
        public Geo.Coordinate Center;
        public double Radius_meter;
        public Geo.LocationArea PointsInArea;
        public Db.ViewModel Viewmodel;
        public EnumsConsts.eDatatypes Datatype;
        public VectorMap Vectormap;
        public int ZoomLevel;

        internal string Url;
        /// <summary>
        /// Because this field is internal, code outside the assembly can set it only through the
        /// second constructor.
        /// </summary>
        internal eSearchWhere SearchWhere;
        public object Tag;

        public override string ToString() => $"{SearchWhere.ToString()} {Phrase} {Datatype.ToString()} {""} {""} ";
    }
}
