/*
 * Holds the live state of one navigation session: the route result, the texts and distances for
 * the next maneuver and the destination, lost-route tracking, announcement flags, autozoom and the
 * statistics values. Most members are public fields that callers read and write directly. A few
 * setters have side effects: assigning ResultSummaries derives the route count and first summary,
 * and LostRoute counts reports instead of storing them. Clear resets the flags, the lost-route
 * state, arrival, autozoom and TrpPointsToGo, and leaves texts, distances and indices untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LanraVia.Db;
using LanraVia.Db.Statistic;

namespace LanraVia.Navi;

public class NaviStatus : IStatistic
{
    /// <summary>
    /// Each read creates a new instance with only ResultOk set to false, so callers never share or
    /// mutate a common empty object.
    /// </summary>
    public static NaviStatus Empty { [MethodImpl(MethodImplOptions.NoInlining)]get { return new NaviStatus() { ResultOk = false }; } }

    public bool ResultOk { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

    private bool _busy;

    public bool IsBusy { [MethodImpl(MethodImplOptions.NoInlining)]get { return _busy; } [MethodImpl(MethodImplOptions.NoInlining)]set { _busy = value; } }

    private List<string> _resultSummaries;

    /// <summary>
    /// The setter also sets RoutesCount and ResultSummary. It needs a non-null list with at least
    /// one entry: a null value fails at Count, and an empty list makes First() throw
    /// InvalidOperationException after the field is already assigned.
    /// </summary>
    public List<string> ResultSummaries { [MethodImpl(MethodImplOptions.NoInlining)]get { return _resultSummaries; } [MethodImpl(MethodImplOptions.NoInlining)]set { _resultSummaries = value; RoutesCount = value.Count; ResultSummary = _resultSummaries.First(); } }

    public int RoutesCount { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

    public MoreData MoreData { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

    public string ResultSummary { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

    private string _nextDistanceText;

    public string NextDistanceText { [MethodImpl(MethodImplOptions.NoInlining)]get { return _nextDistanceText; } [MethodImpl(MethodImplOptions.NoInlining)]set { _nextDistanceText = value; } }

    /// <summary>
    /// Error-state is derived only from the Error field; setting Error to null clears it.
    /// </summary>
    public bool IsError { [MethodImpl(MethodImplOptions.NoInlining)]get { return Error != null; } }

    public eManeuver Symbol;

    public double SymbolRotation;

    public string NextInfo1;
    public string NextInfo2;
    public string NextInfo3;

    public bool OffroadNavi;

    public int RoundaboutExit;

    public string NextDirectionText;

    public string DestDistanceText;

    public string DestArrivalText;

    public string DestArrivalTextShort;

    public Exception Error;

    public bool Arrived;

    private int _lostcount;
    /// <summary>
    /// Setting LostRoute to true increments a counter, and it reads true only when the counter is
    /// above 1. For example, true then true gives 2, so the route is lost, while true, false, true
    /// gives 1, so it isn't. Setting false resets the counter and both LostBack values.
    /// </summary>
    public bool LostRoute { [MethodImpl(MethodImplOptions.NoInlining)]get { return _lostcount > 1; } [MethodImpl(MethodImplOptions.NoInlining)]set { if (value == true) _lostcount++; else { _lostcount = 0; LostBackDist = 0; LostBackCourse = 0; } } }

    public double LostBackDist;
    public double LostBackCourse;

    public bool NeedImmidiateRecalc = false;

    public int NextManeuverIndex = 0;
    public int LastRwpPosPassed = 0;

    public String Blabla;
    public bool DontTalk;

    public double NextDistMeter;

    public double DestDistMeter;

    public double TotalDistMeter0;

    public double TotalDistMeter;

    public double DistanceTravelledRoadbookMeter;

    public double NextSeconds;

    public double DestSeconds;

    public double TotalSeconds;

    public double NextBearingDegree;

    public int NextTrpIndex;

    public float MinAutozoom;

    public float Autozoom;

    public bool SayitNow = true;

    /// <summary>
    /// Clear resets every one of these bs_ flags to false.
    /// </summary>
    public bool bs_jetzt;

    public bool bs_100;

    public bool bs_500;

    public bool bs_1000;

    public bool bs_2000;

    public bool bs_offroute;

    public bool bs_wrongdirection;

    public bool bs_closetodest;

    public bool navi_wrongdirection = false;

    public double AutozoomAreaWidth;

    public bool NeedStartZoom;

    /// <summary>
    /// This starts at int.MaxValue, which is the same value that Clear restores.
    /// </summary>
    public int TrpPointsToGo = int.MaxValue;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Clear()
    {
        _lostcount = 0;

        bs_jetzt = false;
        bs_100 = false;
        bs_500 = false;
        bs_1000 = false;
        bs_2000 = false;
        bs_offroute = false;
        bs_wrongdirection = false;
        bs_closetodest = false;
        // Going through the setter also zeroes LostBackDist and LostBackCourse, which the direct
        // _lostcount reset above doesn't do.
        LostRoute = false;
        navi_wrongdirection = false;
        Arrived = false;

        // Autozoom is reset to 15, while MinAutozoom, NeedStartZoom and AutozoomAreaWidth keep
        // their values.
        Autozoom = 15;

        TrpPointsToGo = int.MaxValue;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitFromRoute(RouteEx route)
    {
    }

    public double LengthMeters { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

    public double DurationSeconds { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

    public DateTime StartTime { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

    public int CountPoints { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

    public Statistics Statistics { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

    public string StatisticsXml { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
}
