/*
 * Reads an image's EXIF metadata through ExifLibrary, turns its GPS tags and capture time into a
 * coordinate, a timestamp or a waypoint, and can write a new GPS position back into the image. The
 * constructor swallows load errors and records the result in Ok, which callers check before using
 * the other instance members, since most of them read _data directly. All reads go through
 * GetProperty and small typed helpers that return 0, empty or default values when a tag is absent.
 * Save writes to the path the image was loaded from and reloads it. The static TrySaveCoordinate
 * ties this together for a mark's linked JPEG files.
 */
using ExifLibrary;
using LanraVia;
using LanraVia.Db;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;


namespace LanraVia.Exif
{
  public class ExifFile
  {
    ImageFile _data;
    string _file;
    /// <summary>
    /// Set once in the constructor and never changed afterwards.
    /// </summary>
    readonly bool _ok;

    public bool Ok { [MethodImpl(MethodImplOptions.NoInlining)] get => _ok; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ExifFile(string file)
    {
      try
      {
        _data = ImageFile.FromFile(file);
        _file = file;
      }
      catch (Exception) { }

      // False when loading threw, because _data then stays null, or when the library could not
      // recognise the format.
      _ok = _data != null && _data.Format != ImageFileFormat.Unknown;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetAllExifTags()
    {
      string info = "";
      // Sorted by the tag's text so the listing order does not depend on the order in the file;
      // values are shortened to 40 characters.
      foreach (ExifProperty p in _data.Properties.ToList().OrderBy(p => p.Tag.ToString()))
      {
        HelperX.AddLine(ref info, $"{p.Name}:\t\t\t{p.ToString().Ellipse(40, false, true)}");
      }
      return info;
    }

    public byte[] Thumbnail { [MethodImpl(MethodImplOptions.NoInlining)] get => _data?.Thumbnail; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TryCreateWp(out WaypointEx wpex)
    {
      try
      {
        wpex = null;
        // The info text starts with the file path, followed by one line per tag with the full,
        // untruncated value.
        string info = _file;
        foreach (ExifProperty p in _data.Properties.ToList().OrderBy(p => p.Tag.ToString()))
        {
          HelperX.AddLine(ref info, $"{p.Name}:\t\t\t{p.ToString()}");
        }

        string name = Path.GetFileNameWithoutExtension(_file);

        Waypoint wp = new Waypoint
        {
          Coordinate = GetCoordinate(),
          Name = name,
          Info = info,
          Links = Links.Create(name, _file),
          Datetime = GetTime()
        };

        wpex = new WaypointEx(wp, null);

        // wpex is filled even when this returns false; the result only tells whether the
        // coordinate read from the tags is usable.
        return wp.Coordinate.IsOk;
      }
      catch (Exception) { throw; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DateTime GetTime()
    {
      ExifProperty pd = GetProperty(ExifTag.GPSDateStamp);
      if (pd != null)
      {
        // With a GPS date but no GPS time stamp this adds 0 seconds, so the result is midnight of
        // that date.
        double seconds = PropertySecondsOfDay(ExifTag.GPSTimeStamp);
        DateTime d = (DateTime)pd.Value;
        return d.AddSeconds(seconds);
      }

      ExifProperty pszeit = GetProperty(ExifTag.DateTimeOriginal);
      if (pszeit != null)
      {
        return (pszeit as ExifDateTime).Value;
      }
      // Neither GPS date nor original capture time present: returns the default DateTime.
      return new DateTime();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Geo.Coordinate GetCoordinate()
    {
      Geo.Coordinate coo = new Geo.Coordinate
      {
        Latitude = PropertyDegree(ExifTag.GPSLatitude) * PropertyHemi(ExifTag.GPSLatitudeRef),
        Longitude = PropertyDegree(ExifTag.GPSLongitude) * PropertyHemi(ExifTag.GPSLongitudeRef),
        Altitude = PropertyFloat(ExifTag.GPSAltitude),
        Course = PropertyFloat(ExifTag.GPSImgDirection)
      };

      return coo;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ExifProperty GetProperty(ExifTag tag)
    {
      return _data.Properties.FirstOrDefault(p => p.Tag == tag);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    byte[] PropertyByte(ExifTag tag)
    {
      ExifProperty p = GetProperty(tag);
      if (p == null) return null;
      return (p as ExifByteArray).Value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    string PropertyString(ExifTag tag)
    {
      ExifProperty p = GetProperty(tag);
      if (p == null) return string.Empty;
      return p.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    float PropertyFloat(ExifTag tag)
    {
      ExifProperty p = GetProperty(tag);
      if (p == null) return 0.0F;
      return (p as ExifURational).ToFloat();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    DateTime PropertyDate(ExifTag tag)
    {
      ExifProperty p = GetProperty(tag);
      if (p == null) return new DateTime();
      return (p as ExifDateTime).Value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    double PropertyDegree(ExifTag tag)
    {
      ExifProperty p = GetProperty(tag);
      if (p != null)
      {
        if (p.Value is MathEx.UFraction32[] values)
        {
          // Degrees, minutes and seconds to decimal degrees: 48, 30, 36 gives 48 + 0.5 + 0.01 =
          // 48.51. Other value types also give 0.
          return (double)values[0] + (double)values[1] / 60 + (double)values[2] / 3600;
        }
      }
      return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    double PropertySecondsOfDay(ExifTag tag)
    {
      ExifProperty p = GetProperty(tag);
      if (p != null)
      {
        if (p.Value is MathEx.UFraction32[] values)
        {
          // Hours, minutes and seconds to seconds of the day: 14, 30, 15 gives 50400 + 1800 + 15 =
          // 52215.
          return (double)values[0] * 3600 + (double)values[1] * 60 + (double)values[2];
        }
      }
      return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    int PropertyHemi(ExifTag tag)
    {
      ExifProperty p = GetProperty(tag);
      if (p != null)
      {
        byte b = (byte)p.Value;
        switch (b)
        {
          case 83:   // S = Grad Süd
          case 87:   // W = Grad West
            return -1;
        }
        return 1;
      }
      // 1 for any byte other than the two listed, 0 only when the tag is absent.
      return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RemoveProperty(ExifTag tag)
    {
      ExifProperty value = _data.Properties.FirstOrDefault(p => p.Tag == tag);
      if (value != null)
      {
        // Removing before adding keeps at most one property per tag when SetCoordinate writes.
        _data.Properties.Remove(value);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCoordinate(Geo.Coordinate coo)
    {
      RemoveProperty(ExifTag.GPSAltitude);
      _data.Properties.Add(ExifTag.GPSAltitude, (float)coo.Altitude);

      // The sign is stored as a separate reference byte: 78 for latitude >= 0, else 83; longitude
      // uses 69 or 87. PropertyHemi turns 83 and 87 back into -1, so the sign survives a write and
      // read.
      var dmsy = Geo.Coordinate.ToDms(coo.Latitude);
      RemoveProperty(ExifTag.GPSLatitude);
      _data.Properties.Add(ExifTag.GPSLatitude, dmsy[0], dmsy[1], dmsy[2]);
      RemoveProperty(ExifTag.GPSLatitudeRef);
      _data.Properties.Add(ExifTag.GPSLatitudeRef, coo.Latitude >= 0 ? (byte)78 : (byte)83);

      var dmsx = Geo.Coordinate.ToDms(coo.Longitude);
      RemoveProperty(ExifTag.GPSLongitude);
      _data.Properties.Add(ExifTag.GPSLongitude, dmsx[0], dmsx[1], dmsx[2]);
      RemoveProperty(ExifTag.GPSLongitudeRef);
      _data.Properties.Add(ExifTag.GPSLongitudeRef, coo.Longitude >= 0 ? (byte)69 : (byte)87);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Save()
    {
      _data.Save(_file);
      // Reloading after saving makes later reads such as GetCoordinate see what was actually
      // written to the file.
      _data = ImageFile.FromFile(_file);
    }








    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool NeedSave(IMark mark)
    {
      // True only when the mark has links and its SyncGeoExif flag is set.
      return mark.Links != null && mark.Flags.IsFlagSet((int)EnumsConsts.eFlags.SyncGeoExif);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool TrySaveCoordinate(IMark mark)
    {
      bool ret = false;
      foreach (Link l in mark.Links)
      {
        // The try sits inside the loop, so a file that fails to load or save is skipped and the
        // remaining links are still processed.
        try
        {
          if (l.IsJpg)
          {
            var exif = new ExifFile(l.Address);
            if (exif.Ok)
            {
              var proposed = (mark as IMarkPoint).Coordinate;
              var current = exif.GetCoordinate();
              // The file is rewritten only when its stored position is not close to the mark's,
              // using the tolerances 0.0001 and 1 passed here.
              if (!Geo.Coordinate.IsLatLonAltClose(proposed, current, 0.0001, 1f))
              {
                exif.SetCoordinate(proposed);
                exif.Save();
                var changed = exif.GetCoordinate();
                ret = true;
              }
            }
          }
        }
        catch (Exception) { }
      }
      // True when at least one linked file was rewritten.
      return ret;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    string InfoString()
    {
      StringBuilder sb = new StringBuilder();

      return sb.ToString();
    }


  }
}
