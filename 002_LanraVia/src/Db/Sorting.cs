/*
 * Turns sort modes into localized menu labels and back, into SQL ORDER BY clauses, and into
 * in-memory orderings of mark lists. ModeLabel builds labels from the same resource strings that
 * TryParse searches for, so a label it produces can be read back into its mode. OrderBy has
 * clauses only for the name, rating and time modes. The two GetSortedList overloads sort by the
 * same keys, one for wrapped marks and one for plain marks.
 */
namespace LanraVia.Db
{

	using System;
	using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using LanraVia.Localization;

    public class Sorting
	{

		/// <summary>
		/// Position has no label in ModeLabel or TryParse and no clause in OrderBy; only the
		/// GetSortedList overloads order by it.
		/// </summary>
		public enum Mode
		{
			None,
			NameAZ,
			NameZA,
			TimeNewest,
			TimerOldest,
			DistanceToMe,
			Position,
			Rating,
			DistanceToMapCenter
		};



		[MethodImpl(MethodImplOptions.NoInlining)]
        public static string ModeLabel(Mode mode, Mode current)
        {
            // Starts empty so that None and Position fall through the default case with an empty
            // text, which is then still wrapped by the SortBy format below.
            string sort = "";
           
            switch (mode)
            {
                case Mode.NameAZ:
                    sort = AppResources.SortAZ;
                    break;
                case Mode.NameZA:
                    sort = AppResources.SortZA;
                    break;
                case Mode.TimeNewest:
                    sort = AppResources.SortNewer;
                    break;
                case Mode.TimerOldest:
                    sort = AppResources.SortOlder;
                    break;
                case Mode.Rating:
                    sort = AppResources.Rating;
                    break;
                case Mode.DistanceToMe:
                    sort = AppResources.NaviDistanceMe;
                    break;
                 case Mode.DistanceToMapCenter:
                    sort = AppResources.NaviDistanceMapcenter;
                    break;
                default:
                    
                    break;
            }
            // Resource texts that already contain "sort", in any case, are used as they are; every
            // other text, including the empty one, is placed into the SortBy format.
            if (!sort.ContainsCaseInvariant("sort"))
            {
                sort = string.Format(AppResources.SortBy, sort);
            }
            if (mode == current)
            {
                // The checkmark prefix does not stop TryParse from reading the label, because
                // TryParse tests whether the label contains a resource text rather than whether it
                // equals one.
                sort = Ratings.checkmark + " " + sort;
            }
            return sort;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryParse(string modelabel, out Mode mode)
        {
            // The first resource text found inside the label decides the mode, so the order of
            // these checks matters if one resource text contains another. A label that matches
            // none of them yields None and false.
            if (modelabel.ContainsCaseInvariant(AppResources.SortAZ))
            {
                mode = Mode.NameAZ;
            }
            else if (modelabel.ContainsCaseInvariant(AppResources.SortZA))
            {
                mode = Mode.NameZA;
            }
            else if (modelabel.ContainsCaseInvariant(AppResources.SortNewer))
            {
                mode = Mode.TimeNewest;
            }
            else if (modelabel.ContainsCaseInvariant(AppResources.SortOlder))
            {
                mode = Mode.TimerOldest;
            }
            else if (modelabel.ContainsCaseInvariant(AppResources.Rating))
            {
                mode = Mode.Rating;
            }
            else if (modelabel.ContainsCaseInvariant(AppResources.NaviDistanceMe))
            {
                mode = Mode.DistanceToMe;
            }
            else if (modelabel.ContainsCaseInvariant(AppResources.NaviDistanceMapcenter))
            {
                mode = Mode.DistanceToMapCenter;
            }
            else
            {
                mode = Mode.None;
                return false;
            }
            return true;            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string OrderBy(Mode sort)
		{
            // Column names are bracketed. DistanceToMe, DistanceToMapCenter, Position and None
            // return an empty string, so no ordering clause is produced for them.
            switch (sort)
            {
			    case Mode.NameAZ:
				    return "ORDER BY [Name] ASC";
			    case Mode.NameZA:
				    return "ORDER BY [Name] DESC";
			    case Mode.Rating:
				    return "ORDER BY [Rating] DESC";
			    case Mode.TimeNewest:
				    return "ORDER BY [DateTime] DESC";
			    case Mode.TimerOldest:
				    return "ORDER BY [DateTime] ASC";
			    default:
                    return string.Empty;
            }
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IMarkEx> GetSortedList(List<IMarkEx> _data, Mode _sortMode)
        {
            // Stays null only for a value outside the declared enum members, since every declared
            // member has a branch below.
            List<IMarkEx> dat = null;
            if (_sortMode == Mode.NameAZ)
            {
                dat = _data.OrderBy(m => m.Mark.Name).ToList();
            }
            else if (_sortMode == Mode.NameZA)
            {
                dat = _data.OrderByDescending(m => m.Mark.Name).ToList();
            }
            else if (_sortMode == Mode.Rating)
            {
                // Ties in rating fall back to ascending name, so two marks both rated 5 come out
                // in alphabetical order.
                dat = _data.OrderByDescending(m => m.Mark.Rating).ThenBy(m => m.Mark.Name).ToList();
            }
            else if (_sortMode == Mode.TimerOldest)
            {
                // Oldest-first sorts on DatetimeLocal, while newest-first sorts on Created, so the
                // two orders need not be reverses of each other.
                dat = _data.OrderBy(m => m.Mark.DatetimeLocal).ToList();
            }
            else if (_sortMode == Mode.TimeNewest)
            {
                dat = _data.OrderByDescending(m => m.Mark.Created).ToList();
            }
            else if (_sortMode == Mode.Position)
            {
                // Marks that are not IMarkPoint get a null key, and the default comparer places
                // null keys ahead of all others.
                dat = _data.OrderBy(m => (m.Mark as IMarkPoint)?.Pos).ToList();
            }
            else if ((_sortMode == Mode.None) || (_sortMode == Mode.DistanceToMe) || (_sortMode == Mode.DistanceToMapCenter))
            {
                // Hands back the caller's own list instance unsorted, so later changes to the
                // result also change the input.
                dat = _data;
            }
            return dat;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IMark> GetSortedList(IEnumerable<IMark> _data, Mode _sortMode)
        {
            List<IMark> dat = null;
            if (_sortMode == Mode.NameAZ)
            {
                dat = _data.OrderBy(m => m.Name).ToList();
            }
            else if (_sortMode == Mode.NameZA)
            {
                dat = _data.OrderByDescending(m => m.Name).ToList();
            }
            else if (_sortMode == Mode.Rating)
            {
                dat = _data.OrderByDescending(m => m.Rating).ThenBy(m => m.Name).ToList();
            }
            else if (_sortMode == Mode.TimerOldest)
            {
                dat = _data.OrderBy(m => m.DatetimeLocal).ToList();
            }
            else if (_sortMode == Mode.TimeNewest)
            {
                dat = _data.OrderByDescending(m => m.Created).ToList();
            }
            else if (_sortMode == Mode.Position)
            {
                dat = _data.OrderBy(m => (m as IMarkPoint)?.Pos).ToList();
            }
            else if ((_sortMode == Mode.None) || (_sortMode == Mode.DistanceToMe) || (_sortMode == Mode.DistanceToMapCenter))
            {
                // Unlike the other overload, this always builds a new list, even for the modes
                // that keep the input order.
                dat = _data.ToList();
            }
            return dat;
        }

    }

}
