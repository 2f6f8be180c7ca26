/*
 * Holds the serializable map calibration model and the helpers that load and resample its images.
 * The model covers a geodetic datum, a projection grid, a geographic bounding box, a calibration
 * record and pixel/geo tie points. A serialization binder resolves incoming type names to these
 * types and rejects any type outside a permitted set. The resampling extensions lock 2D pixel
 * arrays into native buffers with BufferFactory.Lock and pick bilinear or nearest-neighbour by
 * ResampleMode. The chosen resampler checks that both buffers share colour info, then runs the
 * kernel registered for the channel type, which fills the destination buffer.
 */
using System;
using System.Collections.Generic;
using StringDecoder = kG.lyn;

namespace Qv7.Declares
{
    /// <summary>
    /// Describes an ellipsoid by its axes, inverse flattening and second eccentricity, plus a datum
    /// shift given as three translations, three rotations and a scale correction.
    /// </summary>
    [Serializable]
    public class GeoDatum
    {
        public int idx;

        public Int16 DatumNumber;

        public string name;

        public Double SemiMajorAxis;

        public Double SemiMinorAxis;

        public Double InverseFlattening;

        public Double SecondEccentricity;

        public Double TranslationX;

        public Double TranslationY;

        public Double TranslationZ;

        public Double RotationX;

        public Double RotationY;

        public Double RotationZ;

        public Double ScaleCorrection;

        public string info;

        public string proj_params;

        /// <summary>
        /// Copies the fields one for one into the LanraVia datum type; idx, DatumNumber and
        /// proj_params are not carried over.
        /// </summary>
        public LanraVia.Maps.Projection.GeoDatum ToQvxGeoDatum()
        {
            return new LanraVia.Maps.Projection.GeoDatum()
            {
                Name = name,
                Er = SemiMajorAxis,
                B = SemiMinorAxis,
                Rf = InverseFlattening,
                F2 = SecondEccentricity,
                Dx = TranslationX,
                Dy = TranslationY,
                Dz = TranslationZ,
                Rx = RotationX,
                Ry = RotationY,
                Rz = RotationZ,
                M = ScaleCorrection,
                Info = info
            };
        }
    };

    /// <summary>
    /// Holds the projection parameters of a grid together with the datum it is based on.
    /// </summary>
    [Serializable]
    public class GeoGrid
    {
        public string name;

        public string prefix;

        public string proj;

        public string info;

        public GeoDatum datum;

        public Double ScaleFactor;

        public Double CentralMeridian;

        public Double OriginLatitude;

        public Double StandardParallel1;

        public Double StandardParallel2;

        public Double FalseEasting;

        public Double FalseNorthing;

        public int EpsgCode;

        /// <summary>
        /// datum must be set before this call, because datum.ToQvxGeoDatum() is called on it
        /// directly; info and EpsgCode are not copied.
        /// </summary>
        public LanraVia.Maps.Projection.GeoGrid ToQvxGeoGrid()
        {
            return new LanraVia.Maps.Projection.GeoGrid()
            {
                Name = name,
                Prefix = prefix,
                Proj = proj,
                Datum = datum.ToQvxGeoDatum(),
                K = ScaleFactor,
                Lon_0 = CentralMeridian,
                Lat_0 = OriginLatitude,
                Lat_1 = StandardParallel1,
                Lat_2 = StandardParallel2,
                X0 = FalseEasting,
                Y0 = FalseNorthing
            };
        }

    };

    /// <summary>
    /// Geographic bounding box in degrees-style doubles, with one field per edge.
    /// </summary>
    [Serializable]
    public class clsAreaGeo
    {
        /// <summary>
        /// Starts inverted, with North far below South and West far above East, so the box covers
        /// no point. When edges are grown with min/max, the first coordinate replaces the sentinel,
        /// e.g. max(-1E+19, 47.5) gives North = 47.5.
        /// </summary>
        public clsAreaGeo()
        {
            this.North = -1E+19;
            this.South = 1E+19;
            this.West = 1E+19;
            this.East = -1E+19;
        }
        public Double North;

        public Double South;

        public Double West;

        public Double East;
    };


    /// <summary>
    /// Collects everything known about one calibrated map: file identity, pixel size, projection
    /// settings, datum, grid, tie points and an optional polygon region.
    /// </summary>
    [Serializable]
    public class CalibrationInfo
    {
        public sMarkHeader header;
        public int map_idx;

        public string Name;
        public string mapno;
        public string fname;
        public string fpath;
        public string user;

        public string cdlabel;
        public double del;
        public float scale_map;
        public clsAreaGeo area;
        public float scale_area;

        public int EpsgCode;
        public int map_w;
        public int map_h;
        public float deltax;
        public float deltay;

        public string proj_mode;
        public string projparams;
        public byte utm_zone;
        public string utm_letter;
        public GeoDatum mapdatum;
        public GeoGrid mapgrid;
        public List<CalibrationPoint> CalibrationPoints;

        public List<PointF> polyregion;
        public bool IsCalibrating;

        /// <summary>
        /// Kind of file the calibration was read from, stored in CliFromFileType; it defaults to
        /// none.
        /// </summary>
        public enum reA
        {
            none,
            XML,
            GeorefExecutable,
            USER
        }

        public reA CliFromFileType = reA.none;

        public string CliFromFile;

        /// <summary>
        /// The formatter skips this field, so after deserialization it is null whatever it held
        /// when saved.
        /// </summary>
        [NonSerialized]
        public object moredata;

        /// <summary>
        /// Sets every string to empty and gives area a fresh inverted box; CalibrationPoints,
        /// polyregion, mapdatum and mapgrid stay null until assigned.
        /// </summary>
        public CalibrationInfo()
        {
            this.Name = "";
            this.mapno = "";
            this.fname = "";
            this.fpath = "";
            this.user = "";
            this.cdlabel = "";
            this.area = new clsAreaGeo();
            this.proj_mode = "";
            this.projparams = "";
            this.utm_letter = "";
            this.CliFromFile = "";
        }

    }

    /// <summary>
    /// Ties one image pixel (X, Y) to one geographic position (lat, lon), and keeps a separate
    /// validity flag for each half.
    /// </summary>
    [Serializable]
    public struct CalibrationPoint
    {
        public bool latlon_valid;
        public bool xy_valid;
        public float X;
        public float Y;
        public double lat;
        public double lon;

        /// <summary>
        /// Both halves are supplied, so both flags are set to true.
        /// </summary>
        public CalibrationPoint(float _x, float _y, double _lat, double _lon)
        {
            this.X = _x;
            this.Y = _y;
            this.xy_valid = true;
            this.lat = _lat;
            this.lon = _lon;
            this.latlon_valid = true;
        }

        /// <summary>
        /// Builds a point from three sources: pixel data from xy_point, latitude from lat_point
        /// plus dlat, and longitude from lon_point plus dlon. For example, lat_point.lat 48.0 with
        /// dlat 0.25 gives 48.25. If either geo source is invalid, lat and lon are zeroed and the
        /// point is marked invalid.
        /// </summary>
        public CalibrationPoint(CalibrationPoint xy_point, CalibrationPoint lat_point, CalibrationPoint lon_point, double dlat,
           double dlon)
        {
            this.X = xy_point.X;
            this.Y = xy_point.Y;
            this.xy_valid = xy_point.xy_valid;
            // Both geo sources must be valid, because lat and lon come from different points and
            // half a position is not stored.
            if (lat_point.latlon_valid && lon_point.latlon_valid)
            {
                this.lat = lat_point.lat + dlat;
                this.lon = lon_point.lon + dlon;
                this.latlon_valid = true;
                return;
            }
            this.lat = 0.0;
            this.lon = 0.0;
            this.latlon_valid = false;
        }

        /// <summary>
        /// True when either half is invalid. A default(CalibrationPoint) has both flags false, so
        /// it counts as empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return !(this.latlon_valid && this.xy_valid); }
        }

        /// <summary>
        /// Sets both flags again from the values alone and ignores the flags they held before. A
        /// point counts as blank when X and Y are each one of 0, -1 or -1111111 and lat and lon are
        /// both 0. For example, X=-1, Y=0, lat=0, lon=0 is cleared, while X=-1, Y=0, lat=12 is
        /// marked fully valid.
        /// </summary>
        public void CheckAfterQv4Import()
        {
            bool flag = (this.X == 0 || this.X == -1 || this.X == -1111111) && (this.Y == 0 || this.Y == -1 || this.Y == -1111111) && this.lat == 0 && this.lon == 0;
            if (flag)
            {
                this.latlon_valid = false;
                this.xy_valid = false;
                // A blank point is stored with X and Y at 0, so sentinel values such as -1111111
                // do not stay in the data.
                this.X = 0;
                this.Y = 0;
            }
            else
            {
                this.latlon_valid = true;
                this.xy_valid = true;
            }
        }
        public string Gcp
        {
            get
            {
                return null;
            }
        }
    };
}
namespace Imaging
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Qv7.Declares;

    /// <summary>
    /// Resolves type names for the formatter while calibration data is read. Names that resolve are
    /// kept only if IsPermitted accepts them. Names that do not resolve are mapped to local types
    /// by substring tests, and anything still unmatched is rejected.
    /// </summary>
    public class CalibrationTypeBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Joins typeName and assemblyName through a format string taken from StringDecoder,
            // then asks Type.GetType for it.
            string x = string.Format(StringDecoder.QeBC(0), typeName, assemblyName);
            Type type = Type.GetType(x);
            // A type that exists but fails IsPermitted is rejected here, before the substring
            // fallback can swap in a local type.
            if (type != null && !IsPermitted(type))
            {
                throw new SerializationException(string.Format("Type ({0}) is not permitted in calibration data", type));
            }
            // Fallback for names that did not resolve. The tests run top to bottom and the first
            // match wins, so moving a branch can change which local type a name maps to.
            if (type == null)
            {
                if (x.Contains(StringDecoder.QeBC(20)) || x.Contains(StringDecoder.QeBC(44)) || x.Contains(StringDecoder.QeBC(56)) || x.Contains(StringDecoder.QeBC(78)))
                {
                    // These names are read as plain int values.
                    type = typeof(int);
                }
                else if (x.Contains(StringDecoder.QeBC(116)))
                {
                    type = typeof(CalibrationInfo);
                }
                else if (x.Contains(StringDecoder.QeBC(150)))
                {
                    type = typeof(sMarkHeader);
                }
                else if (x.Contains(StringDecoder.QeBC(176)) || x.Contains(StringDecoder.QeBC(198)) || x.Contains(StringDecoder.QeBC(222)) || x.Contains(StringDecoder.QeBC(244)) || x.Contains(StringDecoder.QeBC(264)) || x.Contains(StringDecoder.QeBC(280)) || x.Contains(StringDecoder.QeBC(306)) || x.Contains(StringDecoder.QeBC(322)))
                {
                    // These names are read as object.
                    type = typeof(object);
                }
                else if (x.Contains(StringDecoder.QeBC(222)))
                {
                    type = typeof(int);
                }
                else if (x.Contains(StringDecoder.QeBC(334)))
                {
                    type = typeof(clsAreaGeo);
                }
                else if (x.Contains(StringDecoder.QeBC(358)))
                {
                    type = typeof(GeoDatum);
                }
                else if (x.Contains(StringDecoder.QeBC(378)))
                {
                    type = typeof(GeoGrid);
                }
                else if (x.Contains(StringDecoder.QeBC(396)))
                {
                    // The list of tie points is bound to a generic List of the local
                    // CalibrationPoint struct.
                    type = typeof(List<CalibrationPoint>);
                }
                else if (x.Contains(StringDecoder.QeBC(488)))
                {
                    type = typeof(CalibrationPoint);
                }
                else if (x.Contains(StringDecoder.QeBC(524)))
                {
                    type = typeof(List<object>);
                }
                else if (x.Contains(StringDecoder.QeBC(544)))
                {
                    type = typeof(Point);
                }
                else if (x.Contains(StringDecoder.QeBC(588)))
                {
                    type = typeof(PointF);
                }
                else if (x.Contains(StringDecoder.QeBC(634)))
                {
                    type = typeof(Color);
                }
                else if (x.Contains(StringDecoder.QeBC(678)))
                {
                    type = typeof(DashStyle);
                }
                else if (x.Contains(StringDecoder.QeBC(750)))
                {
                    type = typeof(CalibrationInfo.reA);
                }
            }
            // A name that neither resolves nor matches any fallback ends deserialization; the
            // message reports the original typeName.
            if (type == null)
            {
                throw new SerializationException(string.Format("Type ({0}) is not permitted in calibration data", typeName));
            }
            return type;
        }

        /// <summary>
        /// Checks a type recursively. An array is judged by its element type. A generic type needs
        /// its definition to be List&lt;&gt;, Nullable&lt;&gt; or one from CalibrationInfo's
        /// assembly, and every type argument must pass too. Any other type must be primitive, an
        /// enum, one of the listed framework value types, string, object, or declared in
        /// CalibrationInfo's assembly. For example, List&lt;int&gt;[] passes through the array,
        /// List&lt;&gt; and int steps, while Dictionary&lt;string,int&gt; fails at its definition.
        /// </summary>
        private static bool IsPermitted(Type type)
        {
            if (type.IsArray)
            {
                return IsPermitted(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                Type def = type.GetGenericTypeDefinition();
                if (def != typeof(List<>) && def != typeof(Nullable<>) && def.Assembly != typeof(CalibrationInfo).Assembly)
                {
                    return false;
                }
                foreach (Type arg in type.GetGenericArguments())
                {
                    if (!IsPermitted(arg))
                    {
                        return false;
                    }
                }
                return true;
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object)
                || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
                || type.Assembly == typeof(CalibrationInfo).Assembly;
        }
    }
}
namespace Qv7.Declares
{
    /// <summary>
    /// Serializable point and colour structs that the binder maps incoming names onto; because they
    /// are declared here they also pass IsPermitted through the assembly check.
    /// </summary>
    [Serializable]
    public struct PointF
    {
        public float X { get; set; }

        public float Y { get; set; }
    }

    [Serializable]
    public struct Point
    {
        public int X { get; set; }

        public int Y { get; set; }
    }

    [Serializable]
    public struct Color
    {
        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public byte A { get; set; }
    }
}

namespace Imaging
{
    using System;
    using System.Collections.Generic;
    using kG;
    using ImageBuffer = kG.IImageShared;
    using ResampleSize = kG.SdK;

    public static partial class ResizeExtensions
    {
        /// <summary>
        /// The result has (int)view.GetHeight() rows and (int)view.Width columns. Both native buffers are
        /// disposed before the filled array is returned.
        /// </summary>
        public static tTJ<float>[,] Resize(this tTJ<float>[,] source, Viewport view)
        {
            // Rows come from view.GetHeight() and columns from view.Width, both cast to int, so
            // any fractional size is truncated.
            tTJ<float>[,] result = new tTJ<float>[(int)view.GetHeight(), (int)view.Width];
            // The source is locked first and the destination inside it, so the destination buffer
            // is released before the source. CopyBilinear receives both buffers and view.Location.
            using (mCw<tTJ<float>> tree = BufferFactory.Lock<tTJ<float>>(source))
            {
                using (mCw<tTJ<float>> tree2 = BufferFactory.Lock<tTJ<float>>(result))
                {
                    CopyBilinear<tTJ<float>>(tree, view.Location, tree2);
                }
            }
            return result;
        }

        /// <summary>
        /// Works the same way as Resize, but for any pixel struct that meets the zTn&lt;float&gt;
        /// constraint.
        /// </summary>
        public static T[,] ResizeGeneric<T>(this T[,] source, Viewport view) where T : struct, zTn<float>
        {
            T[,] result = new T[(int)view.GetHeight(), (int)view.Width];
            using (mCw<T> tree = BufferFactory.Lock<T>(source))
            {
                using (mCw<T> tree2 = BufferFactory.Lock<T>(result))
                {
                    CopyBilinear<T>(tree, view.Location, tree2);
                }
            }
            return result;
        }

        /// <summary>
        /// The caller owns the source buffer and it is not disposed here; only the buffer wrapped
        /// around the new array is locked and released.
        /// </summary>
        public static T[,] ResizeFromView<T>(this mCw<T> source, Viewport view) where T : struct, zTn<float>
        {
            T[,] array = new T[(int)view.GetHeight(), (int)view.Width];
            using (mCw<T> tree = BufferFactory.Lock<T>(array))
            {
                CopyBilinear<T>(source, view.Location, tree);
            }
            return array;
        }
    }

    /// <summary>
    /// Routes a resample request to the resampler that matches the requested mode.
    /// </summary>
    static class ResampleDispatch
    {
        /// <summary>
        /// Bilinear goes to BilinearResampler and NearestNeighbor goes to NearestResampler; any
        /// other mode throws NotSupportedException.
        /// </summary>
        internal static T[,] ResampleByMode<T>(this T[,] source, ResampleSize size, ResampleMode mode) where T : struct, hT3
        {
            switch (mode)
            {
                case ResampleMode.Bilinear:
                    {
                        return BilinearResampler.ResampleBilinear(source, size);
                    }
                case ResampleMode.NearestNeighbor:
                    return NearestResampler.ResampleNearest(source, size);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Each side of the target is round(side * scale), using Math.Round's default
        /// round-half-to-even. For example, with scale 0.5, a width of 641 gives 320.5, which
        /// rounds to 320, and a height of 643 gives 321.5, which rounds to 322.
        /// </summary>
        internal static T[,] ResampleByFactor<T>(this T[,] source, float scale, ResampleMode mode) where T : struct, hT3
        {
            ResampleSize size = default(ResampleSize);
            size.Width = (int)Math.Round((double)(BufferFactory.Width<T>(source) * scale));
            size.SetHeight((int)Math.Round((double)(BufferFactory.Height<T>(source) * scale)));
            return source.ResampleByMode(size, mode);
        }
    }

    /// <summary>
    /// Thin entry points for byte pixel arrays; all the work happens in ResampleDispatch.
    /// </summary>
    public static class ByteResampleExtensions
    {
        public static tTJ<byte>[,] ResampleBytes(this tTJ<byte>[,] source, ResampleSize size, ResampleMode mode)
        {
            return ResampleDispatch.ResampleByMode(source, size, mode);
        }

        /// <param name="scale">values between 0 and 1 reduce size, values above 1 enlarge size</param>
        public static tTJ<byte>[,] ResampleBytesByFactor(this tTJ<byte>[,] source, float scale, ResampleMode mode)
        {
            return ResampleDispatch.ResampleByFactor(source, scale, mode);
        }
    }

    /// <summary>
    /// Generic entry points for pixel structs that meet the LTo&lt;byte&gt; or VTc&lt;byte&gt;
    /// constraint; each one forwards to ResampleDispatch unchanged.
    /// </summary>
    public static class GenericResampleExtensions
    {
        public static T[,] ResampleGenericBytes<T>(this T[,] source, ResampleSize size, ResampleMode mode) where T : struct, LTo<byte>
        {
            return ResampleDispatch.ResampleByMode(source, size, mode);
        }

        /// <param name="scale">values between 0 and 1 reduce size, values above 1 enlarge size</param>
        public static T[,] ResampleGenericByFactor<T>(this T[,] source, float scale, ResampleMode mode) where T : struct, LTo<byte>
        {
            return ResampleDispatch.ResampleByFactor(source, scale, mode);
        }

        public static T[,] ResampleGenericRect<T>(this T[,] source, ResampleSize size, ResampleMode mode) where T : struct, VTc<byte>
        {
            return ResampleDispatch.ResampleByMode(source, size, mode);
        }

        /// <param name="scale">values between 0 and 1 reduce size, values above 1 enlarge size</param>
        public static T[,] ResampleGenericRectByFactor<T>(this T[,] source, float scale, ResampleMode mode) where T : struct, VTc<byte>
        {
            return ResampleDispatch.ResampleByFactor(source, scale, mode);
        }
    }


    /// <summary>
    /// Bilinear resampling. Only a byte-channel kernel is registered, so ResampleInto rejects
    /// buffers with any other channel type.
    /// </summary>
    internal static class BilinearResampler
    {
        private delegate void BilinearKernel(
            ImageBuffer image,
            ImageBuffer destImage);


        /// <summary>
        /// Maps a channel type to its kernel; the static constructor fills it once and afterwards
        /// it is only read.
        /// </summary>
        static Dictionary<Type, BilinearKernel> dictionary;

        static BilinearResampler()
        {
            BilinearResampler.dictionary = new Dictionary<Type, BilinearKernel>();
            dictionary.Add(typeof(byte), ScaleBytes);
        }

        /// <summary>
        /// Returns a locked buffer over a new array; the caller owns it and must dispose it.
        /// </summary>
        internal static mCw<T> CreateBilinearCopy<T>(mCw<T> image, ResampleSize size) where T : struct, hT3
        {
            mCw<T> result = BufferFactory.Lock<T>(new T[size.GetHeight(), size.Width]);

            ResampleInto(image, result);

            return result;
        }


        /// <summary>
        /// The array is returned after both locked buffers are disposed, so it is no longer tied to
        /// native memory.
        /// </summary>
        internal static T[,] ResampleBilinear<T>(T[,] source, ResampleSize size) where T : struct, hT3
        {
            T[,] array = new T[size.GetHeight(), size.Width];
            using (mCw<T> image = BufferFactory.Lock<T>(source))
            {
                using (mCw<T> destImage = BufferFactory.Lock<T>(array))
                {
                    ResampleInto(image, destImage);
                }
                return array;
            }
        }

        // Scale a bitmap using iterator    
        internal static void ResampleInto(ImageBuffer image, ImageBuffer destImage)
        {
            // Source and destination must have the same colour info, so resampling can change size
            // but never the channel layout.
            if (!image.ColorInfo.IsEqual(destImage.ColorInfo, ColorInfo.ComparableParts.TheSame))
            {
                throw new Exception("both images must be of the same ColorMode");
            }
            // The kernel is looked up by the source's channel type, e.g. byte.
            Type type = image.ColorInfo.GetChannelType();
            BilinearKernel kernel;
            if (!dictionary.TryGetValue(type, out kernel))
            {
                throw new Exception(string.Format("Type ({0})is not supported", type));
            }
            kernel(image, destImage);
        }

        /// <summary>
        /// Each scale is (source side - 1) / destination side, which keeps the x+1 and y+1
        /// neighbours inside the source. For example, a source 101 wide into 50 gives ScaleX 2.0,
        /// and the last column 49 reads x=98 and 99, within 0..100.
        /// </summary>
        static void ScaleBytes(ImageBuffer image, ImageBuffer destImage)
        {
            ParallelBilinearState state = new ParallelBilinearState();
            int width = destImage.Width;
            int height = destImage.Height;
            state.Channels = image.ColorInfo.GetChannelCount();
            state.ScaleX = (float)(image.Width - 1) / (float)width;
            state.ScaleY = (float)(image.Height - 1) / (float)height;
            state.DestPointer = destImage.ImageData;
            state.DestStride = destImage.Stride;
            state.SourcePointer = image.ImageData;
            state.SourceStride = image.Stride;
            state.BytesPerPixel = image.ColorInfo.GetPixelSize();
            state.SampleFunc = new Func<int, int, Pixel<byte>>(state.ReadPixel);
            // ParallelRunner.vgG receives ProcessThreadBlock with the destination height and
            // width. Each ThreadRange it passes carries one destination row (AgO) and column
            // (Qg9).
            ParallelRunner.vgG(new Action<ThreadRange>(state.ProcessThreadBlock), height, width);
        }


        /// <summary>
        /// State shared by every ProcessThreadBlock call. It is filled in before vgG starts and
        /// only read afterwards.
        /// </summary>
        private sealed class ParallelBilinearState
        {
            public IntPtr SourcePointer;
            public int SourceStride;
            public int BytesPerPixel;       // bytes per pixel
            public int Channels;            // 3 or 4
            public float ScaleX;
            public float ScaleY;
            public Func<int, int, Pixel<byte>> SampleFunc;
            public IntPtr DestPointer;
            public int DestStride;

            /// <summary>
            /// Reads one source pixel at row*stride + col*bytesPerPixel, with bytes in blue, green,
            /// red order. Alpha is read only when there are 4 channels; otherwise it stays 0.
            /// </summary>
            internal unsafe Pixel<byte> ReadPixel(int row, int col)
            {
                byte* p = (byte*)(void*)(this.SourcePointer + row * this.SourceStride + col * this.BytesPerPixel);
                Pixel<byte> result = default(Pixel<byte>);
                result.Blue = p[0];
                result.Green = p[1];
                result.Red = p[2];
                if (this.Channels == 4)
                {
                    result.Alpha = p[3];
                }
                return result;
            }

            /// <summary>
            /// Computes one destination pixel from the four source pixels around its mapped
            /// position. For example, with ScaleX 1.5, column 3 maps to 4.5, so x=4 and xdiff=0.5,
            /// and p1 and p2 each contribute half horizontally.
            /// </summary>
            internal unsafe void ProcessThreadBlock(ThreadRange thread)
            {
                int curBitmapRow = thread.AgO;
                int curBitmapCol = thread.Qg9;
                int x = (int)(ScaleX * curBitmapCol);
                int y = (int)(ScaleY * curBitmapRow);
                float xdiff = (ScaleX * curBitmapCol) - x;
                float ydiff = (ScaleY * curBitmapRow) - y;

                Pixel<byte> p1 = SampleFunc(y, x);
                Pixel<byte> p2 = SampleFunc(y, x + 1);
                Pixel<byte> p3 = SampleFunc(y + 1, x);
                Pixel<byte> p4 = SampleFunc(y + 1, x + 1);

                Pixel<byte> pixel_value = default(Pixel<byte>);
                // The four weights add up to 1, so the result stays within 0..255; the cast
                // truncates, e.g. 127.9 becomes 127.
                pixel_value.Red = (byte)(p1.Red * (1 - xdiff) * (1 - ydiff) + p2.Red * xdiff * (1 - ydiff) + p3.Red * ydiff * (1 - xdiff) + p4.Red * (xdiff * ydiff));
                pixel_value.Green = (byte)(p1.Green * (1 - xdiff) * (1 - ydiff) + p2.Green * xdiff * (1 - ydiff) + p3.Green * ydiff * (1 - xdiff) + p4.Green * (xdiff * ydiff));
                pixel_value.Blue = (byte)(p1.Blue * (1 - xdiff) * (1 - ydiff) + p2.Blue * xdiff * (1 - ydiff) + p3.Blue * ydiff * (1 - xdiff) + p4.Blue * (xdiff * ydiff));
                // Alpha is not interpolated; it is copied from the top-left neighbour.
                pixel_value.Alpha = p1.Alpha;

                // Writes back in the same blue, green, red, alpha order that ReadPixel uses, and
                // writes alpha only for 4 channels.
                byte* destPtr = (byte*)(void*)DestPointer + curBitmapRow * DestStride + curBitmapCol * BytesPerPixel;
                *destPtr = pixel_value.Blue; destPtr[1] = pixel_value.Green; destPtr[2] = pixel_value.Red; if (Channels == 4) { destPtr[3] = pixel_value.Alpha; }
            }
        }
    }



    internal static partial class NearestResampler
    {
        /// <summary>
        /// Signature shared by every nearest-neighbour kernel in the dictionary.
        /// </summary>
        private delegate void NearestKernel(
            ImageBuffer image,
            ImageBuffer destImage);


        /// <summary>
        /// Maps a channel type to its kernel; filled once in the static constructor with byte,
        /// short, int, float and double entries.
        /// </summary>
        static Dictionary<Type, NearestKernel> dictionary;

        static NearestResampler()
        {
            NearestResampler.dictionary = new Dictionary<Type, NearestKernel>();
            dictionary.Add(typeof(byte), CopyNearestBytes);
            dictionary.Add(typeof(short), CopyNearestShorts);
            dictionary.Add(typeof(int), CopyNearestInts);
            dictionary.Add(typeof(float), CopyNearestFloats);
            dictionary.Add(typeof(double), CopyNearestDoubles);
        }

        /// <summary>
        /// Returns a locked buffer over a new array; the caller owns it and must dispose it.
        /// </summary>
        internal static mCw<T> CreateNearestCopy<T>(mCw<T> image, ResampleSize size) where T : struct, hT3
        {
            mCw<T> result = BufferFactory.Lock<T>(new T[size.GetHeight(), size.Width]);
            ResampleNearestInto(image, result);
            return result;
        }

        /// <summary>
        /// Returning from inside both using blocks still disposes the two buffers before the caller
        /// receives the array.
        /// </summary>
        internal static T[,] ResampleNearest<T>(T[,] source, ResampleSize size) where T : struct, hT3
        {
            T[,] array = new T[size.GetHeight(), size.Width];
            using (mCw<T> image = BufferFactory.Lock<T>(source))
            {
                using (mCw<T> destImage = BufferFactory.Lock<T>(array))
                {
                    ResampleNearestInto(image, destImage);
                    return array;
                }
            }
        }

        /// <summary>
        /// Applies the same colour-info match and channel-type lookup as the bilinear path, but
        /// against the nearest-neighbour dictionary.
        /// </summary>
        internal static void ResampleNearestInto(ImageBuffer image, ImageBuffer destImage)
        {
            if (!image.ColorInfo.IsEqual(destImage.ColorInfo, ColorInfo.ComparableParts.TheSame))
            {
                throw new Exception("both images must be of the same ColorMode");
            }
            Type type = image.ColorInfo.GetChannelType();
            NearestKernel kernel;
            if (!dictionary.TryGetValue(type, out kernel))
            {
                throw new Exception(string.Format("Type ({0})is not supported", type));
            }
            kernel(image, destImage);
        }

        /// <summary>
        /// Takes, for each destination pixel, the source pixel at the truncated scaled position.
        /// For example, a source 100 high into 40 gives a ratio of 2.5, so destination row 39 reads
        /// source row (int)97.5 = 97. No -1 is needed here because only one sample is read.
        /// </summary>
        unsafe static void CopyNearestBytes(ImageBuffer image, ImageBuffer destImage)
        {
            float sizex_ratio = (float)image.Width / (float)destImage.Width;
            float sizey_ratio = (float)image.Height / (float)destImage.Height;
            int destWidth = destImage.Width;
            int destHeight = destImage.Height;
            int byteCount = image.ColorInfo.GetChannelCount();
            // Padding at the end of each destination row. For example, width 10 at 3 bytes per
            // pixel with stride 32 leaves 2 bytes to skip.
            int destcolAlign = destImage.Stride - destWidth * image.ColorInfo.GetPixelSize();

            byte* src = (byte*)image.ImageData;
            byte* dest = (byte*)destImage.ImageData;

            for (int destRow = 0; destRow < destHeight; destRow++)
            {
                // Each destination row gets its source row pointer from GetData, so source stride
                // padding never has to be skipped by hand.
                byte* temp = (byte*)image.GetData((int)(destRow * sizey_ratio));

                for (int destCol = 0; destCol < destWidth; destCol++)
                {
                    // Each channel is one byte here, so the channel count is the byte step between
                    // pixels.
                    byte* resultPtr = temp + byteCount * (int)(destCol * sizex_ratio);

                    for (int j = 0; j < byteCount; j++)
                    {
                        *(dest + j) = *(resultPtr + j);
                    }
                    dest += byteCount;
                }

                // Skips the row padding so dest lands on the first byte of the next destination
                // row.
                dest += destcolAlign;
            }
        }

    }

    #region LIpixelMod
    public static class ScaleExtensions
    {
        /// <summary>
        /// Shrinks both sides by factor^downsampleMagnitude, always with nearest-neighbour. A
        /// magnitude of 0 returns the same array instance, not a copy. For example, 1000x750 with
        /// magnitude 2 and factor 2 gives a ratio of 0.25 and a result of 250x187, because 187.5 is
        /// truncated.
        /// </summary>
        public static T[,] ReduceByPowerOfTwo<T>(this T[,] matrix, int downsampleMagnitude = 1, int factor = 2) where T : struct, hT3
        {
            if (downsampleMagnitude < 0) new System.ArgumentOutOfRangeException("downsampleMagnitude", "should be >= 0");

            if (downsampleMagnitude == 0) return matrix;

            double ratio = InversePowerOfTwo(downsampleMagnitude, (float)factor);
            ResampleSize newSize = default(ResampleSize);
            newSize.Width = (int)(BufferFactory.Width<T>(matrix) * ratio);
            newSize.SetHeight((int)(BufferFactory.Height<T>(matrix) * ratio));
            return NearestResampler.ResampleNearest(matrix, newSize);

        }

        /// <summary>
        /// Returns 1 / baseValue^exponent. For example, (3, 2f) gives 0.125, and with baseValue 3
        /// an exponent of 2 gives 1/9.
        /// </summary>
        public static double InversePowerOfTwo(int exponent, float baseValue = 2f)
        {
            double d = Math.Pow((double)baseValue, (double)exponent);
            d = 1.0 / d;
            return d;
        }
    }
    #endregion
}
