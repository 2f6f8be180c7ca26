/*
 * Holds the options for exporting marks: the target file, the export format, device-specific route
 * settings and which details to write per mark and per point. Defaults are set in the field
 * initializers, and every property reads or writes its field directly without checks, so any value
 * a caller sets is passed on unchanged.
 */
using LanraVia;
using System.IO;
using System.Runtime.CompilerServices;

namespace LanraVia.Export
{
  public class MarksExportParameter
  {
    string _file;
    bool _tomTomReducePoints = true;
    bool _garminRouteFillUp = true;

    /// <summary>
    /// Default limit of 50 route points for the Garmin export.
    /// </summary>
    int _garminMaxRoutePts = 50;
    /// <summary>
    /// No initializer, so this starts at 0.
    /// </summary>
    int _garminMaxShapingPtsBetweenVias;
    /// <summary>
    /// No initializer, so this starts at the enum's zero value, while the TomTom send format
    /// defaults to GPX_TomTom.
    /// </summary>
    MarksExportFormat _format;
    MarksExportFormat _tomTomSendFormat = MarksExportFormat.GPX_TomTom;
    bool _eachMarkSeparateFile = false;
    /// <summary>
    /// Per-mark details written by default: name, profile and summary.
    /// </summary>
    MarkExportFlags _markFlags = MarkExportFlags.Name | MarkExportFlags.Profile | MarkExportFlags.Summary;
    /// <summary>
    /// Per-point details written by default: position, point name, total distance, info and time.
    /// </summary>
    MarkExportFlags _markpointFlags = MarkExportFlags.Pos | MarkExportFlags.PointName | MarkExportFlags.TotalDist | MarkExportFlags.Info | MarkExportFlags.Time;

    public string File { [MethodImpl(MethodImplOptions.NoInlining)] get => _file; [MethodImpl(MethodImplOptions.NoInlining)] set => _file = value; }
    public bool TomTomReducePoints { [MethodImpl(MethodImplOptions.NoInlining)] get => _tomTomReducePoints; [MethodImpl(MethodImplOptions.NoInlining)] set => _tomTomReducePoints = value; }
    public bool GarminRouteFillUp { [MethodImpl(MethodImplOptions.NoInlining)] get => _garminRouteFillUp; [MethodImpl(MethodImplOptions.NoInlining)] set => _garminRouteFillUp = value; }
    public int GarminMaxRoutePts { [MethodImpl(MethodImplOptions.NoInlining)] get => _garminMaxRoutePts; [MethodImpl(MethodImplOptions.NoInlining)] set => _garminMaxRoutePts = value; }
    public int GarminMaxShapingPtsBetweenVias { [MethodImpl(MethodImplOptions.NoInlining)] get => _garminMaxShapingPtsBetweenVias; [MethodImpl(MethodImplOptions.NoInlining)] set => _garminMaxShapingPtsBetweenVias = value; }
    public MarksExportFormat Format { [MethodImpl(MethodImplOptions.NoInlining)] get => _format; [MethodImpl(MethodImplOptions.NoInlining)] set => _format = value; }
    public MarksExportFormat TomTomSendFormat { [MethodImpl(MethodImplOptions.NoInlining)] get => _tomTomSendFormat; [MethodImpl(MethodImplOptions.NoInlining)] set => _tomTomSendFormat = value; }
    public bool EachMarkSeparateFile { [MethodImpl(MethodImplOptions.NoInlining)] get => _eachMarkSeparateFile; [MethodImpl(MethodImplOptions.NoInlining)] set => _eachMarkSeparateFile = value; }
    public MarkExportFlags MarkFlags { [MethodImpl(MethodImplOptions.NoInlining)] get => _markFlags; [MethodImpl(MethodImplOptions.NoInlining)] set => _markFlags = value; }
    public MarkExportFlags MarkpointFlags { [MethodImpl(MethodImplOptions.NoInlining)] get => _markpointFlags; [MethodImpl(MethodImplOptions.NoInlining)] set => _markpointFlags = value; }
  }

  class Parameter
  {
  }
}
