/*
 * Edits tracks and routes held in a Selection: it thins out points, joins, reverses, cuts,
 * converts between tracks and routes, derives speed and course, and fetches elevations. The async
 * entry points run their loops through Task.Run and change the passed marks in place. They gather
 * results in captured locals that are read only after the await. Whenever a track's Segments are
 * replaced or altered, StatsManager.UpdateTrackStatistic is called to recompute the mark's
 * statistics. The count-based reduction relies on a private binary search that turns a point limit
 * into a meter tolerance for Segments.Reduced.
 */
using LanraVia.Db;
using LanraVia.Db.Statistic;
using LanraVia.Dems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanraVia.Geo
{
	public class TrackProzessor
	{
		/// <summary>
		/// Points limits a track by point count; the other modes map to a meter tolerance in
		/// ReduceAsync: Fine 1 m, Medium 10 m, Low 30 m, User the caller's usermeters.
		/// </summary>
		public enum ReduceMode
		{
			Points,
			Low,
			Medium,
			Fine,
			User
		}


		public static async Task<string> ReduceAsync(Selection selection, ReduceMode mode, int points, int usermeters)
		{
			// Points yields 0 here, but that branch never reads reducemeters.
			double reducemeters = mode == ReduceMode.Fine ? 1 : mode == ReduceMode.Medium ? 10 : mode == ReduceMode.Low ? 30 : mode == ReduceMode.User ? usermeters : 0;
			string summary = string.Empty;

			// The per-mark result strings are discarded; summary collects each mark's Summary
			// after its statistics have been refreshed.
			await Task.Run(() =>
			{
				foreach (IMarkEx m in selection)
				{
					if (mode == ReduceMode.Points)
					{
						string result;
						ReduceToMaxpoints(m, points, out result);
					}
					else
					{
						string result;
						Reduce(m, reducemeters, out result);
					}

					// Every selected mark is treated as a TrackEx here.
					StatsManager.UpdateTrackStatistic(m.Mark, (m as TrackEx).Track);
					HelperX.AddLine(ref summary, m.Mark.Summary);
				}
			});

			return summary;
		}

		public static void ReduceToMaxpoints(IMarkEx markex, int maxpoints, out string result)
		{
			// A mark with Id 0 uses its in-memory Track; any other Id fetches the segments from
			// the viewmodel.
			Segments contentTrxContent = markex.Mark.Id == 0 ? markex.Track : markex.Viewmodel.GetSegments(markex.Mark);
			Segments contentTr2Content = ReduceToMaxpoints(contentTrxContent, maxpoints);

			// Null means the track already has no more than maxpoints points, so it is left
			// unchanged.
			if (contentTr2Content != null)
			{
				contentTr2Content.RenumberPos();
				((TrackEx)markex).Track = contentTr2Content;

				result = string.Format("{0}: {1}->{2}", markex.Mark.Name, Units.FormatInt1000(contentTrxContent.CountPoints), Units.FormatInt1000(contentTr2Content.CountPoints));
			}
			else result = "cant reduce";
		}

		public static void Reduce(IMarkEx markex, double meters, out string result)
		{
			// Segments.Reduced takes its tolerance in degrees, so the meter value is converted
			// first.
			double bound = Calculations.MeterToDegree(meters);

			Segments contentTrxContent = markex.Mark.Id == 0 ? markex.Track : markex.Viewmodel.GetSegments(markex.Mark);

			Segments contentTr2content = contentTrxContent.Reduced(bound);
			contentTr2content.RenumberPos();
			((TrackEx)markex).Track = contentTr2content;

			result = string.Format("{0}: {1}->{2}", markex.Mark.Name, Units.FormatInt1000(contentTrxContent.CountPoints), Units.FormatInt1000(contentTr2content.CountPoints));
		}

		/// <summary>
		/// Binary search over a tolerance between 10 m and 200000 m. Example with maxpoints 1000:
		/// the first try is 100005 m; if that leaves 50 points, bmax drops to 100005 and the next
		/// try is 50007.5 m. The search stops on an exact count or once the interval on the needed
		/// side is 1 m or less, so the result can be slightly above or below maxpoints. If even 10
		/// m leaves too many points, the result stays above the limit.
		/// </summary>
		private static Segments ReduceToMaxpoints(Segments t0, int maxpoints)
		{
			// Callers either test for this null or check the count before calling.
			if (t0.CountPoints <= maxpoints) return null;
			double bmin = 10;
			double bmax = 200000;

			// binary search for right b
			double b;
			double bound;
			Segments t2;
			do
			{
				b = (bmin + bmax) / 2;
				bound = Calculations.MeterToDegree(b);
				t2 = t0.Reduced(bound);

				if (t2.CountPoints > maxpoints && (b - bmin > 1)) bmin = b;         // increas bmin
				else if (t2.CountPoints < maxpoints && (bmax - b > 1)) bmax = b;    // decrease bmax
				else break;
			} while (true);

			return t2;
		}

		

		public static async Task<IMarkEx> JoinTracksAsync(Selection selection)
		{
			IMarkEx newtrackex = null;

			await Task.Run(() =>
			{
				// The first selected mark is cloned to carry the joined track, and its category is
				// copied from the first item. Each mark's Track is then added in selection order.
				newtrackex = selection.MarkExFirstItem.Clone;
				Track newtrack = newtrackex.Mark as Track;
				newtrack.IdCat = selection.MarkFirstItem.IdCat;
				newtrack.Name = "Joined track " + selection.ToString();
				newtrack.Info = "Joined from:\n" + string.Join(", ", selection.Select(m => m.Mark.Name));
				Segments s1 = new Segments();

				foreach (IMarkEx m in selection)
				{
					s1.Add(m.Track);
				}

				newtrackex.Track = s1;
				StatsManager.UpdateTrackStatistic(newtrack, s1);
			});

			return newtrackex;
		}

		public static async Task<bool> RevertTrack(Selection selection)
		{
			await Task.Run(() =>
			{
				foreach (TrackEx t in selection)
				{
					// Each segment is reversed in place and inserted at index 0, so the segment
					// order is reversed as well. After reversal the new first point gets Fp true
					// and the new last point Fp false. Empty segments are moved but not touched.
					Segments contentTr = new Segments();

					foreach (Segment tseg in t.Track)
					{
						if(tseg.Count > 0)
						{ 
							tseg.Reverse();
							(tseg.Last() as Trackpoint).Fp = false;
							(tseg.First() as Trackpoint).Fp = true;
						}
						contentTr.Insert(0,tseg);
					}

					t.Track = contentTr;
					StatsManager.UpdateTrackStatistic(t.Mark, t.Track);
				}
			});

			return true;
		}

		public static async Task<Selection> ToRoute(Selection trackselection)
		{
			Selection newroutex = new Selection();

			// Task.Run unwraps the async lambda's task, so the outer await also waits for every
			// ApplyAndCalcOffroadProfile call.
			await Task.Run(async () =>
			{
				foreach (TrackEx t in trackselection)
				{
					if (t == null) continue;

					Route r = new Route();
					r.Info = t.Mark.Info;
					r.Name = t.Mark.Name;
					RouteEx rx = new RouteEx(r);

					foreach (Segment s in t.Track)
					{
						// Only the coordinate of each track point is carried over into a route
						// waypoint.
						foreach (IMarkPoint p in s) rx.AddRouteWp(new RouteWaypoint() { Coordinate = p.Coordinate }, true);
					}

					// add offroad-profiles
					await rx.ApplyAndCalcOffroadProfile(null);

					newroutex.Add(rx);
				}
			});

			return newroutex;
		}

		public static async Task<Selection> ToRoute(Selection trackselection, int maxpoints)
		{
			Selection newroutex = new Selection();

			await Task.Run(async () =>
			{
				foreach (TrackEx t in trackselection)
				{
					if (t == null) continue;

					// Tracks over the limit are reduced by the binary search; the original Track
					// itself is not modified.
					Segments segments = t.Track.CountPoints <= maxpoints ? t.Track : ReduceToMaxpoints(t.Track, maxpoints);

					Route r = new Route();
					r.Info = t.Mark.Info;
					r.Name = t.Mark.Name;
					RouteEx rx = new RouteEx(r);

					foreach (Segment s in segments)
					{
						foreach (IMarkPoint p in s) rx.AddRouteWp(new RouteWaypoint() { Coordinate = p.Coordinate }, true);
					}

					// add offroad-profiles
					await rx.ApplyAndCalcOffroadProfile(null);

					newroutex.Add(rx);
				}
			});

			return newroutex;
		}

		/// <summary>
		/// The default of int.MaxValue means no reduction. Routes that are null or flagged
		/// NeedRecalc are skipped, and points keep only their coordinates.
		/// </summary>
		public static async Task<Selection> ToTrack(Selection routeselection, int maxpoints = int.MaxValue)
		{
			Selection newtrackex = new Selection();

			await Task.Run(() =>
			{
				foreach (RouteEx r in routeselection)
				{
					if (r == null || r.NeedRecalc) continue;

					Track t = new Track();
					t.Info = r.Mark.Info;
					t.Name = r.Mark.Name;
					TrackEx tx = new TrackEx(t, null);
					Segments contentTr = new Segments();

					foreach (Segment s in r.Track.CountPoints <= maxpoints ? r.Track : ReduceToMaxpoints(r.Track, maxpoints))
					{
						foreach (IMarkPoint p in s) contentTr.AddPoint(new Trackpoint() { Coordinate = p.Coordinate });
					}

					StatsManager.UpdateTrackStatistic(t, contentTr);
					tx.Track = contentTr;
					newtrackex.Add(tx);
				}
			});

			return newtrackex;
		}

		static public async Task<bool> CalcSpeedCourse(Selection selection)
		{
			await Task.Run(() =>
			{
				foreach (IMarkEx t in selection)
				{
					foreach (Segment segment in t.Track)
					{
						for (int i = 0; i < segment.Count; i++)
						{
							try
							{
								IMarkPoint p = segment[i];
								// Course points toward the next point, and the last point repeats
								// the previous course. Speed is in m/s from the previous point
								// times 3.6, so 10 m/s becomes 36 km/h.
								if (i < segment.Count - 1) p.Course = Calculations.CalcCourse(p.Coordinate, segment[i + 1].Coordinate);
								else p.Course = segment[i - 1].Course;

								if (i > 0) p.Speed = Calculations.CalSpeedMeterSec(segment[i - 1].Coordinate, p.Coordinate) * 3.6;
								else p.Speed = 0;
							}
							catch (Exception)
							{ }
						}
					}

					StatsManager.UpdateTrackStatistic(t.Mark, t.Track);
				}
			});

			return true;
		}
		static public async Task<int> CloseFpsAsync(Selection selection)
		{
			int c = 0;

			await Task.Run(() =>
			{
				foreach (TrackEx t in selection)
				{
					// Statistics are refreshed only for tracks where CloseAllFps reports changes;
					// the returned count is the sum over all tracks.
					int n = t.Track.CloseAllFps();
					if (n > 0)
					{
						StatsManager.UpdateTrackStatistic(t.Mark, t.Track);
					}
					c += n;
				}
			});
			return c;
		}

		static public async Task<string> ElevationOnlineAsync(Selection selection)
		{
			string result = string.Empty;
			await Task.Run(async () =>
			{
				foreach (IMarkEx m in selection)
				{
					// The loop stops at the first failed elevation lookup, so marks after it are
					// not processed. An empty result means every lookup succeeded.
					if (await DemTools.GetElevations(m.Track) == false)
					{ result = "Error reading from Bing"; break; }
					else
					if (m is TrackEx) StatsManager.UpdateTrackStatistic(m.Mark, m.Track);
				}
			});

			return result;
		}

		/// <summary>
		/// cut in two tracks at the given point
		/// </summary>
		/// <param name="trx1"></param>
		/// <param name="atpoint"></param>
		/// <returns></returns>
		static public TrackEx Cut(TrackEx trx1, Trackpoint atpoint)
		{
			// The point whose Id matches atpoint is cloned into both halves, so it ends the first
			// part and starts the second. If no Id matches, every point goes into the first part
			// and the second part stays empty. The second mark is cloned before "-1" is appended,
			// so the two names become name-1 and name-2.
			Segments segments1 = new Segments();
			Segments segments2 = new Segments();

			bool first = false;
			for (int n = 0; n < trx1.Track.CountPoints; n++)
			{
				Trackpoint pt = trx1.Track.GetPoint(n) as Trackpoint;
				if (pt.Id == atpoint.Id)
				{
					first = true;
					segments1.AddPoint(pt.Clone as Trackpoint);
				}

				if (first)
				{
					segments2.AddPoint(pt.Clone as Trackpoint);
				}
				else
				{
					segments1.AddPoint(pt.Clone as Trackpoint);
				}
			}

			trx1.Track = segments1;
			StatsManager.UpdateTrackStatistic(trx1);

			IMark m2 = trx1.Mark.Clone;

			trx1.Mark.Name += "-1";
			m2.Name += "-2";
			m2.IdCat = trx1.Mark.IdCat;

			TrackEx trx2 = new TrackEx(m2 as Track, trx1.Viewmodel);

			trx2.Track = segments2;
			StatsManager.UpdateTrackStatistic(trx2);

			return trx2;
		}

		static public RouteEx Cut(RouteEx rtx1, RouteWaypoint atpoint)
		{
			List<RouteWaypoint> poly1 = new List<RouteWaypoint>();
			List<RouteWaypoint> poly2 = new List<RouteWaypoint>();

			bool first = false;

			// Works like the track version, cloning the matching waypoint into both lists, but no
			// statistics are updated.
			for (int n = 0; n < rtx1.RWPs.Count; n++)
			{
				RouteWaypoint pt = rtx1.RWPs[n];
				if (pt.Id == atpoint.Id)
				{
					first = true;
					poly1.Add(pt.Clone as RouteWaypoint);
				}

				if (first)
				{
					poly2.Add(pt.Clone as RouteWaypoint);
				}
				else
				{
					poly1.Add(pt.Clone as RouteWaypoint);
				}
			}

			rtx1.RWPs = poly1;

			IMark m2 = rtx1.Mark.Clone;

			rtx1.Mark.Name += "-1";
			m2.Name += "-2";
			m2.IdCat = rtx1.Mark.IdCat;

			RouteEx rtx2 = new RouteEx(m2 as Route, rtx1.Viewmodel);
			rtx2.RWPs = poly2;

			return rtx2;
		}


		static public void JoinTracks(TrackEx trx1, Trackpoint frompoint, TrackEx trx2, Trackpoint topoint)
		{
			// trx2's points are moved into trx1 without cloning. Example: trx2 is A,B,C with
			// topoint C, so they are visited as C,B,A. If frompoint is trx1's first point, each is
			// inserted at 0, giving A,B,C followed by trx1. Otherwise they are appended, giving
			// trx1 followed by C,B,A. Either way C adjoins frompoint.
			int n = trx2.Track.CountPoints;

			// both streams have to be build together(t1;t2) so we have to reverse t2 for better joining
			bool reverse = topoint.Coordinate.Equals(trx2.Track.LastPoint);
			bool startfromend = frompoint.Coordinate.Equals(trx1.Track.FirstPoint);

			for (int i = 0; i < n; i++)
			{
				IMarkPoint tp = reverse ? trx2.Track.GetPoint(n - i - 1) : trx2.Track.GetPoint(i);

				// dont fragment again the first and last point
				if (Coordinate.IsLatLonAltClose(tp.Coordinate, frompoint.Coordinate, 0.0001, 1) || Coordinate.IsLatLonAltClose(tp.Coordinate, topoint.Coordinate, 0.0001, 1))
				{
					(tp as Trackpoint).Fp = false;
				}

				// Points within the tolerances 0.0001 and 1 of either junction point get Fp
				// cleared before being inserted.
				if (startfromend) trx1.Track.InsertPoint(tp as Trackpoint, 0);
				else trx1.Track.AddPoint(tp as Trackpoint);
			}

			StatsManager.UpdateTrackStatistic(trx1);
		}


		static public void JoinRoutes(RouteEx rtx1, RouteWaypoint frompoint, RouteEx rtx2, RouteWaypoint topoint)
		{
			// Follows the same reverse and insert-at-front logic as JoinTracks, but it leaves Fp
			// flags alone and updates no statistics.
			int n = rtx2.RWPs.Count;

			// both streams have to be build together(t1;t2) so we have to reverse t2 for better joining
			bool reverse = topoint.Coordinate.Equals(rtx2.RWPs.Last().Coordinate);
			bool startfromend = frompoint.Coordinate.Equals(rtx1.RWPs.First().Coordinate);

			for (int i = 0; i < n; i++)
			{
				RouteWaypoint tp = reverse ? rtx2.RWPs[n - i - 1] : rtx2.RWPs[i];

				if (startfromend) rtx1.RWPs.Insert(0, tp);
				else rtx1.RWPs.Add(tp);
			}
		}
	}
}
