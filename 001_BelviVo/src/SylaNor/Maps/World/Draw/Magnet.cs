/*
 * Snaps the cursor to map objects and moves a highlight waypoint to the snap location. Snap,
 * called on mouse moves, prefers the first point object in the hit list and remembers it. Failing
 * that, it projects onto the hit segment of the first track. ApplySnappedPoint and
 * CopySnappedCoordinate later copy the remembered point into new data, and they change nothing
 * after a segment snap or after no snap.
 */
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Maps;
using System;
using System.Collections.Generic;

namespace SylaNor.Maps.World.Draw
{
    public class Magnet
    {
        private WaypointEx _highlightMark;

        /// <summary>
        /// Set only when Snap lands on a point object, and cleared at the start of every Snap.
        /// </summary>
        private IMark _snappedPoint;

        public Magnet(WaypointEx w)
        {
            _highlightMark = w;
        }

        public bool IsActive { get; set; }

        public void Hide()
        {
            _highlightMark.Hidden = true;
        }

        public void ShowHighlight(Coordinate co)
        {
            _highlightMark.Hidden = false;
            (_highlightMark.Mark as IMarkPoint).Coordinate = co;
        }

        /// <summary>
        /// Copies name, info, flags, links, a cloned coordinate and, if the snapped mark has a
        /// style, that style onto the given mark.
        /// </summary>
        public void ApplySnappedPoint(IMark mark)
        {
            if (_snappedPoint != null)
            {
                mark.Name = _snappedPoint.Name;
                mark.Info = _snappedPoint.Info;
                mark.Flags = _snappedPoint.Flags;
                mark.Links = _snappedPoint.Links;
                (mark as IMarkPoint).Coordinate = (_snappedPoint as IMarkPoint).Coordinate.Clone();

                IMarkStyle styl = mark as IMarkStyle;
                IMarkStyle theirstyl = _snappedPoint as IMarkStyle;

                if (theirstyl != null)
                    theirstyl.CopyStyleToStyle(styl);
            }
        }

        /// <summary>
        /// Overwrites the latitude, longitude and altitude of co in place.
        /// </summary>
        public void CopySnappedCoordinate(Coordinate co)
        {
            if (_snappedPoint != null)
            {
                co.Latitude = (_snappedPoint as IMarkPoint).Coordinate.Latitude;
                co.Longitude = (_snappedPoint as IMarkPoint).Coordinate.Longitude;
                co.Altitude = (_snappedPoint as IMarkPoint).Coordinate.Altitude;
            }
        }

        public Coordinate Snap(Coordinate orig, List<IMarkEx> objects)
        {
            _snappedPoint = null;
            // Clearing first means an inactive magnet or an empty hit list leaves nothing to
            // apply.
            if (!IsActive) return orig;

            if (objects == null) return orig;
            if (objects.Count == 0) return orig;

            var s = new Selection(objects);

            IMarkEx mark0 = objects.Find(o => o.Mark is IMarkPoint);

            if (mark0 != null)
            {
                _snappedPoint = mark0.Mark;
                Coordinate co = (_snappedPoint as IMarkPoint).Coordinate;
                ShowHighlight(co);
                // Returns the mark's own Coordinate object, not a clone.
                return co;
            }

            IMarkEx mark = objects.Find(o => (o is TrackEx) && LanraVia.Maps.MouseHit.HasLineIdx(o.MouseHit));
            if (mark != null)
            {
                // Segment li runs from track point li to point li+1; FindClosestPoint gives the
                // spot on it nearest orig, and _snappedPoint stays null.
                var li = mark.MouseHit.LineIdx.Value;
                Coordinate co1 = mark.Track.GetPoint(li).Coordinate;
                Coordinate co2 = mark.Track.GetPoint(li + 1).Coordinate;

                var idx = 0;
                Coordinate co = Calculations.FindClosestPoint(orig, out idx, co1, co2);

                ShowHighlight(co);
                return co;
            }

            return orig;
        }
    }
}
