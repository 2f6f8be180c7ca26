/*
 * Reads and writes marks (waypoints, tracks, routes) on a Garmin device reached through a file
 * system via IFileOperations, with paths, model, limits and capabilities taken from a
 * GarminDeviceXml description. CheckCapabilities refreshes that description for drive-letter
 * devices, so Receive and Send see the device's real folders only after it has run. Receive
 * gathers GPX, TCX and FIT file lists from several device folders, imports each file through
 * ImportManager, then maps waypoint symbols into app mark styles. Send keeps only the mark kinds
 * the device supports, converts them within the device limits, writes one GPX file to the temp
 * folder and copies it into the upload folder. The route fill-up flag is shared by the persisted
 * settings, the option checkbox and Send.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Gps;
using LanraVia.Localization;
using LanraVia.Xml;
using BelviVo;
using eDatatypes = LanraVia.Db.EnumsConsts.eDatatypes;

namespace ZensaLix.Usb
{

    /// <summary>
    /// Garmin  Device communication class
    /// Handling upload and download of  waypoints
    /// tracks and routes from/to the device to LanraviaApp
    /// </summary>
    public class GarminGpx : IGpsDataProvider, IExternalDataProvider, IDisposable
    {
        private IDevice _device;
        private IFileOperations _fileOperations;
        /// <summary>
        /// Device description with paths, model, limits and capabilities; CheckGarminGPX can
        /// replace it, and the read-through properties below then follow the new instance.
        /// </summary>
        private GarminDeviceXml _gdx;
        /// <summary>
        /// Seeded from settings in both constructors, changed by the checkbox in
        /// SendParameterControl, and read by Send when converting routes.
        /// </summary>
        private bool _fillupRoutepoints;

        #region Constructor and events
        /// <summary>
        /// Starts with an empty GarminDeviceXml, so paths and capabilities stay empty until
        /// CheckCapabilities finds a description on a drive-letter device.
        /// </summary>
        public GarminGpx(IDevice device, IFileOperations fileoperations)
        {
            _device = device;
            _gdx = new GarminDeviceXml();
            _fileOperations = fileoperations;
            _fillupRoutepoints=QvxApp.Settings.MarksExportParameter.GarminRouteFillUp;
        }
        public GarminGpx(IDevice device,GarminDeviceXml gdx, IFileOperations fileoperations)
        {
            _device = device;
            _gdx = gdx;
            _fileOperations = fileoperations;
            _fillupRoutepoints = QvxApp.Settings.MarksExportParameter.GarminRouteFillUp;
        }
        #endregion

        #region IGpsDataProvider implementation

        /// <summary>
        /// Name, Limits and Capabilities are read from _gdx at each access; their setters throw.
        /// </summary>
        public string Name { get { return _gdx.Name; } set { throw new NotImplementedException(); } }
        public GpsDeviceLimits Limits { get { return _gdx.Limits; } set { throw new NotImplementedException(); } }
        public Capabilities Capabilities { get { return _gdx.Capabilities; } set { throw new NotImplementedException(); } }
        public string Info { get; set; }

        /// <summary>
        /// The getter returns the device name; the setter ignores the value.
        /// </summary>
        public string Source
        {
            set { ; }
            get { return _device.Name; }
        }
        public ViewModel DataAsTempViewmodel { get; set; }

        /// <summary>
        /// Each non-empty file list is paired with a folder label, which the importer receives for
        /// every file in that list; imported marks from all files are collected in one list.
        /// </summary>
        public async Task<List<IMarkEx>> Receive()
        {
            var _marks = new List<IMarkEx>();
            await Task.Run(async () =>{
                try
                {
                    var Filetupels = new List<Tuple<List<FileProperties>,string>>();
                    List<FileProperties> Files = _fileOperations.GetFiles( _gdx.mDownloadPath, FileExtensions.GPXFiles, false, false);
                    if (Files.Count > 0)
                        Filetupels.Add(new Tuple<List<FileProperties>, string>(Files, GarminHelper.FolderTree));
                    // The upload folder is scanned only when it differs from the download folder,
                    // so a shared folder is not imported twice; its files get an empty label.
                    if (_gdx.mUploadPath != _gdx.mDownloadPath)
                    {
                        Files = _fileOperations.GetFiles(_gdx.mUploadPath, FileExtensions.GPXFiles, false, false);
                        if (Files.Count > 0) Filetupels.Add(new Tuple<List<FileProperties>, string>(Files, ""));
                    }
                    // TCX and FIT folders are optional and scanned only when their path is set;
                    // both get the POI folder label.
                    if (!String.IsNullOrEmpty(_gdx.mDownloadPathTcx))
                    {
                        Files = _fileOperations.GetFiles(_gdx.mDownloadPathTcx, FileExtensions.TCXFiles, false, false);
                        if (Files.Count > 0) Filetupels.Add(new Tuple<List<FileProperties>, string>(Files, GarminHelper.FolderPoi));
                    }
                    if (!String.IsNullOrEmpty(_gdx.mDownloadPathFit))
                    {
                        Files = _fileOperations.GetFiles(_gdx.mDownloadPathFit, FileExtensions.FITFiles, false, false);
                        if (Files.Count > 0) Filetupels.Add(new Tuple<List<FileProperties>, string>(Files, GarminHelper.FolderPoi));
                    }
                    // The Otherkml subfolder under the upload path is always checked for GPX
                    // files, with no condition on other paths.
                    Files = _fileOperations.GetFiles(System.IO.Path.Combine(_gdx.mUploadPath, GarminHelper.FolderOtherkml), FileExtensions.GPXFiles,false,false);
                    if (Files.Count > 0) Filetupels.Add(new Tuple<List<FileProperties>, string>(Files,GarminHelper.FolderFromOtherSource));
              
                    // One importer serves all files; its ImportedMarks are copied right after each
                    // successful import, before the next file is read.
                    var factory = new BelviVo.Import.ImportManager(ReportProgress);
                    foreach (var filetuple in Filetupels)
                    {
                        foreach (FileProperties file in filetuple.Item1)
                        {
                            // A file whose import returns false adds no marks; the remaining files
                            // are still imported.
                            if (await factory.ImportFile(file.LocalPathFile, eDatatypes.Devicegps, null, filetuple.Item2, false) == true)
                                _marks.AddRange(factory.ImportedMarks);
                        }
                    }
                    foreach (var mark in _marks)
                    {
                        // Only waypoints and POI waypoints are restyled: flag style becomes 1, an
                        // empty symbol becomes the route point name, and any other symbol is
                        // mapped from the Garmin symbol set to a mark style.
                        if (mark.Datatype == eDatatypes.Waypoint || mark.Datatype == eDatatypes.WaypointPoi)
                        {
                            var markstyle = mark.Mark as IMarkStyle;
                            markstyle.Flagstyle = 1;
                            if (String.IsNullOrEmpty(markstyle.Symbol))
                                markstyle.Symbol = GarminHelper.RoutePointName;
                            else
                                markstyle.Symbol = QvxApp.StyleFactory.GarminSymbolSet.NameToMarkstyle(markstyle.Symbol);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            });
            return _marks;
        }
        /// <summary>
        /// Marks of a kind the device capabilities lack are left out without notice; if none
        /// remain, an exception with a localized message is thrown inside the task.
        /// </summary>
        public async Task Send(List<IMarkEx> marks)
        {
            var uploadedablemarks = new List<IMarkEx>();
            foreach (IMarkEx mark in marks)
            {
                // Routes are converted with the current fill-up flag; all three conversions
                // respect the device Limits.
                if (mark is RouteEx && Capabilities.HasFlag(Capabilities.Route))
                    uploadedablemarks.Add(GarminHelper.ConvertRoute(mark as RouteEx, _fillupRoutepoints, Limits));
                else if (mark is TrackEx && Capabilities.HasFlag(Capabilities.Track))
                    uploadedablemarks.Add(GarminHelper.ConvertTrack(mark as TrackEx, Limits));
                else if (mark is WaypointEx && Capabilities.HasFlag(Capabilities.Waypoint))
                    uploadedablemarks.Add(GarminHelper.ConvertWP(mark as WaypointEx, Limits));
            }
            await Task.Run(() => {
                // Serialize to a GPX file and put in upload directory 
                try
                {
                    // Reverse of the mapping in Receive, turning app mark styles back into Garmin
                    // symbol names while exporting.
                    Func<string, string> fromgrminsymbol = (string markstylesym) => { 
                        return QvxApp.StyleFactory.GarminSymbolSet.MarkstyleToName(markstylesym);};

                    if (uploadedablemarks.Count == 0) 
                        throw new Exception(AppResources.Noexportablemarksfounderror);

                    // The file name is the Garmin prefix, the current time string and the .gpx
                    // extension, so two sends yielding the same time string produce the same name.
                    var currentTime = HelperX.DateToString(DateTime.Now, false);
                    var FileName = GarminHelper.FilePrefix + currentTime + FileExtensions.GPXExtWithDot;                
                    var tempLocalPathFile = System.IO.Path.Combine(QvxApp.TempDir, FileName);
                    // The GPX is written and closed in the temp folder by the using block before
                    // the copy, so the device receives a complete file.
                    using (var fs = System.IO.File.Create(tempLocalPathFile))
                    {
                      new GpxManager().Export(fs, uploadedablemarks, QvxApp.NameVersion, false, fromgrminsymbol);
                    }
                    _fileOperations.CopyFile(tempLocalPathFile, System.IO.Path.Combine(_gdx.mUploadPath, FileName), true, true);
                }
                catch (Exception ex)
                {
                    throw;
                }
            });
        }

        /// <summary>
        /// Returns an options group only for route selections, otherwise null; the progress
        /// argument is not used.
        /// </summary>
        public object SendParameterControl(Selection selection, ReportProgressDelegate progress)
        {
            if (selection.IsRoutes)
            {
                var chkFillupPoints = new Eto.Forms.CheckBox()
                {
                    Text = AppResources.ExportFillupRwpsAsk,
                    Checked = _fillupRoutepoints
                };
                // Changing the checkbox updates both the field used by Send and the persisted
                // setting, so the choice survives to the next instance.
                chkFillupPoints.CheckedChanged += (a, b) => { _fillupRoutepoints = chkFillupPoints.Checked.Value;
                    QvxApp.Settings.MarksExportParameter.GarminRouteFillUp=_fillupRoutepoints;
                };

                var layout = BelviVo.UI.StandardLayouts.StdLayoutVLRStd(
                        new Label { Text = AppResources.MapPttGarminExportInfo + _gdx.mModel },
                        new Label { Text = Limits.ToString() },
                        0);

                return new Eto.Forms.GroupBox()
                {
                    Text = AppResources.GarminExportOptions,
                    Content = BelviVo.UI.StandardLayouts.StdLayoutVLRStd(
                                chkFillupPoints,
                                layout,
                                new Eto.Drawing.Size(0, 12))  // Padding
                };
            }
            else
                return  null;
 
        }

        #endregion

        #region Internals

        /// <summary>
        /// If the Garmin device XML exists on the drive it is parsed; otherwise, if the default
        /// download folder exists, a minimal description is built; if neither exists, _gdx is left
        /// unchanged.
        /// </summary>
        private void CheckGarminGPX(string drive)
        {
            var gpxfile = System.IO.Path.Combine(drive, GarminHelper.PathGarmin, GarminHelper.FileDeviceXml);
            string xml;
            if (System.IO.File.Exists(gpxfile))
            {
                xml = System.IO.File.ReadAllText(gpxfile);
                _gdx = new GarminDeviceXml(xml, drive);
            }
            else
            {
                var defaultpath = System.IO.Path.Combine(drive, GarminHelper.PathGarmin, GarminHelper.FileDownloadPath);
                if (System.IO.Directory.Exists(defaultpath))
                {
                    // Upload and download paths are set to the same folder, so Receive scans it
                    // only once.
                    _gdx = new GarminDeviceXml
                    {
                        Capabilities = (Capabilities)231,
                        mUploadPath = defaultpath,
                        mDownloadPath = defaultpath,
                        mModel = _device.Name,
                        Name=_device.Name
                    };
                }
            }
        }

       

        #endregion

        #region Interface IDisposable

        ~GarminGpx()
        {
            var s = this.DataAsTempViewmodel;
        }

        public void Dispose()
        {
        }
        #endregion

 
    
        #region Action members

        /// <summary>
        /// Only drive-letter devices are re-examined; for other device types the current
        /// capabilities are returned unchanged, and no awaited work happens.
        /// </summary>
        public async Task<Capabilities> CheckCapabilities()
        {
            if (_device.Devicetype == DeviceType.DriveLetter)
            {
                var drive = _device.Source as string;
                CheckGarminGPX(drive);
            }
            return Capabilities;
        }
        /// <summary>
        /// Live GPS tracking is not provided by this class; both accessors throw.
        /// </summary>
        public bool GpsOnlineActive
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string StatusText
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// These events are declared for the interface and never raised in this class.
        /// </summary>
        public event GpsStatusChangedDelegate OnGpsStatusChanged;
        public event GpsLocationChangedDelegate OnGpsLocationChanged;
        public event GpsRawDataDelegate OnRawData;

        #endregion

        /// <summary>
        /// Passed to ImportManager as its progress callback; it ignores all arguments and always
        /// returns true.
        /// </summary>
        bool ReportProgress(string message, eReportStatus status = eReportStatus.None, int percent = 0)
        {
            return true;
        }

        /// <summary>
        /// Removing a mark from the device is not supported and throws.
        /// </summary>
        public Task Remove(IMarkEx markex)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Single-file download is not supported and throws.
        /// </summary>
        public async Task<bool> Download(FileProperties file, string localpath)
        {
            throw new NotImplementedException();
        }
    }

}
