/*
 * Holds the outcome of a search: the matched marks, an optional address, error text and flags, and
 * it turns these into a user-facing status line. Partial results can be merged into one object
 * with Join. PrepareStatus reads Done, the cancel flag, the error and the mark count, so those
 * should be set first. SortDistance gives each mark a vector to a center point, sorts by distance
 * and can trim the list by radius.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;

namespace LanraVia.Portal
{
	public class SearchResults
	{
		#region Data

		public string ErrorMessage;
		public Address Address;
		public List<IMarkEx> Marks;
		public bool Done;
		public bool MaybeMoreHits;
		public string Status;
		public eSortResult Sort;
		public string Suffix;
		public object Tag;
		bool searchWasCancelled;
		bool orderByDist;
		double radiusMeter;

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SearchResults()
		{
			Sort = eSortResult.None;
			ErrorMessage = null;
			Address = null;
			Marks = new List<IMarkEx>();
			Status = "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Join(SearchResults result)
		{
			// Marks with ID 0 are always added. A mark with any other ID is skipped if one with
			// the same ID is already present. MaybeMoreHits is only ever raised here, never
			// cleared, and a non-empty incoming error replaces the current one.
			if (result.Marks != null)
				foreach (var mark in result.Marks)
					if (mark.ID == 0 || !Marks.Exists(x => x.ID == mark.ID))
						Marks.Add(mark);
			if (result.MaybeMoreHits)
				MaybeMoreHits = true;
			if (!string.IsNullOrEmpty(result.ErrorMessage))
				ErrorMessage = result.ErrorMessage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void PrepareStatus(int radius_meter)
		{
			// The resource must split into at least five pieces: 0 while searching, 1 for no hits,
			// 2 for one hit, 3 for several, and 4 placed before the radius.
			string[] status = AppResources.FindHits.Split('|');
			if (!Done)
				Status = status[0];
			else if (SearchWasCancelled)
				Status = "Cancelled";
			else if (!NoError)
				Status = ErrorMessage;
			else
			{
				// For example, three marks pick piece 3 and format it with 3.
				Status = Marks.Count == 0 ? status[1] : string.Format(status[Marks.Count == 1 ? 2 : 3], Marks.Count);
				if (radius_meter > 0)
					Status += " " + status[4] + " " + Units.ToStringDist(radius_meter, false, false, false, false);
				if (MaybeMoreHits)
					Status += string.Format(AppResources.FindTooMuch, "");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveFromDeletedTables()
		{
			// The list is replaced by a new filtered list, not edited in place.
			var res = Marks.Where(m => !m.IsFromDeletedTable());
			Marks = res.ToList();
		}

		public bool NoError
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return string.IsNullOrEmpty(ErrorMessage); }
		}

		public bool HasError
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return !string.IsNullOrEmpty(ErrorMessage); }
		}

		public bool HasResult
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Marks.Count > 0 || Address != null; }
		}

		public bool SearchWasCancelled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get{return searchWasCancelled;}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set{searchWasCancelled = value;}
		}

		public bool OrderByDist
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get{return orderByDist;}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set{orderByDist = value;}
		}

		public double RadiusMeter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get{return radiusMeter;}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set{radiusMeter = value;}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SortDistance(Coordinate center)
		{
			if (HasResult)
			{
				try
				{
					foreach (var mark in Marks)
						if (mark is IMarkWithPointsEx)
						{
							Coordinate closest = null;
							double distance;
							var track = (mark as IMarkWithPointsEx).Track;
							// A track mark's vector points to its closest track point. If there is
							// no track or no closest point, its previous Vector is kept.
							track?.ClosestPoint(center, out distance, out closest);
							if (closest != null)
								mark.Vector = new LocationVector(closest, center);
						}
						else
							mark.Vector = new LocationVector(mark.Coordinate(), center);
					SearchTools.SortResult(this, eSortResult.Distance);
					// Trimming runs after sorting, so the order is kept. With RadiusMeter 500,
					// marks closer than 1000 m remain.
					if (RadiusMeter > 0)
						Marks = Marks.Where(m => m.Vector.Distance < RadiusMeter * 2).ToList();
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
