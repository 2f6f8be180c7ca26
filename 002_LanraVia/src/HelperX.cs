/*
 * Gathers general helpers used across the program. They read embedded resources, recognise image
 * formats by their leading bytes and patch PNG resolution data, and track file changes through CRC
 * sidecar files. They also pack colors into ARGB integers, filter strings and build HTML links,
 * run XML, JSON and BSON (de)serialisation through XmlSerializer and Json.NET, clamp numbers, wrap
 * angles and manipulate bit flags. Nearly all members are static and independent; the only shared
 * state is the lazily filled resource-name cache and a few read-only color and date constants.
 * Many methods build on each other: the signature checks feed IsImage and the PNG routines, the
 * CRC reader feeds the change check, and Argb2Color feeds the color constants and the HSB
 * conversion. Many conversions report failure by returning null, an empty string or default(T)
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.Text;
using LanraVia;

namespace LanraVia
{
    /// <summary>
    /// Static, so its extension methods on string, byte[], int, double, List&lt;double&gt;,
    /// Exception and T are available wherever the LanraVia namespace is in scope.
    /// </summary>
    public static class HelperX
    {
        /// <summary>
        /// Names of the manifest resources embedded in the assembly holding HelperX; it stays null
        /// until the first FindResourceName call fills it and is then reused for the rest of the
        /// process, so resources of other assemblies are never searched through it.
        /// </summary>
        static List<string> _allResourceNames = null;

        /// <summary>
        /// Collects the embedded resource names of the given assembly, or of HelperX's own assembly
        /// when none is passed; ReadTextFromResource calls it after a failed read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PrintAllResources(System.Reflection.Assembly assembly = null)
        {
            if (assembly == null)
                assembly = typeof(HelperX).GetTypeInfo().Assembly;

            var searchtexts = assembly.GetManifestResourceNames();
            foreach (string searchtext in searchtexts)
            {
            }
        }

        /// <summary>
        /// Finds the full manifest name of a resource from a fragment of it, using the cache in
        /// _allResourceNames.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FindResourceName(string name)
        {
            // The cache is built once, on the first call; later calls only search the stored list.
            if (_allResourceNames == null)
            {
                _allResourceNames = typeof(HelperX).GetTypeInfo().Assembly.GetManifestResourceNames().ToList();
            }

            // Returns the first name, in manifest order, for which ContainsCaseInvariant finds
            // name inside it, so a fragment of the full resource name is enough; null when nothing
            // matches.
            return _allResourceNames.FirstOrDefault(r => r.ContainsCaseInvariant(name));
        }

        /// <summary>
        /// Reads a whole embedded resource as text with StreamReader's default decoding (UTF-8
        /// unless a byte-order mark selects another encoding); returns null on any failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadTextFromResource(string resourcename, System.Reflection.Assembly assembly = null)
        {
            try
            {
                if (assembly == null)
                    assembly = typeof(HelperX).GetTypeInfo().Assembly;

                // GetManifestResourceStream returns null for an unknown name; the StreamReader
                // constructor then throws ArgumentNullException, which the catch turns into a null
                // result. Disposing the reader also disposes the stream.
                var stream = assembly.GetManifestResourceStream(resourcename);

                string text = "";
                using (var reader = new System.IO.StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }

                return text;
            }
            catch (Exception)
            {
                PrintAllResources(assembly);
                return null;
            }
        }

        /// <summary>
        /// Extension on the resource name that returns the raw bytes of an embedded resource, or
        /// null when it is missing or reading fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ReadImageFromResource(this string resourcename, System.Reflection.Assembly assembly = null)
        {
            try
            {
                if (assembly == null)
                    assembly = typeof(HelperX).GetTypeInfo().Assembly;

                using (var stream = assembly.GetManifestResourceStream(resourcename))
                {
                    // An unknown resource name yields a null stream, which is answered with null
                    // rather than an exception.
                    if (stream == null)//something wrong here
                        return null;

                    // The buffer is sized from the stream's reported Length, so the whole resource
                    // is expected in one array.
                    var imageBytes = new byte[stream.Length];
                    stream.Read(imageBytes, 0, imageBytes.Length);
                    return imageBytes;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Scales an image to fit inside a box while keeping its aspect ratio, then centers it. The
        /// smaller of the two scale ratios wins, so neither side overflows the box. Example: a
        /// 200x100 image in a 100x100 box gives ratios 0.5 and 1, so ratio 0.5, size 100x50, left 0
        /// and top 25. A zero image size gives an infinite ratio through float division rather than
        /// an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CenterFitImage(float image_w, float image_h, float fitin_w, float fitin_h, out float left, out float top, out float width, out float height)
        {
            float w_ratio = fitin_w / image_w;
            float h_ratio = fitin_h / image_h;

            float ratio = Math.Min(w_ratio, h_ratio);
            width = image_w * ratio;
            height = image_h * ratio;

            // center the image
            left = (fitin_w - width) / 2;
            top = (fitin_h - height) / 2;
        }

        /// <summary>
        /// True for JPEG, PNG or BMP, as judged by the signature checks below; TIFF and SVG have
        /// their own checks but are not included here.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool IsImage(byte[] bytes)
        {
            return IsImageJpg(bytes) || IsImagePng(bytes) || IsImageBmp(bytes);
        }

        /// <summary>
        /// Width and height sit in bytes 16..19 and 20..23 of a PNG, most significant byte first.
        /// They are reversed before BitConverter, which reads in the machine's byte order
        /// (little-endian on the usual platforms). Without the PNG signature it returns false with
        /// both sizes 0; an array that passes the signature check but is shorter than 24 bytes
        /// throws IndexOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetPngSize(byte[] bytes, out int width, out int height)
        {
            if (IsImagePng(bytes))
            {
                width = BitConverter.ToInt32(new byte[] { bytes[19], bytes[18], bytes[17], bytes[16] }, 0);
                height = BitConverter.ToInt32(new byte[] { bytes[23], bytes[22], bytes[21], bytes[20] }, 0);
                return true;
            }
            else
            {
                width = 0;
                height = 0;
                return false;
            }
        }

        /// <summary>
        /// Byte 25 of a PNG header holds the color type; only the value 3 makes this true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPngPalette(byte[] bytes)
        {
            if (IsImagePng(bytes))
            {
                bool alpha = bytes[24] == 8;
                bool isindexed = bytes[25] == 3;//3 = indexed
                return isindexed;
            }
            return false;
        }

        /// <summary>
        /// Reads the whole file into memory and runs it through Crypt.Crc32; exceptions from
        /// File.ReadAllBytes, such as a missing file, reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetFileCrc32(string filename)
        {
            byte[] data = File.ReadAllBytes(filename);
            var crc = new Crypt.Crc32();
            crc.AddData(data);
            return crc.Crc32Value;
        }

        /// <summary>
        /// Compares the current CRC with the decimal value stored in a sidecar file named filename
        /// + ".crc". A missing sidecar, or text that does not parse as uint, counts as changed, so
        /// a file seen for the first time reports true. Callers record the new state with UpdateCrc
        /// afterwards; without that call the sidecar never reflects the current content.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool FileHasChangedCrc(string filename)
        {
            var crcfile = filename + ".crc";
            if (!File.Exists(crcfile)) return true;

            uint oldcrc;
            if (!uint.TryParse(File.ReadAllText(crcfile), out oldcrc))
                return true;

            var newcrc = GetFileCrc32(filename);

            return newcrc != oldcrc;
        }

        /// <summary>
        /// Writes the current CRC as decimal text into the sidecar, overwriting any earlier one;
        /// this is the value FileHasChangedCrc compares against.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateCrc(string filename)
        {
            var crcfile = filename + ".crc";
            var newcrc = GetFileCrc32(filename);
            File.WriteAllText(crcfile, newcrc.ToString());
        }


        /// <summary>
        /// Day zero of the OLE Automation date scale. The two methods below convert by adding whole
        /// and fractional days to it or subtracting it.
        /// </summary>
        static DateTime OADateBase = new DateTime(1899, 12, 30);

        /// <summary>
        /// Example: 1.5 gives the base plus one day and twelve hours; negative values move before
        /// the base.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime FromOADate(double oadate)
        {
            return OADateBase.AddDays(oadate);
        }

        /// <summary>
        /// Inverse of FromOADate. The DateTime's Kind is ignored, so local and UTC values with
        /// equal ticks give the same number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ToOADate(DateTime date)
        {
            return (date - OADateBase).TotalDays;
        }

        #region PNG-resolution
        /// <summary>
        /// Sets the horizontal and vertical resolution stored in a PNG to newdpi. The array is
        /// searched for the four-byte chunk type in ident. When it appears exactly once, its two
        /// 4-byte values, unit byte and CRC are patched in place; when it appears any other number
        /// of times, a new 21-byte chunk is built and inserted. Returns true only when the array
        /// was modified: a non-PNG, a unit other than 1, or a resolution that already rounds to
        /// newdpi on both axes returns false. The insert path replaces the caller's array through
        /// ref.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PngUpdateResolutionDpi(ref byte[] bytes, int newdpi)
        {
            if (IsImagePng(bytes))
            {
                var ident = new byte[] { 0x70, 0x48, 0x59, 0x73 };
                // PatternAt yields the start positions of ident. The offsets below count from that
                // position: +4 and +8 are the two values, +12 the unit byte, +13 the CRC.
                var result = bytes.PatternAt(ident).ToList();
                if (result.Count == 1) //exactly one 
                {
                    var index1 = result[0] + 4;
                    // Values are stored most significant byte first, hence the reversed order
                    // handed to BitConverter.
                    var ppux = BitConverter.ToInt32(new byte[] { bytes[index1 + 3], bytes[index1 + 2], bytes[index1 + 1], bytes[index1 + 0], }, 0);
                    var index2 = result[0] + 8;
                    var ppuy = BitConverter.ToInt32(new byte[] { bytes[index2 + 3], bytes[index2 + 2], bytes[index2 + 1], bytes[index2 + 0], }, 0);
                    var index3 = result[0] + 12;
                    var unit = bytes[index3];
                    var index4 = result[0] + 13;
                    var oldcrc = BitConverter.ToUInt32(new byte[] { bytes[index4 + 3], bytes[index4 + 2], bytes[index4 + 1], bytes[index4 + 0], }, 0);
                    // The CRC covers the 13 bytes from the type field through the unit byte (4
                    // type + 4 + 4 + 1), not the length field before it.
                    var chunk_type_data = new byte[13];
                    Array.Copy(bytes, result[0], chunk_type_data, 0, 13);
                    var crc = new Crypt.Crc32();
                    crc.AddData(chunk_type_data);
                    if (unit == 1) //resolution in per meter?
                    {
                        // Converts with the factor 0.025403546: a stored 2834 gives 2834 ×
                        // 0.025403546 ≈ 71.99, which rounds to 72.
                        int cur_dpix = (int)Math.Round(ppux * 0.025403546f, 0);
                        int cur_dpiy = (int)Math.Round(ppuy * 0.025403546f, 0);

                        // Both axes are rewritten with the same value, even if only one of them
                        // differs.
                        if (cur_dpix != newdpi || cur_dpiy != newdpi)
                        {
                            // newdpi is divided by the factor and truncated, so 72 gives 2834.25
                            // and is stored as 2834. GetBytes yields machine-order bytes, which
                            // are written back reversed to keep the file's most-significant-first
                            // layout.
                            byte[] newdata = BitConverter.GetBytes((int)(newdpi / 0.025403546f));
                            bytes[index1 + 3] = newdata[0];
                            bytes[index1 + 2] = newdata[1];
                            bytes[index1 + 1] = newdata[2];
                            bytes[index1 + 0] = newdata[3];
                            bytes[index2 + 3] = newdata[0];
                            bytes[index2 + 2] = newdata[1];
                            bytes[index2 + 1] = newdata[2];
                            bytes[index2 + 0] = newdata[3];

                            // The CRC is recomputed over the patched 13 bytes, because the stored
                            // CRC must match the chunk's current content.
                            chunk_type_data = new byte[13];
                            Array.Copy(bytes, result[0], chunk_type_data, 0, 13);
                            crc = new Crypt.Crc32();
                            crc.AddData(chunk_type_data);
                            byte[] newcrc = BitConverter.GetBytes(crc.Crc32Value);
                            bytes[index4 + 3] = newcrc[0];
                            bytes[index4 + 2] = newcrc[1];
                            bytes[index4 + 1] = newcrc[2];
                            bytes[index4 + 0] = newcrc[3];
                            return true;
                        }
                    }
                }
                else //not found, insert new
                {
                    // Template chunk of 21 bytes: a 4-byte length of 9, the same type bytes, two
                    // 4-byte values at offsets 8 and 12, unit byte 1 at offset 16 and the CRC at
                    // 17..20.
                    ident = new byte[] { 0, 0, 0, 9, 0x70, 0x48, 0x59, 0x73, 0, 0, 0, 0, 0, 0, 0, 0, 0x01, 0, 0, 0, 0x00 };
                    byte[] newdata = BitConverter.GetBytes((int)(newdpi / 0.025403546f));
                    int index1 = 8;
                    int index2 = 12;
                    ident[index1 + 3] = newdata[0];
                    ident[index1 + 2] = newdata[1];
                    ident[index1 + 1] = newdata[2];
                    ident[index1 + 0] = newdata[3];
                    ident[index2 + 3] = newdata[0];
                    ident[index2 + 2] = newdata[1];
                    ident[index2 + 1] = newdata[2];
                    ident[index2 + 0] = newdata[3];
                    var chunk_type_data = new byte[13];
                    // The CRC again starts at the type field, offset 4, and spans 13 bytes.
                    Array.Copy(ident, 4, chunk_type_data, 0, 13);
                    var crc = new Crypt.Crc32();
                    crc.AddData(chunk_type_data);
                    byte[] newcrc = BitConverter.GetBytes(crc.Crc32Value);
                    int index4 = 17;
                    ident[index4 + 3] = newcrc[0];
                    ident[index4 + 2] = newcrc[1];
                    ident[index4 + 1] = newcrc[2];
                    ident[index4 + 0] = newcrc[3];



                    // 33 = 8 signature bytes plus the 25-byte first chunk (4 length, 4 type, 13
                    // data, 4 CRC), so the new chunk lands directly after it.
                    int splitindex = 33;//Location must be after IHDR 0..32
                    int last = bytes.Length - splitindex;
                    // The new array is 21 bytes longer; everything from offset 33 onward is
                    // shifted back by the chunk size.
                    var newbytes = new byte[splitindex + ident.Length + last];

                    Array.Copy(bytes, 0, newbytes, 0, splitindex);
                    Array.Copy(ident, 0, newbytes, splitindex, ident.Length);
                    Array.Copy(bytes, splitindex, newbytes, splitindex + ident.Length, last);

                    bytes = newbytes;


                    return true;
                }
            }
            return false;
        }
        #endregion
        #region Images

        /// <summary>
        /// Checks a length over 5 and the first four signature bytes; the remaining signature bytes
        /// are not examined.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsImagePng(byte[] bytes)
        {
            if (bytes == null)
                return false;
            if (bytes.Length > 5 &&
                bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts both the little-endian and the big-endian header form; either must start the
        /// array, and the array must be longer than 5 bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsImageTif(byte[] bytes)
        {
            if (bytes == null)
                return false;
            if (bytes.Length > 5 &&
                ((bytes[0] == 0x49 && bytes[1] == 0x49 && bytes[2] == 0x2a && bytes[3] == 0x00)//little endian
                || (bytes[0] == 0x4d && bytes[1] == 0x4d && bytes[2] == 0x00 && bytes[3] == 0x2a))//big endian
                )
            {
                return true;
            }
            return false;
        }




        /// <summary>
        /// Only the two leading signature bytes are checked, plus a minimum length of 16 bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsImageBmp(byte[] bytes)
        {
            if (bytes == null)
                return false;
            if (bytes.Length > 15 &&
                bytes[0] == 0x42 && bytes[1] == 0x4D)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks for "svg" through ContainsCaseInvariant in the text that ToStringByteArray builds
        /// from the array with argument 10.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSvg(this byte[] bytes)
        {
            if (bytes == null)
                return false;

            string s = bytes.ToStringByteArray(10);
            return s.ContainsCaseInvariant("svg");
        }

        /// <summary>
        /// Needs the start marker at the front and the end marker at the back, so a truncated JPEG
        /// with a valid header is rejected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsImageJpg(byte[] bytes)
        {
            if (bytes == null)
                return false;

            var l = bytes.Length;
            if (l > 5 &&
                bytes[0] == 0xFF && bytes[1] == 0xD8 &&
                bytes[l - 2] == 0xFF && bytes[l - 1] == 0xD9)
            {
                return true;
            }

            return false;
        }

        #endregion Images

        #region copy streams
        /// <summary>
        /// writes a utf8 string into the output stream
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopyStringStream(string utf8string, Stream writestream)
        {
            try
            {
                // GetBytes adds no byte-order mark. The bytes are copied into writestream at its
                // current position, and the target is neither flushed nor closed.
                var data = new UTF8Encoding().GetBytes(utf8string);
                using (var ms = new MemoryStream(data))
                {
                    ms.CopyTo(writestream);
                }
            }
            catch (Exception)
                {
                throw;
                }
            }

        /// <summary>
        /// Reads sourcestream from its current position to the end and decodes the bytes as UTF-8;
        /// the source stays open and errors reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CopyStringStream(Stream sourcestream)
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    sourcestream.CopyTo(ms);
                    return new UTF8Encoding().GetString(ms.ToArray(), 0, (int)ms.Length);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike CopyStringStream, this lets StreamReader detect the encoding and disposes the
        /// stream together with the reader; any failure gives an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadStringStream(Stream stream)
        {
            try
            {
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }

            return String.Empty;
        }
        #endregion


        /// <summary>
        /// Lazy: lines are read only as the caller enumerates. The reader, and with it the stream,
        /// is disposed when enumeration finishes or the enumerator is disposed. Returned lines
        /// carry no line-break characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<string> ReadLinesStream(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                string s;
                while ((s = reader.ReadLine()) != null)
                {
                    yield return s;
                }
            }
        }


        #region json-serialiseation 
        /// <summary>
        /// Copies from the stream's current position to its end into a new array; the source stays
        /// open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] CopyStreamToByteArray(Stream sourcestream)
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    sourcestream.CopyTo(ms);
                    return ms.ToArray();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Packs four channels into one int as 0xAARRGGBB. Each argument is cast to byte first,
        /// keeping only its low 8 bits, so 256 becomes 0 and -1 becomes 255. Alpha 255 sets the
        /// sign bit: Argb2Color(255, 255, 0, 0) is 0xFFFF0000, which is -65536 as an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Argb2Color(int a, int r, int g, int b)
        {
            return (((byte)(a) << 24) | ((byte)(r) << 16) | ((byte)(g) << 8) | (byte)(b));
        }
        /// <summary>
        /// Same packing with alpha fixed at 255, fully opaque.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Rgb2Color(int r, int g, int b)
        {
            int a = 255;
            return (((byte)(a) << 24) | ((byte)(r) << 16) | ((byte)(g) << 8) | (byte)(b));
        }

        /// <summary>
        /// Packed values computed once at type initialisation and returned by the Color properties
        /// below.
        /// </summary>
        static readonly int _colorWhite = Rgb2Color(255, 255, 255);
        static readonly int _colorBlack = Rgb2Color(0, 0, 0);
        static readonly int _colorGrey = Rgb2Color(100, 100, 100);
        static readonly int _colorDarkGrey = Rgb2Color(30, 30, 30);
        static readonly int _colorBlue = Rgb2Color(0, 0, 255);
        static readonly int _colorGreen = Rgb2Color(0, 255, 0);
        static readonly int _colorLightBlue = Rgb2Color(100, 100, 255);

        public static int ColorWhite
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _colorWhite; }
        }

        public static int ColorBlack
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _colorBlack; }
        }

        public static int ColorGrey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _colorGrey; }
        }

        public static int ColorDarkGrey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _colorDarkGrey; }
        }

        public static int ColorBlue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _colorBlue; }
        }

        public static int ColorGreen
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _colorGreen; }
        }

        public static int ColorLightBlue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _colorLightBlue; }
        }

        /// <summary>
        /// Takes channels in the range 0..1 and scales them by 255 with truncation, so 0.5 gives
        /// 127 and 1.0 gives 255. Values outside 0..1 wrap through the byte cast in the int
        /// overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Argb2Color(double a, double r, double g, double b)
        {
            return Argb2Color((int)(a * 255), (int)(r * 255), (int)(g * 255), (int)(b * 255));
        }

        /// <summary>
        /// Converts hue in degrees, and saturation and brightness in 0..1, to a packed color by the
        /// six-sector HSV scheme. h = hue / 60 picks sector i, f is the position inside that
        /// sector, and p, q and t are the intermediate channel levels. Example: hue 120, saturation
        /// 1, brightness 1 gives i = 2, f = 0, p = 0, t = 0, so r = 0, g = 1, b = 0, pure green
        /// 0xFF00FF00. A hue of 360 or more, or below 0, matches no case and yields r = g = b = 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Hsb2Color(float hue, float saturation, float brightness, float alpha = 1)
        {
            float r = 0;
            float g = 0;
            float b = 0;
            // Zero or negative saturation gives a grey whose level is the brightness.
            if (saturation <= 0.0)
            {
                r = brightness;
                g = brightness;
                b = brightness;
            }
            else
            {
                var h = hue / 60.0f;
                int i = (int)Math.Floor(h);
                var f = h - i;
                var p = brightness * (1.0f - saturation);
                var q = brightness * (1.0f - saturation * f);
                var t = brightness * (1.0f - saturation * (1.0f - f));

                switch (i)
                {
                    case 0:
                        r = brightness;
                        g = t;
                        b = p;
                        break;
                    case 1:
                        r = q;
                        g = brightness;
                        b = p;
                        break;
                    case 2:
                        r = p;
                        g = brightness;
                        b = t;
                        break;
                    case 3:
                        r = p;
                        g = q;
                        b = brightness;
                        break;
                    case 4:
                        r = t;
                        g = p;
                        b = brightness;
                        break;
                    case 5:
                        r = brightness;
                        g = p;
                        b = q;
                        break;
                }

            }
            return HelperX.Argb2Color(alpha, r, g, b);
        }

        /// <summary>
        /// applies alpha to a color - alpha: 0=full, 1=transparent
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ApplyAlpha2Color(int color, double alpha)
        {
            // Color2Argb returns BitConverter bytes, which on little-endian machines run blue,
            // green, red, alpha; hence indices 2, 1 and 0 for r, g and b. The alpha argument is
            // inverted: 0 gives 255, 1 gives 0, and 0.25 gives (int)(0.75 × 255) = 191. The
            // color's own alpha is discarded.
            var rgba = Color2Argb(color);
            return Argb2Color((int)((1.0 - alpha) * 255), (int)rgba[2], (int)rgba[1], (int)rgba[0]);
        }

        /// <summary>
        /// The bytes come in BitConverter order; on little-endian machines index 0 is blue, 1
        /// green, 2 red and 3 alpha.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Color2Argb(int color)
        {
            return BitConverter.GetBytes(color);
        }

        /// <summary>
        /// Returns red, green, blue and alpha as floats in 0..1, reordered from the BitConverter
        /// bytes; for example, 0xFF0000FF gives {0, 0, 1, 1}.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float[] Color2FloatRGBA(int color)
        {
            var rgb = BitConverter.GetBytes(color);
            var c = new float[]
            {
                rgb[2] / (float) 255, rgb[1] / (float)255, rgb[0] / (float)255, rgb[3] / (float)255
            };
            return c;
        }


        /// <summary>
        /// On little-endian machines byte 3 is the top byte, which is the alpha channel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte Color2Alpha(int color)
        {
            var rgb = BitConverter.GetBytes(color);
            return rgb[3];
        }


        /// <summary>
        /// Count() may walk the whole sequence when it is not a collection, so a lazy sequence is
        /// run once just for this check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsListNotEmpty<T>(IEnumerable<T> list)
        {
            if (list == null) return false;
            return (list.Count() > 0);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsListEmpty<T>(IEnumerable<T> list)
        {
            if (list == null) return true;
            return (list.Count() == 0);
        }

        /// <summary>
        /// Reports the token's state without throwing, so the caller decides how to stop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckCancelRequested(CancellationToken canceltoken, string source)
        {
            if (canceltoken.IsCancellationRequested)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Formats the managed thread id in brackets, for example "[7]".
        /// </summary>
        public static string CurrentThreadId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "[" + Thread.CurrentThread.ManagedThreadId.ToString() + "]"; }
        }

        /// <summary>
        /// Returns the element of an ascending list that lies closest to d. It walks to the first
        /// element greater than d and compares the distances to that element and its predecessor; a
        /// tie goes to the larger one. Example with {1, 2, 4}: d = 2.4 gives 2, and d = 3 gives 4
        /// (distances 1 and 1). A d below the first element gives the first, a d above the last
        /// gives the last, and an empty list makes Last() throw InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ArrayGetClosest(this List<double> array_of_values, double d)
        {
            for (int i = 0; i <= array_of_values.Count - 1; i++)
            {
                if (d == array_of_values[i])
                {
                    return d;
                }
                else if (array_of_values[i] > d)
                {
                    if (i == 0)
                    {
                        return array_of_values[0];
                    }
                    else
                    {
                        double l = d - array_of_values[i - 1];
                        double u = array_of_values[i] - d;
                        if (l < u)
                        {
                            return array_of_values[i - 1];
                        }
                        else
                        {
                            return array_of_values[i];
                        }
                    }
                }
            }
            return array_of_values.Last();
        }

        /// <summary>
        /// Same search as ArrayGetClosest, plus a fraction that depends on where d lies between its
        /// two neighbours. Example with {0, 10}: d = 3 returns 0 with fraction 0.5 - 3/10 = 0.2,
        /// and d = 8 returns 10 with fraction 0.5 + 2/10 = 0.7. Exact matches and values outside
        /// the list leave fraction at 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ArrayGetClosestWithFraction(List<double> array_of_values, double d, out double fraction)
        {
            fraction = 0;
            for (int i = 0; i <= array_of_values.Count - 1; i++)
            {
                if (d == array_of_values[i])
                {
                    return d;
                }
                else if (array_of_values[i] > d)
                {
                    if (i == 0)
                    {
                        return array_of_values[0];
                    }
                    else
                    {
                        double dist_to_lower = d - array_of_values[i - 1];
                        double dist_to_upper = array_of_values[i] - d;
                        if (dist_to_lower < dist_to_upper)
                        {
                            fraction = 0.5 - (dist_to_lower / (array_of_values[i] - array_of_values[i - 1]));
                            return array_of_values[i - 1];
                        }
                        else
                        {
                            fraction = 0.5 + (dist_to_upper / (array_of_values[i] - array_of_values[i - 1]));
                            return array_of_values[i];
                        }
                    }
                }
            }
            return array_of_values.Last();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HtmlLink(this string link, string name = null, bool always = false)
        {
            if (name == null)
                name = link;

            if (link.Contains("@"))
            {
                return string.Format("<a href=\"mailto://{0}\" target=\"_blank\">{1}</a>", link, name);
            }
            else if (link.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
            {
                return string.Format("<a href=\"{0}\" target=\"_blank\">{1}</a>", link, name);
            }
            else if (always || link.StartsWith("www.", StringComparison.CurrentCultureIgnoreCase))
            {
                return string.Format("<a href=\"http://{0}\" target=\"_blank\">{1}</a>", link, name);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ReplaceLinkHtml(ref string info, string start)
        {
            var startindex = info.IndexOf(start);
            if (startindex == -1)
                return false;
            startindex = startindex + start.Length;
            int endindex = startindex + 1;
            do
            {
                endindex++;
            }
            while (endindex < info.Length && info[endindex] != ',' && info[endindex] != ' ' && info[endindex] != '\n' && info[endindex] != '\r');

            var link = HtmlLink(info.Substring(startindex, endindex - startindex), null, true);
            var s1 = info.Substring(0, startindex);
            var s2 = endindex < info.Length ? info.Substring(endindex) : "";

            info = s1 + link + s2;
            return true;
        }

        /// <summary>
        /// Empty or null addtext changes nothing. A text that is null, empty or whitespace only is
        /// replaced by addtext, so no leading separator appears.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddToString(ref string text, string seperator, string addtext)
        {
            if (string.IsNullOrEmpty(addtext))
                return;
            if (string.IsNullOrWhiteSpace(text))
                text = addtext;
            else
                text = text + seperator + addtext;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddLine(ref string text, string addtext)
        {
            AddToString(ref text, Environment.NewLine, addtext);
        }

        /// <summary>
        /// Keeps only digits, in their original order: "a1-2b" becomes "12". A null value throws
        /// when foreach reaches it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Filter_09(string value)
        {
            string filtered = "";

            string whitelist = "01234567890";

            foreach (char c in value)
            {
                if (whitelist.IndexOf(c) >= 0)
                {
                    filtered = filtered + c;
                }
            }
            return filtered;
        }

        /// <summary>
        /// Like Filter_09 but also keeps '.' and '-', so "-1.5 m" becomes "-1.5"; the result is not
        /// checked to be a valid number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Filter_digit(string value)
        {
            string filtered = "";

            string whitelist = "01234567890.-";

            foreach (char c in value)
            {
                if (whitelist.IndexOf(c) >= 0)
                {
                    filtered = filtered + c;
                }
            }
            return filtered;
        }

        /// <summary>
        /// Also keeps ',', so "1,5 kg" becomes "1,5".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Filter_digitcomma(string value)
        {
            string filtered = "";

            string whitelist = "01234567890,.-";

            foreach (char c in value)
            {
                if (whitelist.IndexOf(c) >= 0)
                {
                    filtered = filtered + c;
                }
            }
            return filtered;
        }

        /// <summary>
        /// Collapses every run of single into one occurrence. Replace works in one pass, so three
        /// spaces first become two, and the loop repeats until no pair is left: "a   b" with " "
        /// gives "a b". An empty single makes Replace throw ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FilterDoublettes(string value, string single)
        {
            var s = single + single;
            while (value.Contains(s))
                value = value.Replace(s, single);
            return value;
        }

        /// <summary>
        /// Keeps ASCII letters, digits, '.' and '_', plus space or '+' when the flags ask for them;
        /// null or empty input gives an empty string. Example: "a-b c+" gives "abc", or "ab c+"
        /// with both flags set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Filter_09azAZ(string value, bool allow_blank = false, bool allow_plus = false)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            string filtered = "";

            string whitelist = "._01234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if (allow_blank)
                whitelist = whitelist + " ";
            if (allow_plus)
                whitelist = whitelist + "+";


            foreach (char c in value)
            {
                if (whitelist.IndexOf(c) >= 0)
                {
                    filtered = filtered + c;
                }
            }
            return filtered;
        }


        /// <summary>
        /// Same whitelist, but each rejected character is replaced by replace, which may be longer
        /// or empty, instead of being dropped: "a b/c" with "-" gives "a-b-c".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Filter_09azAZ_replace(string value, string replace)
        {
            string filtered = "";

            string whitelist = "._01234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

            foreach (char c in value)
            {
                if (whitelist.IndexOf(c) >= 0)
                {
                    filtered = filtered + c;
                }
                else
                {
                    filtered = filtered + replace;
                }
            }
            return filtered;
        }


        /// <summary>
        /// Turns spaces into underscores and lowercases with culture-sensitive ToLower before
        /// filtering to a-z, 0-9 and '_': "Hello World!" gives "hello_world". Non-ASCII letters are
        /// removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string StringAZ_09(string s, bool allow_blank = false)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;
            string newstring = "";
            string uselist = "0123456789abcdefghijklmnopqrstuvwxyz_";
            if (allow_blank)
                uselist += " ";
            foreach (var c in s.Replace(" ", "_").ToLower().ToCharArray())
                if (uselist.Contains(c.ToString()))
                    newstring += c.ToString();
            return newstring;
        }

        /// <summary>
        /// Local time as yyyyMMdd_HHmmss: 15 characters that sort chronologically as text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string NowToString()
        {
            return DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }


        /// <summary>
        /// Drops every character that Path.GetInvalidFileNameChars lists for the current platform,
        /// so results can differ between operating systems; '/' is removed as well.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ProperFilename(string filename)
        {
            var invalidChars = Path.GetInvalidFileNameChars();

            string filtered = "";
            foreach (char c in filename)
            {
                if (!invalidChars.Contains(c))
                {
                    filtered = filtered + c;
                }
            }
            return filtered;
        }

        /// <summary>
        /// simple hash, 8 hex digits
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetHash8(this string text)
        {
            // Adds every UTF-8 byte to a fixed seed, so the same bytes in any order hash alike.
            // "X4" prints uppercase hex with at least four digits, and the padding brings it to
            // eight: "A" gives 123456789 + 65 = 0x75BCD56, shown as "075BCD56". The sum wraps
            // silently in the default unchecked context.
            int sum = 123456789;
            foreach (var b in Encoding.UTF8.GetBytes(text))
                sum += (int)b;

            var s = sum.ToString("X4");
            if (s.Length < 8)
            {
                s = new string('0', 8 - s.Length) + s;
            }
            return s;
        }

        /// <summary>
        /// keeps only the first maxlines lines
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TruncMaxLines(string value, int maxlines)
        {
            // Splits on CRLF, LF or CR, with "\r\n" listed first so a CRLF counts as one break. It
            // keeps maxlines entries and joins them with Environment.NewLine, which also
            // normalises the line endings. A maxlines of 0 or less gives an empty string.
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            var onlythosecount = value.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Take(maxlines).ToArray();
            return string.Join(Environment.NewLine, onlythosecount);
        }

        /// <summary>
        /// &lt;br&gt; and &lt;p&gt;, in exactly that lowercase form, become line breaks, and one
        /// pass collapses doubled breaks. The non-greedy regex then deletes every remaining tag, so
        /// "a&lt;br&gt;&lt;b&gt;b&lt;/b&gt;" gives "a", a line break and "b". Entities such as
        /// &amp;amp; are left as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RemoveHtmlTags(string value)
        {
            if (value != null)
            {
                value = value.Replace("<br>", "\n").Replace("<p>", "\n").Replace("\n\n", "\n");
                value = Regex.Replace(value, "<.*?>", string.Empty);
            }
            return value;
        }

        #region Json-Text serialization

        /// <summary>
        /// Encodes the string as UTF-8 and lets XmlSerializer read it from a memory stream. Any
        /// failure, including invalid XML or a type XmlSerializer cannot handle, is passed out
        /// through exception together with default(T).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T DeserialiseXmlString<T>(this string xml, out Exception exception)
        {
            try
            {
                exception = null;
                var data = new UTF8Encoding().GetBytes(xml);
                using (var ms = new MemoryStream(data))
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(ms);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                return default(T);
            }
        }

        /// <summary>
        /// Serialises into memory and decodes every written byte as UTF-8, including any that
        /// precede the first '&lt;', unlike the overload below. Errors are passed out through
        /// exception with an empty string as the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SerialiseXmlString<T>(this T data, out Exception exception)
        {
            try
            {
                exception = null;
                using (var ms = new MemoryStream())
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                    serializer.Serialize(ms, data);
                    return new UTF8Encoding().GetString(ms.ToArray(), 0, (int)ms.Length);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                return ""; //important!
            }
        }

        /// <summary>
        /// Accepts optional namespaces, for example an empty set to leave out the default xmlns
        /// declarations. Decoding starts at the first '&lt;', so anything the writer puts before
        /// it, such as a byte-order mark if one is written, is dropped. Errors are rethrown to the
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SerialiseXmlString<T>(T data, XmlSerializerNamespaces namespaces = null)
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                    if (namespaces == null)
                        serializer.Serialize(ms, data);
                    else
                        serializer.Serialize(ms, data, namespaces);
                    byte[] bytes = ms.ToArray();
                    // With no '<' at all, IndexOf returns -1, GetString throws, and the exception
                    // reaches the caller.
                    var start = Array.IndexOf(bytes, (byte)'<');
                    return new UTF8Encoding().GetString(bytes, start, (int)ms.Length - start);
                }
            }
            catch (Exception ex)
            {
                throw ex; //important!
            }
        }
        #endregion



        #region bson serialization
        //makes smaller files
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] SerialiseJsonBinary<T>(T original_object)
        {
            // Writes the object as BSON through Json.NET with SkipReadonlyPropertiesResolver, so
            // only settable properties without SQLite's ignore attribute are stored; any failure
            // gives null. DeserialiseJsonBinary reads the bytes back without that resolver.
            try
            {

                using (var ms = new MemoryStream())
                {
                    using (BsonWriter writer = new BsonWriter(ms))
                    {
                        var serial = new JsonSerializer();
                        serial.ContractResolver = new SkipReadonlyPropertiesResolver();
                        serial.Serialize(writer, original_object);
                        return ms.ToArray();
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Reads BSON produced by SerialiseJsonBinary into T; null input or any read error gives
        /// default(T).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T DeserialiseJsonBinary<T>(byte[] bytes)
        {
            try
            {
                if (bytes == null)
                    return default(T);
                using (var ms = new MemoryStream(bytes))
                {
                    using (BsonReader writer = new BsonReader(ms))
                    {
                        var serial = new JsonSerializer();
                        return serial.Deserialize<T>(writer);
                    }
                }
            }
            catch (Exception)
            {

                return default(T);
            }

        }
        #endregion


        #region Json-Text serialization

        /// <summary>
        /// Parses JSON text leniently. Text with neither '{' nor '}' returns default(T), and
        /// everything after the last '}' or ']' is cut off, so {"a":1} trailing is read as {"a":1}.
        /// With ignoredatetimeparsingerrors only SafeDateTimeConvertor is applied, not the settings
        /// below; otherwise $type hints are honoured and JSON nulls leave target members unchanged.
        /// Any exception, including one from a null json, yields default(T).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T DeserialiseJsonString<T>(this string json, bool ignoredatetimeparsingerrors = false)
        {
            try
            {
                if (!json.Contains("{") && !json.Contains("}"))
                {
                    return default(T);
                }

                //ignore everythin following
                var lastok = json.LastIndexOf('}');
                var lastok1 = json.LastIndexOf(']');
                var lastok2 = Math.Max(lastok, lastok1);
                var lastdata = json.Length - 1;
                // A text already ending in '}' or ']' is kept whole. If only one of the two
                // characters occurs, Max picks it, since LastIndexOf returns -1 for the other.
                if (lastok2 < lastdata)
                {
                    json = json.Substring(0, lastok2 + 1);
                }
                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    NullValueHandling = NullValueHandling.Ignore
                };
                return ignoredatetimeparsingerrors ?
                    JsonConvert.DeserializeObject<T>(json, new SafeDateTimeConvertor()) :
                    JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (Exception ex)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Non-generic twin of DeserialiseJsonString&lt;T&gt; for a Type known only at runtime,
        /// with the same trimming and options; failures and text without braces give null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object DeserialiseJsonString(string json, Type type, bool ignoredatetimeparsingerrors = false)
        {
            try
            {
                if (!json.Contains("{") && !json.Contains("}"))
                {
                    return null;
                }

                //ignore everythin following
                var lastok = json.LastIndexOf('}');
                var lastok1 = json.LastIndexOf(']');
                var lastok2 = Math.Max(lastok, lastok1);
                var lastdata = json.Length - 1;
                if (lastok2 < lastdata)
                {
                    json = json.Substring(0, lastok2 + 1);
                }
                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    NullValueHandling = NullValueHandling.Ignore
                };
                return ignoredatetimeparsingerrors ?
                    JsonConvert.DeserializeObject(json, type, new SafeDateTimeConvertor()) :
                    JsonConvert.DeserializeObject(json, type, settings);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Indented output that also writes default values and keeps read-only properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SerialiseJsonStringFull<T>(T data)
        {
            return SerialiseJsonString<T>(data, false, Newtonsoft.Json.Formatting.Indented, Newtonsoft.Json.DefaultValueHandling.Include);
        }

        /// <summary>
        /// TypeNameHandling.Auto adds $type where the runtime type differs from the declared one,
        /// so DeserialiseJsonString can restore it. Reference loops are skipped instead of
        /// throwing, and by default members holding their default value are omitted.
        /// skipreadonlyproperties switches to SkipReadonlyPropertiesResolver, while a null resolver
        /// keeps Json.NET's own. Any failure gives an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SerialiseJsonString<T>(T data,
            bool skipreadonlyproperties = false,
            Newtonsoft.Json.Formatting format = Newtonsoft.Json.Formatting.Indented,
            Newtonsoft.Json.DefaultValueHandling defaultvaluehandling = DefaultValueHandling.Ignore)
        {
            try
            {
                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    DefaultValueHandling = defaultvaluehandling,
                    ContractResolver =
                        skipreadonlyproperties ?
                        (IContractResolver)new HelperX.SkipReadonlyPropertiesResolver() :
                        null
                };
                var txt = JsonConvert.SerializeObject(data, format, settings);
                return txt;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Date converter for the lenient JSON mode: it reads any text DateTime.TryParse accepts
        /// under the current culture, and keeps existingValue instead of raising an error when the
        /// token is null or does not parse.
        /// </summary>
        public class SafeDateTimeConvertor : DateTimeConverterBase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                DateTime date;
                if (reader.Value != null && DateTime.TryParse(reader.Value.ToString(), out date))
                    return date;
                return existingValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // No offset or Kind is written, so a value read back through ReadJson comes back
                // with Kind Unspecified.
                writer.WriteValue(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }

        /// <summary>
        /// Keeps only properties that have a setter and lack SQLite.IgnoreAttribute, inherited
        /// attributes included. The match is by name: a Json.NET property stays only when its
        /// PropertyName equals one of those CLR property names.
        /// </summary>
        private class SkipReadonlyPropertiesResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var usethisprops = type.GetRuntimeProperties().
                   Where(p => p.CanWrite && !p.IsDefined(typeof(SQLite.IgnoreAttribute), true)).
                   Select(p => p.Name).ToList(); ;

                return base.CreateProperties(type, memberSerialization)
                            .Where(p => usethisprops.Contains(p.PropertyName)).ToList();

            }
        }

        /// <summary>
        /// Clamps n into minValue..maxValue; when minValue exceeds maxValue the result is maxValue.
        /// ClipD(5, 0, 3) gives 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ClipD(double n, double minValue, double maxValue)
        {
            return Math.Min(Math.Max(n, minValue), maxValue);
        }

        /// <summary>
        /// In-place versions of ClipD for double, float and int that write the clamped value back
        /// through ref.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Clip(ref double n, double minValue, double maxValue)
        {
            n = Math.Min(Math.Max(n, minValue), maxValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Clip(ref float n, float minValue, float maxValue)
        {
            n = Math.Min(Math.Max(n, minValue), maxValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Clip(this ref int n, int minValue, int maxValue)
        {
            n = Math.Min(Math.Max(n, minValue), maxValue);
        }
        
        /// <summary>
        /// Minimum that treats 0 as having no value: (0, 5) gives 5, (3, 5) gives 3 and (0, 0)
        /// gives 0. Negative values take part normally.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int MinIfNotNull(this int v1, int v2)
        {
            if (v1 == 0)
                return v2;
            if (v2 == 0)
                return v1;
            return Math.Min(v1, v2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double MinIfNotNull(this double v1, double v2)
        {
            if (v1 == 0)
                return v2;
            if (v2 == 0)
                return v1;
            return Math.Min(v1, v2);
        }

        /// <summary>
        /// Tests != 0 rather than == 1 because the C# remainder keeps the sign: -3 % 2 is -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOdd(int value)
        {
            return value % 2 != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEven(int value)
        {
            return value % 2 == 0;
        }

        /// <summary>
        /// Rounds to digits decimals first, so float noise such as 2.00001 counts as 2 and is even.
        /// A value still fractional after rounding is never even here, and IsOdd reports it as odd.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEven(double value, int digits = 4)
        {
            return Math.Round(value, digits) % 2 == 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOdd(double value, int digits = 4)
        {
            return Math.Round(value, digits) % 2 != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Delta(double v1, double v2)
        {
            return Math.Abs(v1 - v2);
        }


        /// <summary>
        /// Inclusive range test that accepts the bounds in either order: IsBetween(5, 10, 1) is
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsBetween(int x, int xu, int xo)
        {
            if (xu > xo)
                return x <= xu && x >= xo;
            return x >= xu && x <= xo;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsBetween(this double x, double xu, double xo)
        {
            if (xu > xo)
                return x <= xu && x >= xo;
            return x >= xu && x <= xo;
        }

        /// <summary>
        /// Values beyond ±1000 are reset to 0 first. The loops then bring the angle into -360 up to
        /// just below 360 and keep negative angles negative: 725 gives 5, -400 gives -40 and 1500
        /// gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Fix360(ref double d)
        {
            if (d < -1000 || d > 1000) d = 0;
            while (d >= 360)
                d = d - 360;
            while (d < -360)
                d = d + 360;
        }

        /// <summary>
        /// Same guard, then wraps into -180..180 inclusive: 190 gives -170, while 180 and -180 stay
        /// as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Fix180(ref double d)
        {
            if (d < -1000 || d > 1000) d = 0;
            while (d > 180)
                d = d - 360;
            while (d < -180)
                d = d + 360;
        }


        /// <summary>
        /// Offset of local time from UTC at this moment, so daylight saving time is included; a
        /// UTC+5:30 zone gives 5.5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetCurrentTimeZoneOffsetHours()
        {
            var tz = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            return tz.TotalHours;
        }

        /// <summary>
        /// Builds key=value lines: an optional title, the local time, the exception type and
        /// message, then type and message of the direct inner exception only, and the stack trace
        /// unless incl_stacktrace is false. A null exception gives an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateExeptionMessage(this Exception ex, bool incl_stacktrace = true, string title = null)
        {
            if (ex == null) return string.Empty;
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(title))
                sb.AppendLine("title=" + title);
            sb.AppendLine("date=" + DateTime.Now.ToString());
            sb.AppendLine("type=" + ex.GetType().ToString());
            if (ex.Message != null)
                sb.AppendLine("message=" + ex.Message);
            if (ex.InnerException != null)
            {
                sb.AppendLine("innertypee" + ex.InnerException.GetType().ToString());
                sb.AppendLine("innermessage=" + ex.InnerException.Message);
            }
            if (incl_stacktrace)
                sb.AppendLine("stacktrace=" + ex.StackTrace);

            return sb.ToString();
        }

        #region other

        /// <summary>
        /// Local date as yyyyMMdd, the first eight characters of NowToString's format.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TodayToString()
        {
            return DateTime.Now.ToString("yyyyMMdd");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DateToString(DateTime _date, bool justdate = false)
        {
            if (justdate)
                return _date.ToString("yyyyMMdd");
            else
                return _date.ToString("yyyyMMdd_HHmmss");
        }



        /// <summary>
        /// OR followed by XOR clears every bit of flag whatever its prior state: v 0b0110 with flag
        /// 0b0010 becomes 0b0110, then 0b0100. Bits outside flag are untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FlagClear(int v, int flag)
        {
            v = v | flag;
            v = v ^ flag;
            return v;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FlagClear(this ref int v, int flag)
        {
            v = v | flag;
            v = v ^ flag;
        }

        /// <summary>
        /// sicherstellen dass es gesetzt ist
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FlagSet(this ref int v, int flag)
        {
            v = v | flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FlagSet(ref long v, long flag)
        {
            v = v | flag;
        }

        /// <summary>
        /// Setting the bits first turns the XOR into a clear, so setflag false leaves those bits at
        /// 0 rather than toggling them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FlagSet(this ref int v, int flag, bool setflag)
        {
            v = v | flag;
            if (!setflag)
                v = v ^ flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FlagSet(ref long v, long flag, bool setflag)
        {
            v = v | flag;
            if (!setflag)
                v = v ^ flag;
        }

        /// <summary>
        /// True only when every bit of flag is set; a flag of 0 always counts as set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFlagSet(this int v, int flag)
        {
            return (v & flag) == flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFlagSet(long v, long flag)
        {
            return (v & flag) == flag;
        }

        /// <summary>
        /// True when none of flag's bits are set. For a partly set multi-bit flag, both IsFlagSet
        /// and IsFlagNotSet are false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFlagNotSet(this int v, int flag)
        {
            return (v & flag) == 0;
        }



        /// <summary>
        /// Formats number with a .NET numeric format string, so (7, "000") gives "007"; a format
        /// that throws falls back to plain ToString().
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string NewWpName(int number, string format)
        {
            try
            {
                return number.ToString(format);
            }
            catch (Exception)
            {
                return number.ToString();
            }
        }

        /// <summary>
        /// Replaces backslash, colon and slash with '_', collapses pairs of '_' in one pass and
        /// trims them at both ends: C:\data\x.txt gives "C_data_x.txt".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string NameFromFilename(string filename)
        {
            return filename.Replace("\\", "_").Replace(":", "_").Replace("/", "_").Replace("__", "_").Trim('_');
        }


        /// <summary>
        /// Inserts the NowToString stamp before the extension. The directory part is dropped, so
        /// "dir/log.txt" becomes "log_", the stamp and ".txt".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string AddNowToFilename(string file)
        {
            var prefix = Path.GetFileNameWithoutExtension(file);
            var suffix = Path.GetExtension(file);
            return prefix + "_" + NowToString() + suffix;
        }

        /// <summary>
        /// Cuts an assembly full name before ", Culture", keeping the name and version; when the
        /// marker is missing or at position 0 the input comes back unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CutCulture(string assembly_fullname)
        {
            var pos = assembly_fullname.IndexOf(", Culture");
            if (pos > 0)
                return assembly_fullname.Substring(0, pos);
            return assembly_fullname;
        }
        /// <summary>
        /// Returns the text between ", Version=" and ", Culture"; pos + 10 skips the ten characters
        /// of ", Version=". When either marker is missing, the full name comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetVersion(string assembly_fullname)
        {
            var pos = assembly_fullname.IndexOf(", Version");
            var pos2 = assembly_fullname.IndexOf(", Culture");
            if (pos > 0 && pos2 > 0)
                return assembly_fullname.Substring(pos + 10, pos2 - pos - 10);
            return assembly_fullname;
        }
        /// <summary>
        /// Reads the version of the assembly that contains HelperX, through GetVersion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetExecutingAssemblyVersion()
        {
            var fullversion = Assembly.GetExecutingAssembly().FullName;
            return GetVersion(fullversion);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAssemblyVersion(Assembly assembly)
        {
            return GetVersion(assembly.FullName);
        }

        /// <summary>
        /// Busy-waits by polling DateTime.Now until the time has passed, so the calling thread
        /// keeps running instead of sleeping; 0 or a negative value returns after one check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Wait(int milliseconds)
        {
            DateTime dt = DateTime.Now;
            TimeSpan span;

            do
            {
                span = DateTime.Now - dt;
            } while (span.TotalMilliseconds < milliseconds);
        }

        /// <summary>
        /// Orders two words by the current language: German gives text1 then text2, other languages
        /// give text2 then text1 lowercased, so ("A", "b") gives "A b" or "b a".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatDeOrEn(string text1, string text2)
        {
            if (IsGerman)
                return text1 + " " + text2;
            else
                return text2 + " " + text1.ToLower();
        }

        /// <summary>
        /// True only when the resource language is exactly "de"; a code with a region suffix does
        /// not match.
        /// </summary>
        public static bool IsGerman
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Localization.AppResources.ResourceLanguage == "de"; }
        }

        #region strings
        /// <summary>
        /// Rough plausibility check: more than 7 characters after trimming, plus an '@' and a '.'
        /// anywhere in the text, in any order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsProperEmail(string email)
        {
            return email.Trim().Length > 7 && email.Contains("@") && email.Contains(".");
        }

        /// <summary>
        /// The "http" prefix also covers https; the comparison ignores case under the current
        /// culture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsWebFile(string file)
        {
            return
                file.StartsWith("http", StringComparison.CurrentCultureIgnoreCase) ||
                file.StartsWith("ftp:", StringComparison.CurrentCultureIgnoreCase);
        }


        #endregion
        #endregion

        /// <summary>
        /// The program's short name, as the update dialog and its download button show it.
        /// </summary>
        public static string EasySystem => PlatformDependant.AppNameShort;

        /// <summary>
        /// The program's full title, the help page of the update dialog.
        /// </summary>
        public static string EasySystemFull => PlatformDependant.ApplicationTitle;

    }
}
