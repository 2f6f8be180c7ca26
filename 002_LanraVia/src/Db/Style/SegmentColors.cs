/*
 * Picks and builds the per-segment color scheme for a track mark from the segment-color bits in
 * its style flags, and answers questions about those bits. Create is the one factory for schemes.
 * GetLegend calls it without an OpenGL context to read the legend. GetTooltipValue reads the same
 * flags from a point's parent line to describe the value behind that point's color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using LanraVia.Geo;
using EnumsConsts = LanraVia.Db.EnumsConsts;

namespace LanraVia.Db.Style
{
	public class SegmentColors
	{
		/// <summary>
		/// Returns true when segmentcolors holds a scheme afterwards. Only a non-null empty list
		/// stops it early; a null list still reaches the flag checks. Flags are tested in a fixed
		/// order and the first set one wins, so a style with both the speed and pace bits gets
		/// SpeedColors.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Create(IMark mark, Segments segments, bool render_ogl_context, ref ISegmentColors segmentcolors)
		{
			if (segmentcolors!= null) // created once for IRenderOgl needs additional effort, so keep it there for reuse from IRenderMetafile
			{
				return true;
			}
			if (segments?.Count == 0)
			{
				return false;
			}
			if (UseSegmentColor(mark) == false)
			{
				return false;
			}
			var flagsstyle = (EnumsConsts.eFlagsStyle)(mark as IMarkStyle).Flagstyle;
			// Pace, heart rate and cadence are scaled between the mark's own statistic minimum and
			// maximum (pace from the fastest to the slowest speed).
			var stats = (mark as Statistic.IStatistic)?.Statistics ?? new Statistic.Statistics();
			if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsAltitude))
			{
				segmentcolors = new AltitudeColors(mark, segments, render_ogl_context);
				return true;
			}
			if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsSpeed))
			{
				segmentcolors = new SpeedColors(mark, segments, render_ogl_context);
				return true;
			}
			if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsPace))
			{
				segmentcolors = new PaceColors(mark, segments, render_ogl_context, (float)Units.SpeedToPace(stats.SpeedMax), (float)Units.SpeedToPace(stats.SpeedMin));
				return true;
			}
			if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsHeartbeats))
			{
				segmentcolors = new HeartbeatsColors(mark, segments, render_ogl_context, stats.HeartbeatsMin, stats.HeartbeatsMax);
				return true;
			}
			if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsCadence))
			{
				segmentcolors = new CadenceColors(mark, segments, render_ogl_context, stats.StepsMin, stats.StepsMax);
				return true;
			}
			if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsSurface))
			{
				segmentcolors = new SurfaceColors(mark, segments, render_ogl_context);
				return true;
			}
			if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsTemperature))
			{
				segmentcolors = new TemperatureColors(mark, segments, render_ogl_context);
				return true;
			}
			// None of the listed bits is set, so segmentcolors stays null even though
			// UseSegmentcolors is on.
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<Tuple<float, int>> GetLegend(IMarkEx markex)
		{
			// Starting from null keeps Create from taking its reuse shortcut, so each call builds
			// a fresh scheme; null comes back when Create declines.
			ISegmentColors segmentcolors = null;
			Create(markex.Mark, markex.Track, false, ref segmentcolors); // without ogl stuff
			if (segmentcolors == null)
			{
				return null;
			}
			return segmentcolors.LegendValueColors;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool UseSegmentColor(IMark mark)
		{
			return (mark as IMarkStyle).Flagstyle.IsFlagSet((int)EnumsConsts.eFlagsStyle.UseSegmentcolors);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool HasSegmentColor(IMark mark)
		{
			// True when any bit of the Segmentcolors mask is set, whether or not UseSegmentcolors
			// is on; UseSegmentColor tests that separate switch.
			return ((mark as IMarkStyle).Flagstyle & (int)EnumsConsts.eFlagsStyle.Segmentcolors) != 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetTooltipValue(IMarkEx markex)
		{
			var mark = (markex as IMarkPointEx)?.Parent?.Mark as IMarkStyle; // segment colors are in MarkLine
			if (mark == null)
			{
				return string.Empty;
			}
			// The parent line's flags choose which value to show, and the point's own fields
			// supply it; heart rate and cadence read Trackpoint fields.
			var markpoint = markex.Mark as IMarkPoint;
			var tooltip = string.Empty;
			var flagsstyle = (EnumsConsts.eFlagsStyle)mark.Flagstyle;
			// Uses the same priority order as Create, so the text names the value that colored the
			// line; temperature and any other style leave it empty.
			if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsAltitude))
			{
				tooltip = Localization.AppResources.ParameterAlt + " " + markpoint.Alt.ToStringAlt();
			}
			else if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsSpeed))
			{
				tooltip = Localization.AppResources.ParameterSpeed + " " + markpoint.Speed.ToStringSpeed();
			}
			else if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsPace))
			{
				tooltip = "Pace (min/km) " + Units.ToStringPace(markpoint.Speed);
			}
			else if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsHeartbeats))
			{
				tooltip = Localization.AppResources.TextHeartbeats + " " + (markpoint as Trackpoint).HeartBeatsPerMinute.ToString();
			}
			else if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsCadence))
			{
				tooltip = Localization.AppResources.Cadenz + " " + (markpoint as Trackpoint).StepsPerMinute.ToString();
			}
			else if (flagsstyle.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsSurface))
			{
				tooltip = "Road surface from osm todo";
			}
			return tooltip;
		}
	}
}
