using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LanraVia.Geo;


namespace LanraVia.Xy
{
	/// <summary>
	///     Eine beliebige Zahl von Kurven kann in einem kartesischen Koordinatensystem dargestellt werden.
	///     Die Achsenbeschriftung wird automatisch generiert.
	///     Die Kurven werden als Punkte-geometrie dargestelllt
	/// </summary>
	public class Diagram
	{
		private DiagramPart _xaxis;
		private DiagramPart _yaxis;
		private DiagramPart _graph;

		/// <summary>
		/// Konstruktor.
		/// Breite und Höhhe des Schaubildes
		/// </summary>
		/// <param name="width_yaxis"></param>
		/// <param name="width_graph"></param>
		/// <param name="height_graph"></param>
		/// <param name="height_xaxis"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Diagram(double width_yaxis,double width_graph, double height_graph, double height_xaxis)
		{
			// The y-axis strip sits left of the plot and shares its height; the x-axis strip sits
			// below the plot and shares its width. With widths 40 and 300 and heights 200 and 30,
			// the plot spans x 40 to 340 and the x-axis starts at y 200.
			_yaxis = new DiagramPart(0,0,width_yaxis,height_graph);
			_graph = new DiagramPart(width_yaxis, 0, width_graph, height_graph);
			_xaxis = new DiagramPart(width_yaxis, height_graph, width_graph, height_xaxis);
		}

		/// <summary>
		/// Liefert die Punkte einer Kurve in UI-Koordinaten
		/// </summary>
		/// <param name="curve"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public double[,] GetCurvePoints(Curve curve)
		{
			// All curve geometry is computed against the plot part only, so axis strip sizes never
			// shift the points.
			return curve.GetCurvePoints(_graph);
		}

        /// <summary>
        /// Liefert die Segmente einer Kurve in UI-Koordinaten
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public Segments GetCurveSegments(Curve curve)
		{
			var s = curve.GetCurveSegment(_graph);
			// A single curve is wrapped as a one-element Segments collection so callers can handle
			// one or many segments alike.
			return new Segments() { s };
		}


		/// <summary>
		/// Liefert die Beschriftung der X-Achse
		/// </summary>
		/// <param name="curve"></param>
		/// <param name="factor"></param>
		/// <param name="no_units"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<AxisLabel> GetLabelsX( Curve curve, double factor=1.0, bool no_units=true)
		{
			return curve.GetLabelsX(_xaxis, factor,no_units);
		}

		/// <summary>
		/// Liefert die Beschriftung der yAchse einer Kurve
		/// 
		/// </summary>
		/// <param name="curve"></param>
		/// <param name="factor">wird verwendet um Einheiten umzurechnen</param>
		/// <param name="no_units">wenn False, zeigt die Y-Achse den Be-griff mit Einheit</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<AxisLabel> GetLabelsY( Curve curve, double factor=1.0, bool no_units=true)
		{
			return curve.GetLabelsY(_yaxis, factor,no_units);
		}


		/// <summary>
		/// Fragt Infos zu den Kordinaten ab
		/// 
		/// </summary>
		/// <param name="curve"></param>
		/// <param name="uix"></param>
		/// <param name="uiy"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CurvePointInfo GetCurvePointInfo(Curve curve, double uix, double uiy)
		{
			// Only the x position picks the point; uiy is not used for a single curve.
			var info = curve.GetCurvePointInfo(uix, _graph);
			// The name is cleared so the single-curve readout shows just the two labels.
			info.Name = null;
			return info;
		}

		/// <summary>
		/// Fragt Infos zu den Kordinaten ab
		/// 
		/// </summary>
		/// <param name="curves"></param>
		/// <param name="uix"></param>
		/// <param name="uiy"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CurvePointInfo GetCurvePointInfo(List<Curve> curves, double uix, double uiy)
		{
			// One curve takes the single-curve path, which also clears the name.
			if (curves.Count == 1)
			{
				return GetCurvePointInfo(curves.First(), uix,uiy);
			}

			var infos = curves.Select(c => c.GetCurvePointInfo(uix, _graph));
			// Starts at int.MaxValue so the first curve always wins; with an empty list the
			// default info with Ok false is returned.
			var md = int.MaxValue;
			CurvePointInfo info = new CurvePointInfo();
			foreach (var i in infos)
			{
				// The mouse y is flipped against the plot height before comparing, so uiy counts
				// from the top while UiY counts from the bottom. The difference is truncated to
				// int, so curves closer than one unit tie and the earlier one is kept.
				var dif = Math.Abs((int)(i.UiY - (_graph.Height - uiy)));
				if (dif < md)
				{
					md = dif;
					info = i;
				}
			}
			return info;
		}

		/// <summary>
		/// Liefert Info zu einem Punkt aus dem Schaubild
		/// </summary>
		/// <param name="curve"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CurvePointInfo GetCurvePointInfoIndex(Curve curve, int index)
		{
			return curve.GetCurvePointInfoIndex(index, _graph);
		}

		/// <summary>
		/// Aktualisiert den Cursor einer Kurve für das Schaubild
		/// </summary>
		/// <param name="curve"></param>
		/// <param name="cursor"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateCursor(Curve curve, ref CurvePointInfo cursor)
		{
			curve.UpdateCursor(ref cursor, _graph);
		}


	}
}
