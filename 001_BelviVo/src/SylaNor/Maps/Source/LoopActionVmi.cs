/*
 * Opens a raster map file through the native Vmi library, reads its pixel size and geographic
 * bounds, renders requested map regions into images and converts between latitude/longitude and
 * image pixels. Start stores the file name and runs the job loop, whose InitLoop opens the session
 * and file, so the handles belong to the loop. DoJob stores one request in the shared _job field
 * and signals the loop with ReportNewJob; RenderJob then fills _job.img32 and calls ReportJobDone,
 * and DoJob returns whatever img32 holds at that point. ReadMapItem opens the file, builds a
 * MapItem and closes it again, without using the loop.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using Eto.Drawing;
using kG;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using SylaNor.Maps.Source;
using Vi = kG.RasterImage;

namespace SylaNor.Maps.Source
{
    public class LoopActionVmi : SameThreadLoopJobs<Vi>, IMapProjection
    {
        private string _filename;
        /// <summary>
        /// Zero means no file is open; IsFileValid sets it and EndSessionAndCloseFiles resets it.
        /// </summary>
        private IntPtr _fileHandle;
        private IntPtr _sessionHandle;
        /// <summary>
        /// The origin is always 0,0; only the width and height come from the file.
        /// </summary>
        private Rectangle _bitmapSizePixel;
        private LocationArea _geoArea;

        #region CheckFileIsValid

        public void Start(string filename)
        {
            _filename = filename;
            RunLoop();
        }

        /// <summary>
        /// Returns null when the session or the file cannot be opened, and otherwise closes both
        /// once the MapItem is built.
        /// </summary>
        public MapItem ReadMapItem(string filename)
        {
            MapItem res = null;
            // check before init
            if (IsFileValid(filename))
            {
                res = CreateMapItem();
                EndSessionAndCloseFiles();
            }
            return res;
        }

        #endregion
        
        private class Job
        {
            public Vi img32;
            public int w;
            public int h;
            public Rectangle tile;
        }

        private Job _job;

        /// <summary>
        /// The parameters must be, in this order, a Rectangle tile, an int width and an int height,
        /// or the casts throw.
        /// </summary>
        public override Vi DoJob(params object[] parameter)
        {
            _job = new Job
            {
                tile = (Rectangle) parameter[0],
                w = (int) parameter[1],
                h = (int) parameter[2]
            };
            // start job
            ReportNewJob();
            return _job.img32;
        }

        protected override void InitLoop()
        {
            base.InitLoop();
            // Opening the file here runs it on the loop, before any RenderJob uses _fileHandle.
            IsFileValid(_filename);
        }

        protected override void CancelLoop()
        {
            // Native handles are released before the base loop shuts down.
            EndSessionAndCloseFiles();
            base.CancelLoop();
        }

        protected override void RenderJob()
        {
            // With no pending request, the job is still reported as done, so the waiting side is
            // released.
            if (_job != null)
            {
                _job.img32 = Render(_job.tile, _job.w, _job.h);
            }

            ReportJobDone();
        }

        /// <summary>
        /// The steps run in order: session, then the file, which also fills geoBounds, then the
        /// pixel size. The method returns true only when both handles are non-zero.
        /// </summary>
        private bool IsFileValid(string filename)
        {
            _sessionHandle = Vmi.BeginSession();
            Vmi.CheckLastError();
            if (_sessionHandle != IntPtr.Zero)
            {
                Vmi.DoubleRect geoBounds = new Vmi.DoubleRect();
                _fileHandle = Vmi.OpenFile(_sessionHandle, filename, null, ref geoBounds);
                Vmi.CheckLastError();
                if (_fileHandle != IntPtr.Zero)
                {
                    // get dimensions
                    Vmi.IntRect imageSizePixel = new Vmi.IntRect();
                    Vmi.GetImageRect(_fileHandle , ref imageSizePixel);
                    // Because left and top are zero, right and bottom are the width and height;
                    // right 4000 and bottom 3000 give a 4000 x 3000 rectangle.
                    _bitmapSizePixel = new Rectangle(0, 0, imageSizePixel.right, imageSizePixel.bottom);
                    // get corners of the map
                    _geoArea = new LocationArea(geoBounds.Top, geoBounds.Left, geoBounds.Bottom, geoBounds.Right);
                    return true;
                }
            }

            return false;
        }

        private MapItem CreateMapItem()
        {
            if (_fileHandle != IntPtr.Zero)
            {
                Vmi.GetMapInfo(_fileHandle, out var copyright, out var license, out var epsgCode);
                Vmi.CheckLastError();
                // set map item
                return new MapItem
                {
                    AreaNorth = _geoArea.North,
                    AreaWest =  _geoArea.West,
                    AreaSouth =  _geoArea.South,
                    AreaEast =  _geoArea.East,
                    Name = copyright,
                    Info = license,
                    MinZoomLevel = 3,
                    MaxZoomLevel = 12,
                    Calibration = new CalibrationInfo() {DontNeedThis = true,PixelHeight =  _bitmapSizePixel.Height,PixelWidth=_bitmapSizePixel.Width} 
                };
            }
            return null;
        }

        // close files / sessions
        private void EndSessionAndCloseFiles()
        {
            if (_sessionHandle != IntPtr.Zero)
            {
                // The file is closed before its session ends, and both handles are reset, so a
                // second call does nothing.
                if (_fileHandle != IntPtr.Zero)
                {
                    Vmi.CloseFile(_sessionHandle, _fileHandle);
                }

                Vmi.EndSession(_sessionHandle);
                _sessionHandle = IntPtr.Zero;
                _fileHandle = IntPtr.Zero;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        private Vi Render(Rectangle tile, int imageWidth, int imageHeight)
        {
            try
            {
                // img covers the whole output bitmap, while vmiRc selects the source region in map
                // pixels.
                var img = new Vmi.IntRect() {left=0,top = 0,right = imageWidth,bottom = imageHeight};

                var vmiRc = new Vmi.IntRect
                {
                    left = tile.Left,
                    right = tile.Right,
                    top = tile.Top,
                    bottom = tile.Bottom,
                };

                int dib = 24;
                // Each row of 24-bit pixels is rounded up to a 4-byte boundary. For a width of 101
                // the sum is 101*24+31 = 2455, which gives 2455/32 = 76 and 76*4 = 304 bytes per
                // row; a height of 50 then gives 15200 bytes.
                long nSize = ((long)imageWidth * dib + 31) / 32 * 4 * (long)imageHeight;

                // The buffer is pinned so the native renderer can write to a fixed address.
                var handle = GCHandle.Alloc(new byte[nSize], GCHandleType.Pinned);
                var pa = handle.AddrOfPinnedObject();

                // The Vmi per-thread resources frame the render on whichever thread calls it.
                IntPtr threadInfo = Vmi.BeginThread();
                Vmi.RenderImage(_fileHandle, pa, ref vmiRc, ref img, true);
                Vmi.EndThread(threadInfo);
                // For the example above, this gives 15200/50 = 304 bytes per row.
                var strideI = (int) (nSize / imageHeight);
                // The pinned buffer is wrapped with its size, stride and GCHandle, and the lambda
                // frees the handle when the wrapper invokes it. The result is converted to 32-bit
                // ARGB.
                return new Vi(vCo.AHb<Pixel<byte>>(ImageArrayConverter.ToArray(new mCw<oGH<byte>>(pa, imageWidth, imageHeight, strideI, handle, _ =>
                    {
                        ((GCHandle) _).Free();
                    })), sC4.Format32bppArgb));
            }
            catch (Exception ex)
            {
                // Any exception, including one in corrupted process state that the attribute lets
                // this catch see, yields a null image.
                return null;
            }
        }

        LocationArea IMapProjection.ValidGeoArea
        {
            get { return _geoArea; }
            set { throw new NotSupportedException(); }
        }

        string IMapProjection.Id {
            get { return lyn.QeBC(6960); }
            set { throw new NotSupportedException();
            } }

        public LanraVia.Geo.Units.eUnits Unit
        {
            get { throw new NotSupportedException();
            }
            set { throw new NotSupportedException();
            }
        }

        void IMapProjection.LatLon2XY(double lat, double lon, out double x, out double y)
        {
            Vmi.IntPoint imagePt = new Vmi.IntPoint();
            Vmi.DoublePoint worldPt = new Vmi.DoublePoint();

            worldPt.x = lon;
            worldPt.y = lat;

            // Longitude goes in as x and latitude as y, and the pixel result is an integer.
            Vmi.MapWorldToImage(_fileHandle, ref worldPt, ref imagePt);

            x = imagePt.x;
            y = imagePt.y;
        }

        Coordinate IMapProjection.XY2LatLon(double x, double y)
        {
            var worldPt = new Vmi.DoublePoint();
            // Fractions are truncated, so x = 10.7 becomes column 10.
            var imagePt = new Vmi.IntPoint() {x = (int) x, y = (int) y};

            Vmi.MapImageToWorld(_fileHandle, ref imagePt, ref worldPt);

            double latiDeg = worldPt.y;
            double longDeg = worldPt.x;

            return new Coordinate(latiDeg, longDeg);
        }
    }
}
