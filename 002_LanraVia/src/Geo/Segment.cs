using Newtonsoft.Json;

using LanraVia.Db;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Geo
{
  public class Segment : List<IMarkPoint>
  {
    public RouteWaypoint RouteWP;
    List<int> _trprwpidx;
    int _reducedResolutionSecondsPerPixel = 0;
    LocationArea _boundingBox;
    Segment _reduced;
    int _reducedCount = 0;
    double _length = -1;

    #region public
    public Segment() { }

    public Segment(params Coordinate[] points)
    {
      foreach (var c in points)
      {
        this.Add(new Trackpoint()
        {
          Coordinate = c
        });
      }
    }

    public Segment(List<RouteWaypoint> rwps)
    {
      foreach (var rwp in rwps)
      {
        this.Add(new Trackpoint()
        {
          Coordinate = rwp.Coordinate.Clone()
        });
      }
    }

    public Segments AsSegments()
    {
      return new Segments() { this };
    }

    /// <summary>
    /// is called when segment is updated so other stuff may be recalculated.
    /// </summary>
    internal void SetDirty()
    {
      _boundingBox = null;
      _trprwpidx = null;
      _reduced = null;
      _length = -1;
    }


    public new void Add(IMarkPoint trp)
    {
      base.Add(trp);
      SetDirty();
    }
    public void Add(Segment segment)
    {
      foreach (var trp in segment)
      {
        base.Add(trp);
      }

      SetDirty();
    }

    public new void Insert(int pos, IMarkPoint trp)
    {
      base.Insert(pos, trp);
      SetDirty();
    }
    /// <summary>
    /// moves segment 
    /// </summary>
    /// <param name="dlat"></param>
    /// <param name="dlon"></param>
    public void Move(double dlat, double dlon)
    {

      foreach (var p in this)
      {
        p.Lat += dlat;
        p.Lon += dlon;
      }
      SetDirty();
    }

    public IMarkPoint FindPoint(IMarkPoint trp)
    {
      var param = new { trp };
      if (this.Contains(param.trp))
        return param.trp;

      // When the object itself is not in the list, a point is matched by Id and IdParent.
      return this.Find(r => r.Id == param.trp.Id && r.IdParent == param.trp.IdParent);
    }

    public int FirstPos
    {
      get
      {
        if (Count <= 0) return 0;
        return this[0].Pos;
      }
    }

    /// <summary>
    /// returns bounding box around the points, can be used for highlight etc.
    /// </summary>
    public LocationArea BoundingBox
    {
      get
      {
        if (_boundingBox == null)
          _boundingBox = new LocationArea(this);

        return _boundingBox;
      }
    }

    /// <summary>
    /// hits a line segment of 2 points
    /// </summary>
    /// <param name="coo"></param>
    /// <param name="dist_delta_degree">in degrees. example: 5 pixels = TrackLib.Projection.GetResolution() * 5</param>
    /// <param name="return_idx_start_of_line"></param>
    /// <returns>idx of point at begin of line segment</returns>
    public int HitLine(Coordinate coo, double dist_delta_degree, bool return_idx_start_of_line = true)
    {
      var idx = -1;
      var min_dist = double.MaxValue;

      if (BoundingBox.IsPointIn(coo, dist_delta_degree))
      {
        // The bounding box check, with its margin, skips the loop when the coordinate is clearly
        // too far away.
        for (int i = 1; i < this.Count; i++)
        {
          // check if point is close to line (distanceToLine calcs distance to line, corners AND testing
          var newdist = Calculations.DistToLineInside(
            this[i - 1].Lat,
            this[i - 1].Lon,
            this[i].Lat,
            this[i].Lon,
            coo.Latitude,
            coo.Longitude,
            true);

          // Only hits within the tolerance count; the closest of these wins and -1 means no hit.
          if (newdist < min_dist && newdist < dist_delta_degree)
          {
            min_dist = newdist;
            if (return_idx_start_of_line)
              idx = i - 1;
            else
            {
              // return closes point onnw of the points of the line.
              var dist1 = Calculations.CalcDistanceMeter(this[i - 1].Lat, this[i - 1].Lon, coo.Latitude, coo.Longitude);
              var dist2 = Calculations.CalcDistanceMeter(this[i].Lat, this[i].Lon, coo.Latitude, coo.Longitude);
              idx = dist1 < dist2 ? i - 1 : i;
            }
          }
        }
      }
      return idx;
    }


    public int HitPoint(Coordinate coo, double dist_delta_degree)
    {
      var ret_idx = -1;

      if (BoundingBox.IsPointIn(coo, dist_delta_degree))
      {
        var min_dist = double.MaxValue;

        for (int i = 0; i < this.Count; i++)
        {
          var dist = Calculations.CalcDistanceDegree(this[i].Coordinate, coo);
          if (dist < min_dist && dist < dist_delta_degree)
          {
            min_dist = dist;
            ret_idx = i;
          }
        }
      }

      return ret_idx;
    }

    public int FirstClosestPoint(Coordinate coo, out double dist_meter, double min_dist_meter = 100)
    {
      return ClosestPoint(coo, out dist_meter, 0, min_dist_meter);
    }

    public int ClosestPoint(Coordinate coo, out double dist_meter, int start_i = 0, double min_dist_meter = 0)
    {
      var ret_i = -1;
      dist_meter = double.MaxValue;

      for (int i = start_i; i < this.Count; i++)
      {
        var d = Calculations.CalcDistanceMeter(this[i].Coordinate, coo);
        if (d < dist_meter)
        {
          dist_meter = d;
          ret_i = i;

          // Stops at the first point closer than the threshold, which may not be the closest one
          // overall.
          if (d < min_dist_meter)
            break;
        }
      }

      return ret_i;
    }

    public int ClosestPointTime(Coordinate coo, int offset_seconds, out int delta_seconds, int start_i = 0)
    {
      var ret_i = -1;
      delta_seconds = int.MaxValue;

      for (int i = start_i; i < this.Count; i++)
      {
        int dn = (int)Math.Abs((coo.Datetime - this[i].Datetime.AddSeconds(offset_seconds)).TotalSeconds);

        if (dn < delta_seconds)
        {
          delta_seconds = dn;
          ret_i = i;
        }
      }

      return ret_i;
    }

    /// <summary>
    /// gets the point in the time between 2 points. If time is before first time, first position is taken.
    /// if time is after last time on segment, the last position is taken.
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public Coordinate PointInTimeOnSegment(DateTime time)
    {
      // binary search to find the point in this and the next point where to run the interpolation.
      int ia = 0;
      int ib = Count - 1;

      // Binary search needs points sorted by Datetime. It ends with ia and ib next to each other,
      // or the same point when the segment has one point.
      while (ib - ia > 1)
      {
        var im = (ib + ia) / 2;
        if (this[im].Datetime > time)
          ib = im;
        else
          ia = im;
      }

    
      // interpolate between the points.
      var deltasec_total = (this[ib].Datetime - this[ia].Datetime).TotalSeconds;
      var deltasec = (time - this[ia].Datetime).TotalSeconds;
      // Equal timestamps would divide by zero, so the first point is returned instead.
      if (deltasec_total == 0)
        return this[ia].Coordinate;

      // The factor is kept within 0 and 1, so a time outside the segment gives its first or last
      // position. Example: 30 s into a 120 s interval gives 0.25.
      var factor = Math.Max(0, Math.Min(1, deltasec / deltasec_total));

      return Coordinate.Interpolate(this[ia].Coordinate, this[ib].Coordinate, factor);

    }


    /// <summary>
    /// adds a new point and checks if a orthodrome segment shall be inserted
    /// </summary>
    /// <param name="point"></param>
    public void AddOrthodrome(IMarkPoint point)
    {
      var cnt = this.Count;
      double dist = 0;
      Coordinate coo = point.Coordinate;

      if (cnt > 0 && Calculations.CalcGreatCircleNessesary(this[cnt - 1].Coordinate, coo, ref dist))
      {
        Coordinate c = this[cnt - 1].Coordinate;
        double lon1 = c.Longitude;
        double lon2 = coo.Longitude;
        double dlon = lon2 - lon1;
        // Moves the end longitude by 360 degrees so the path takes the shorter way across the
        // antimeridian. Example: 170 to -170 becomes 170 to 190.
        if (dlon > 180)
          lon2 -= 360;
        else if (dlon < -180)
          lon2 += 360;
        dlon = lon2 - lon1;

        // About one fill point for each 100 units of distance; n-1 points are inserted between the
        // two ends.
        double n = Math.Floor(dist / 100);
        double dn = dlon / n;
        double onlon = lon1 + dn;

        for (int i = 1; i < n; i++)
        {
          double onlat = Calculations.CalcGreatCircleLatFromLon(onlon, c.Latitude, lon1, coo.Latitude, lon2);

          var ort_point = new Trackpoint()
          {
            Lat = onlat,
            Lon = Calculations.LonClip180(onlon)
          };

          // Uses base.Add so the cache is not cleared for every fill point; the final Add clears
          // it once.
          base.Add(ort_point);

          onlon += dn;
        }
      }

      // then add the current one
      Add(point);
    }





    /// <summary>
    /// Returns the length of the whole segment
    /// </summary>
    public double LengthDegree
    {
      get
      {
        // -1 marks the length as not yet computed; SetDirty resets it to -1.
        if (_length == -1)
        {
          _length = 0;
          for (int i = 1; i < Count; i++)
            _length += Calculations.CalcDistDegreeQuick(this[i - 1].Coordinate, this[i].Coordinate);
        }

        return _length;
      }
    }





    public List<Tuple<Coordinate, Coordinate>> SubDivideDegree(double stepdegrees)
    {

      var lst = new List<Tuple<Coordinate, Coordinate>>();

      if (Count > 1 && stepdegrees < LengthDegree)
      {
        // if step is more than half of the complete length, limit it to half len
        if (stepdegrees > (LengthDegree / 2))
          stepdegrees = LengthDegree / 2;

        Coordinate lastcoo = this.First().Coordinate;
        for (int i = 1; i < Count; i++)
        {
          Coordinate middle = Calculations.CalcMiddleVector(this[i - 1].Coordinate, this[i].Coordinate);
          if (Calculations.CalcDistanceDegree(lastcoo, middle) > stepdegrees)
          {
            Coordinate behind = Calculations.CalcPointDistCourse(middle, 100.0, middle.Course);
            lst.Add(Tuple.Create(middle, behind));
            lastcoo = middle;
          }
        }
      }

      return lst;
    }

    public Segment ClipSegment_not_ok(int startidx, double lengthmeter)
    {
      var segment = new Segment();
      var i = startidx > 0 ? startidx : 0;    // index safe

      segment.Add(this[i]);
      segment.Add(this[i + 1]);

      double path = 0;
      for (int j = i + 1; j < Count - 1 && path < lengthmeter; j++)
      {
        segment.Add(this[j]);
        var len = Calculations.CalcDistanceMeter(this[j].Coordinate, this[j + 1].Coordinate);
        path += len;
      }

      return segment;
    }


    public Segment ClipSegment(int startidx, double lengthmeter)
    {
      var segment = new Segment();
      var i = startidx > 0 ? startidx : 0;    // index safe

      segment.Add(this[i]);

      double path = 0;
      // The point that passes the length is still added, so the clip can be a little longer than
      // asked.
      for (int j = i + 1; j < Count && path < lengthmeter; j++)
      {
        var len = Calculations.CalcDistanceMeter(this[j - 1].Coordinate, this[j].Coordinate);
        path += len;

        segment.Add(this[j]);
      }

      return segment;
    }

    /// <summary>
    ///  subdivides a segment to make sure that the individual segments are not longer that xx meter
    /// </summary>
    /// <param name="maxdist_meter"></param>
    public void SubDivideMaxDist(double maxdist_meter)
    {
      var lst = new List<IMarkPoint>();
      for (int i = 0; i < Count; i++)
      {
        if (i == 0)
        {
          lst.Add(this[0]);
        }
        else
        {
          var p1 = this[i - 1];
          var p2 = this[i];
          var dist = Calculations.CalcDistanceMeter(p1.Coordinate, p2.Coordinate);
          if (dist > maxdist_meter)
          {
            // Inserts floor(dist/max) points spread evenly in latitude and longitude. Example: 250
            // m with a 100 m limit adds 2 points about 83 m apart.
            var numpoints = (int)Math.Floor(dist / maxdist_meter);
            var lat_delta = (p2.Lat - p1.Lat) / (numpoints + 1);
            var lon_delta = (p2.Lon - p1.Lon) / (numpoints + 1);

            for (int j = 1; j <= numpoints; j++)
            {
              var p1nt = new Trackpoint()
              {
                Lat = p1.Lat + j * lat_delta,
                Lon = p1.Lon + j * lon_delta
              };
              lst.Add(p1nt);

            }
          }

          lst.Add(p2);
        }
      }

      // AddRange on the base list does not call SetDirty, so it is called here for the new
      // points.
      Clear();
      AddRange(lst);
      SetDirty();
    }



    //-------------------------------------------------------------------------------
    // routewaypoint and times
    //
    public int GetNextRwpIdx(int trp_idx)
    {
      if (_trprwpidx == null || trp_idx < 0)
        return 0;

      // Indices past the end are clamped to the last entry.
      if (trp_idx > _trprwpidx.Count - 1)
        trp_idx = _trprwpidx.Count - 1;

      if (trp_idx == -1)
        return 0;

      return _trprwpidx[trp_idx];
    }


    public List<int> GetTrpIdx2RwpIdx(List<RouteWaypoint> rwps)
    {

      this.RecalcTrpIdx2RwpIdx(rwps);

      return _trprwpidx;
    }

    public void RecalcTrpIdx2RwpIdx(List<RouteWaypoint> rwps = null)
    {
      if (rwps == null)
      {
        _trprwpidx = null;
        return;
      }

      if (Count == 0)
        return;

      try
      {

        // The map is only built when missing; a cached map is kept even if another waypoint list
        // is passed in.
        if (_trprwpidx == null)
        {
          _trprwpidx = new List<int>();

          // if rwp count = point count, we define the relationship always 1 to 1
          if (rwps.Count == Count)
          {
            for (int i = 0; i < Count; i++)
              _trprwpidx.Add(i);
          }
          else
          {
            double close_dist;
            // get some improvements in speed if we go through the list, calc closes point, and continue on idx location
            List<int> trp_idx = new List<int>();
            var trp_search_idx = 0;
            foreach (var rwp in rwps)
            {
              // Each search starts at the previous match, so matched indices never go backwards
              // along the track. A waypoint before its predecessor's match is tied to the same
              // point or a later one.
              trp_search_idx = ClosestPoint(rwp.Coordinate, out close_dist, trp_search_idx);
              if (trp_search_idx >= 0)
                trp_idx.Add(trp_search_idx);
            }

            // now we rund through the list and set the corresponding pointer.
            int rwp_pos = 0;
            // Walks the points and moves to the next waypoint once past the matched point. Each
            // entry holds the waypoint index for that point; the index never runs past the last
            // match.
            for (int i = 0; i < this.Count; i++)
            {
              if (i > 0 && i == trp_idx[rwp_pos])
              {
                if (this[i].TotalMeters > 0)
                {
                  rwps[rwp_pos].TotalMeters = this[i].TotalMeters;
                }
              }
              else if (i > trp_idx[rwp_pos] && rwp_pos < trp_idx.Count - 1)
                rwp_pos++;


              _trprwpidx.Add(rwp_pos);
            }
          }
        }
      }
      catch (Exception)
      {
        _trprwpidx = null;
      }
    }






    /// <summary>
    /// Recalculate the timestamps based on the route waypoint times
    /// </summary>
    /// <param name="rwps"></param>
    public void RecalcTimes(List<RouteWaypoint> rwps)
    {
      // no need to recalc time
      if (this.LastOrDefault()?.TotalSeconds > 0)
        return;

      // if rw's have no times, we cannot calc anyting there
      if (rwps.LastOrDefault()?.TotalSeconds == 0)
        return;

      // To save time, we already calc it before loop
      this.RecalcTrpIdx2RwpIdx(rwps);


      // Point 0 keeps time zero; each later point gets time from its distance gain divided by the
      // speed of its waypoint section.
      var trp_pos = 1; // zero already done at beginning.
      var totalsecs = 0.0;
      var datetimestart = rwps[0].Datetime;

      for (int rwp_pos = 1; rwp_pos < rwps.Count; rwp_pos++)
      {
        var rwp = rwps[rwp_pos];
        // speed is meter / second for section.
        var secsection_speed = (rwp.TotalMeters - rwps[rwp_pos - 1].TotalMeters) / (rwp.TotalSeconds - rwps[rwp_pos - 1].TotalSeconds);
        IMarkPoint currpoint = null;
        // now go through all trackdata 
        while (trp_pos < this.Count)
        {
          if (GetNextRwpIdx(trp_pos) != rwp_pos)
            break;

          currpoint = this[trp_pos];
          var delta_meters = currpoint.TotalMeters - this[trp_pos - 1].TotalMeters;

          // calc the new diverse times
          totalsecs += delta_meters / secsection_speed;

          // and save it to the trackpoint
          currpoint.TotalSeconds = totalsecs;
          currpoint.Datetime = datetimestart.AddSeconds(totalsecs);

          trp_pos++;
        }

        // extend or reduce the last section to fit exactly to the route waypoint time, 
        // compensate for numeric errors accross long intervals.
        if (currpoint != null)
        {
          // Snapping to the waypoint's total carries that value into the next section, so rounding
          // errors do not build up. Only TotalSeconds is snapped; Datetime keeps the value
          // computed in the loop.
          totalsecs = rwp.TotalSeconds;
          currpoint.TotalSeconds = totalsecs;
        }

      }
    }

    /// <summary>
    /// recalcs the distance and course from one trackpoint to the next based on current geoposition.
    /// </summary>
    public void RecalcDistanceCourse()
    {
      double dist = 0;
      for (int i = 1; i < Count; i++)
      {
        dist += Calculations.CalcDistanceMeter(this[i - 1].Coordinate, this[i].Coordinate);
        this[i].TotalMeters = dist;
        this[i].Course = Calculations.CalcCourse(this[i - 1].Coordinate, this[i].Coordinate);
      }
    }


    //-------------------------------------------------------------------------------
    // clipping out segments
    //
    public Segment Clone
    {
      get
      {
        var clone = new Segment();
        foreach (var point in this)
        {
          if (point is Trackpoint)
            clone.Add((point as Trackpoint).Clone as Trackpoint);
          else if (point is RouteWaypoint)
            clone.Add((point as RouteWaypoint).Clone as RouteWaypoint);
        }

        return clone;
      }
    }

    /// <summary>
    /// returns reduced segment(s 
    /// </summary>
    public Segment Reduced(double min_distance_degree)
    {
      // With a zero tolerance the segment itself is returned, not a copy.
      if (min_distance_degree == 0) return this; // only with a distance.

      // Scales the tolerance to an integer key so small floating changes do not rebuild the cache.
      // Example: 0.0001 degree gives 3600.
      var resolution = (int)(min_distance_degree * 36e6); // a big number so it does not change so often.
      var curr_count = Count;
      // The cache is rebuilt when the key or the point count changes. Edits that keep the count
      // the same, such as Move, are caught only because SetDirty clears the cached result.
      if (resolution != _reducedResolutionSecondsPerPixel || _reduced == null || curr_count != _reducedCount)
      {
        _reducedResolutionSecondsPerPixel = resolution;
        _reducedCount = curr_count;
        _reduced = DouglasPeuckerSegment.Reduce(this, min_distance_degree, out var dummy);
      }

      return _reduced;
    }

    /// <summary>
    /// returns reduced segment(s
    /// </summary>
    public Segment ReducedSimple(double min_distance_degree)
    {
      if (min_distance_degree == 0) return this; // only with a distance.

      if (Count < 3)
        return this;

      var red = new Segment();
      red.Add(this[0]);
      var lastidx = 0;
      for (int i = 1; i < Count; i++)
      {
        if (Calculations.CalcDistDegreeQuick(this[lastidx].Coordinate, this[i].Coordinate) > min_distance_degree)
        {
          red.Add(this[i]);
          lastidx = i;
        }
      }

      // The last point is appended when the thinning loop dropped it, so the reduced path always
      // ends where the original does.
      if (Calculations.CalcDistDegreeQuick(this.LastOrDefault()?.Coordinate, red.LastOrDefault()?.Coordinate) > 0)
        red.Add(this.Last());

      return red;
    }


    /// <summary>
    /// extract breaks
    /// </summary>
    public Segment ExtractBreaks(int minutesmin, int minutesmax)
    {
      if (minutesmin == 0) return this;
      if (minutesmax < minutesmin) minutesmax = int.MaxValue;

      if (this.Count < 2) return this; // only with a distance.

      var stops = new Segment();
      // Keeps the point before each gap in time within the range. A max below the min means no
      // upper limit.
      for (int i = 1; i < Count; i++)
      {
        var tdelta = (this[i].Datetime - this[i - 1].Datetime).TotalMinutes;
        if (tdelta >= minutesmin && tdelta <= minutesmax)
          stops.Add(this[i - 1]);
      }

      return stops;
    }

    /// <summary>
    /// converts the segment points to a listlatlon, such that is can be cyterix serialized.
    /// </summary>
    /// <returns></returns>
    public ListLatLon ToListLatLon()
    {
      var list = new ListLatLon();
      foreach (var p in this)
        list.Add(new LatLon() { Lat = (float)p.Lat, Lon = (float)p.Lon });

      return list;
    }


    /// <summary>
    /// Points are read back as floats, so precision is lower than when written. If reading fails
    /// part way, the points read so far are dropped and the blob is reread as plain 8-byte
    /// latitude/longitude pairs.
    /// </summary>
    public Segment(byte[] value)
    {
      try
      {
        if (value != null)
        {

          // backward compatibility. En älde variant utan datetime fanns tidigare
          // en äldre variant med time-stamp istället, tagit bort den.
          var bytesize = value.Length % 2 == 0 ? (byte)12 : value[0];
          var i = value.Length % 2 == 0 ? 0 : 1;

          while (i < value.Length)
          {
            var p = new Trackpoint();

            p.Lat = BitConverter.ToSingle(value, i);
            i += 4;
            p.Lon = BitConverter.ToSingle(value, i);
            i += 4;
            p.TotalSeconds = BitConverter.ToSingle(value, i);
            i += 4;
            // Sizes of 14 and up carry altitude; 16 and up also carry the surface and smoothness
            // bytes. A surface index of 0 means no surface.
            if (bytesize >= 14)
            {
              p.Alt = BitConverter.ToInt16(value, i);
              i += 2;
            }
            if (bytesize >= 16)
            {
              var surf = value[i];
              p.Surface = surf > 0 ? Osm.TagsSurface.GetName(surf) : null;
              i++;
              var smootness = value[i];
              i++;
            }

            this.Add(p);
          }
        }
      }
      catch (Exception)
      {
        this.Clear();

        // try in old format
        var i = 0;
        while (i < value.Length)
        {
          var p = new Trackpoint();
          p.Lat = BitConverter.ToSingle(value, i);
          i += 4;
          p.Lon = BitConverter.ToSingle(value, i);
          i += 4;

          this.Add(p);
        }
      }
    }

    public byte[] ToBlob()
    {
      var bytesize = (byte)16;
      // 12 bytes for coordinates, first byte 
      var buf = new byte[this.Count * bytesize + 1];
      buf[0] = bytesize;
      int i = 1;
      foreach (var p in this)
      {
        // A null point is skipped but its 16 bytes stay zero at the end of the buffer.
        if (p != null)
        {
          BitConverter.GetBytes((float)p.Lat).CopyTo(buf, i);
          i += 4;
          BitConverter.GetBytes((float)p.Lon).CopyTo(buf, i);
          i += 4;
          BitConverter.GetBytes((float)p.TotalSeconds).CopyTo(buf, i);
          i += 4;
          // Altitude is cast to a 16-bit integer, so fractions are cut off and values outside the
          // Int16 range do not round-trip.
          BitConverter.GetBytes((Int16)p.Alt).CopyTo(buf, i);
          i += 2;

          // surface and smoothness.
          buf[i++] = Osm.TagsSurface.GetIndex((p as Trackpoint)?.Surface);
          // Always written as zero; the reader skips this byte.
          buf[i++] = 0; // smoothness, empty
        }
      }

      return buf;
    }

    public void Segment_old(byte[] value)
    {
      try
      {
        if (value != null)
        {
          var i = 0;
          while (i < value.Length)
          {
            var p = new Trackpoint();
            p.Lat = BitConverter.ToSingle(value, i);
            i += 4;
            p.Lon = BitConverter.ToSingle(value, i);
            i += 4;
            p.TotalSeconds = BitConverter.ToSingle(value, i);
            i += 4;

            this.Add(p);
          }
        }
      }
      catch (Exception)
      {
        this.Clear();

        // try in old format
        var i = 0;
        while (i < value.Length)
        {
          var p = new Trackpoint();
          p.Lat = BitConverter.ToSingle(value, i);
          i += 4;
          p.Lon = BitConverter.ToSingle(value, i);
          i += 4;
          this.Add(p);
        }
      }
    }

    public byte[] ToBlob_old()
    {

      // 12 byte per point
      var buf = new byte[this.Count * 12];

      int i = 0;
      foreach (var p in this)
      {
        if (p != null)
        {
          BitConverter.GetBytes((float)p.Lat).CopyTo(buf, i);
          i += 4;
          BitConverter.GetBytes((float)p.Lon).CopyTo(buf, i);
          i += 4;
          BitConverter.GetBytes((float)p.TotalSeconds).CopyTo(buf, i);
          i += 4;
        }
      }

      return buf;
    }

    #endregion 

  }
}
