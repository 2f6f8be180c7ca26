using System;
using System.Linq;
using System.Xml.Linq;
using LanraVia.Db;
using LanraVia.Gps;

namespace ZensaLix.Usb
{
    /// <summary>
    /// A Garmin device as its Garmin/GarminDevice.xml describes it: the model and the folders on
    /// the drive where GPX files are put (upload) and fetched (download), and where the device
    /// keeps its TCX and FIT activities.
    /// </summary>
    public class GarminDeviceXml
    {
        public string Name { get; set; }
        public string mModel { get; set; }
        public GpsDeviceLimits Limits { get; set; }
        public Capabilities Capabilities { get; set; }
        public string mUploadPath { get; set; }
        public string mDownloadPath { get; set; }
        public string mDownloadPathTcx { get; set; }
        public string mDownloadPathFit { get; set; }

        /// <summary>
        /// A device without a description: its limits unknown (0 route points), routes go as they are.
        /// </summary>
        public GarminDeviceXml()
        {
            Limits = new GpsDeviceLimits();
        }

        /// <summary>
        /// Reads the device description; the paths in it are relative to the drive.
        /// </summary>
        public GarminDeviceXml(string xml, string drive)
        {
            XElement device = XDocument.Parse(xml).Root;
            mModel = Child(Child(device, "Model"), "Description")?.Value ?? string.Empty;
            Name = mModel;
            Limits = GarminHelper.CreateFromModel(mModel);

            var files = device.Descendants().Where(e => e.Name.LocalName == "File");
            foreach (XElement file in files)
            {
                XElement location = Child(file, "Location");
                string path = Child(location, "Path")?.Value;
                string extension = Child(location, "FileExtension")?.Value;
                string direction = Child(file, "TransferDirection")?.Value;
                if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(extension))
                    continue;
                string full = System.IO.Path.Combine(drive, path.Replace('/', System.IO.Path.DirectorySeparatorChar));
                bool toUnit = direction == "InputToUnit" || direction == "InputOutput";
                bool fromUnit = direction == "OutputFromUnit" || direction == "InputOutput";
                switch (extension.ToUpperInvariant())
                {
                    case "GPX":
                        if (toUnit && mUploadPath == null)
                            mUploadPath = full;
                        if (fromUnit && mDownloadPath == null)
                            mDownloadPath = full;
                        break;
                    case "TCX":
                        if (fromUnit && mDownloadPathTcx == null)
                            mDownloadPathTcx = full;
                        break;
                    case "FIT":
                        if (fromUnit && mDownloadPathFit == null)
                            mDownloadPathFit = full;
                        break;
                }
            }
            // A device that names only one GPX folder uses it both ways.
            mUploadPath = mUploadPath ?? mDownloadPath;
            mDownloadPath = mDownloadPath ?? mUploadPath;
            if (mUploadPath != null)
                Capabilities = Capabilities.Waypoint | Capabilities.Route | Capabilities.Track | Capabilities.DownloadWaypoints | Capabilities.DownloadRoutes | Capabilities.DownloadTracks;
        }

        private static XElement Child(XElement parent, string name)
        {
            return parent?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }
    }
}
