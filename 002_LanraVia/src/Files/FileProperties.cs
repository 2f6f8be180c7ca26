/*
 * Describes a file, either local or held by some other source object: its name, local path, last
 * write time in UTC, size and read-only flag. Each constructor fills only some of these, so the
 * rest keep their defaults (null, 0, default DateTime, false). Only the local path and read-only
 * flag can change after construction, the path through SetDownloaded once a copy exists locally.
 * Info and ToString format these values for display.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;


namespace LanraVia.Files
{
  public class FileProperties
  {
    readonly string _name;
    string _localPathFile;
    readonly DateTime _lastTimeWriteUtc;
    readonly long _sizeBytes;
    readonly object _foreignSource;
    bool _readOnly;

    public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get => _name; }
    public string LocalPathFile { [MethodImpl(MethodImplOptions.NoInlining)] get => _localPathFile; [MethodImpl(MethodImplOptions.NoInlining)] private set => _localPathFile = value; }
    public DateTime LastTimeWriteUtc { [MethodImpl(MethodImplOptions.NoInlining)] get => _lastTimeWriteUtc; }
    public long SizeBytes { [MethodImpl(MethodImplOptions.NoInlining)] get => _sizeBytes; }
    public object ForeignSource { [MethodImpl(MethodImplOptions.NoInlining)] get => _foreignSource; }
    public bool ReadOnly { [MethodImpl(MethodImplOptions.NoInlining)] get => _readOnly; [MethodImpl(MethodImplOptions.NoInlining)] set => _readOnly = value; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public FileProperties(long sizebytes)
    {
      _sizeBytes = sizebytes;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public FileProperties(string localfilename)
    {
      // Name is the file name without directory or extension.
      _name = Path.GetFileNameWithoutExtension(localfilename);
      LocalPathFile = localfilename;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public FileProperties(bool isreadonly)
    {
      ReadOnly = isreadonly;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetDownloaded(string dest)
    {
      // After a download Info shows this local path instead of Name.
      LocalPathFile = dest;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public FileProperties(string localfilename, DateTime lasttimewriteutc, long sizebytes, bool isreadonly)
    {
      _name = Path.GetFileNameWithoutExtension(localfilename);
      LocalPathFile = localfilename;

      _lastTimeWriteUtc = lasttimewriteutc;
      _sizeBytes = sizebytes;
      ReadOnly = isreadonly;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public FileProperties(object foreignsource, string name, DateTime lasttimewriteutc, long sizebytes, bool isreadonly)
    {
      _foreignSource = foreignsource;
      // For a foreign source the name is taken as given, not derived from a path.
      _name = name;

      _lastTimeWriteUtc = lasttimewriteutc;
      _sizeBytes = sizebytes;
      ReadOnly = isreadonly;
    }



    [MethodImpl(MethodImplOptions.NoInlining)]
    public string Info()
    {
      // Prefers the full local path; falls back to Name when no local path is set.
      string name = !string.IsNullOrEmpty(_localPathFile) ? _localPathFile : Name;

      // A size of 0 leaves the size part out, so only the name and local time are shown.
      if (SizeBytes == 0) return $"{name}{Environment.NewLine}{LastTimeWriteUtc.ToLocalTime()}";

      return $"{name}{Environment.NewLine}{LastTimeWriteUtc.ToLocalTime()}, {Geo.Units.FormatSizeMem(SizeBytes, Geo.Units.eSizeUnit.Auto, false)}";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
      // Shows the UTC time as stored, unlike Info, which converts it to local time.
      return $"{LastTimeWriteUtc}\t {SizeBytes}\t {Name}\n";
    }
  }

}
