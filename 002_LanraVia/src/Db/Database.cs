/*
 * Wraps a photo mark for the mark list and provides star ratings and bracket-pattern renaming.
 * PhotoEx delegates saving to its ViewModel and takes its bounding box, start point and vector end
 * from the photo's single coordinate. Ratings turns a rating number into a row of black stars and
 * parses filter text into a rating plus a comparison operator. RenameX splits a pattern once at
 * construction and then builds each name from its pieces, keeping one "#" counter across every
 * call on the same instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Linq = System.Linq.Enumerable;
using LanraVia.Geo;
using LanraVia.Localization;

namespace LanraVia.Db
{
    public class PhotoDataExType
    {
        public double Rotation { get; set; }
    }


    public class PhotoEx : IMarkEx
    {
		public PhotoEx(Photo photo, ViewModel viewmodel)
        {
            Viewmodel = viewmodel;
            Mark = photo;
        }

        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Photo;

        public ViewModel Viewmodel { get; set; }
        
        public IMark Mark { get; set; }
        
		public bool Hidden { get; set; }
		
        public string Name2 { get; set; }
        
		public bool IsReadOnly { get; set; }

		public long ID { get; set; }

		public async Task Save(bool full_save)
        {
            Viewmodel.SaveMark(Mark);
        }

        /// <summary>
        /// Clones the wrapped mark and casts it to Photo, but keeps the same ViewModel.
        /// </summary>
        public IMarkEx Clone => new PhotoEx(Mark.Clone as Photo, Viewmodel);

        public LocationArea BoundingBox => new LocationArea(Mark.Coordinate());

        [JsonIgnore]
        public Segments Track { get => new Segments(); set { } }

        public bool NeedRecalc { get; set; }

        public LocationVector Vector { get; set; }
        
        public Coordinate Startpoint => Mark.Coordinate();

        [JsonIgnore]
        public LanraVia.Maps.MouseHit MouseHit { get; set; }
        
        public void SetVectorStart(Coordinate coo)
        {
            // The vector runs from the given coordinate to the photo's own coordinate.
            Vector = new LocationVector(coo, Mark.Coordinate());
        }
    }

    public class Ratings
    {
        public static string blackstar = "★";
        public static string whitestar = "☆";
        public static string checkmark = "✓";

        public static string RatingToString(int rating)
        {
            if (rating == 0)
            {
                return "";
            }
            else
            {
                // A rating of 3 gives "★★★"; a negative rating makes the string constructor throw.
                return new string(blackstar[0], rating);
            }
        }

        public static bool IsRatingFilter(string filter, out int rating, out string comparer)
        {
            comparer = "=";
            // ">=" is tested before ">" and "<=" before "<", so "<=**" yields "<=" and not "<";
            // text with no operator keeps "=".
            var comparers = new List<string>() { ">=", ">", "<=", "<" };
            foreach (var comp in comparers)
            {
                if (filter.Contains(comp))
                {
                    comparer = comp;
                    break;
                }
            }
            
            // Lets "*" be typed for a star; for example "<=**" becomes "<=★★".
            filter = filter.Replace("*", blackstar);
            if (filter == FilterRatings[0])
            {
                rating = 0;
                return true;
            }
            
            var hits = filter.Contains(blackstar) || filter == "0";
            if (hits)
            {
                // Splitting on the star gives one more piece than there are stars: "<=★★" splits
                // into three pieces, so the rating is 2; "0" has no star, so it gives 0.
                rating = filter.Split(blackstar[0]).Length - 1;
                return true;
            }
            rating = 0;
            return false;
        }
        
        public static List<string> FilterRatings { get; } = new List<string>()
        {
            AppResources.NoRating, blackstar, blackstar + blackstar, blackstar + blackstar + blackstar, blackstar + blackstar + blackstar + blackstar
        };
    }
    
    public class RenameX
    {
		private string[] _patterns;
		private string _formatLeadingZeros;
		private int _scounter;

		public RenameX(string pattern, Selection selection)
		{
			// For example "Trip [date] [#]" becomes "Trip ", "date", " ", "#", "", so pieces
			// outside the brackets are copied as written.
			_patterns = pattern.Split('[', ']');
			// The counter's format is derived from the selection's count.
			_formatLeadingZeros = Geo.Units.FormatLeadingZeros(selection.Count);
		}

		public string DoRename(string name, IMarkEx markex)
		{
			// The counter carries on across calls, so each "#" counts 1, 2, 3 over all marks
			// renamed with this pattern.
			ref int scounter = ref _scounter;
			var new_name = "";
			foreach (var p in _patterns)
			{
				switch(p)
				{
					case "date":
						var date = markex.Mark.DatetimeLocal.ToString("yyyy-MM-dd");
						new_name += date;
						break;
					
					case "start":
                        // Nothing is appended when there is no start point.
                        var start = markex.Startpoint;
                        if (start != null)
                        {
                            var date2 = start.Datetime.ToString("yyyy-MM-dd");
                            new_name += date2;
                        }
						break;
					
					case "#":
						// Incremented before formatting, so the first "#" is 1.
						scounter++;
						var counter = scounter.ToString(_formatLeadingZeros);
						new_name += counter;
						break;
					
					default:
						new_name += p;
						break;
				}
			}
			
			return new_name;
		}
	}
}
